/*
 * Button whose label and ID are set together by Set and whose click does nothing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class SubViewMobileButton : SubViewButton
{
    public void Set(string s)
    {
        title.text = ID = s;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
    }
}
