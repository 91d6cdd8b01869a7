/*
 * Holds the buttons and label of one client entry and switches its selected look. OnClicked(true)
 * draws a 5-unit border with the clicked backing and text colours, and OnClicked(false) removes
 * the border and restores the unclicked colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class CreateClientClickable : MonoBehaviour {
    [SerializeField] public Button button;
    [SerializeField] public Button deleteButton;
    [SerializeField] public TMP_Text text;

    [SerializeField] ProceduralImage backing;

    [SerializeField] private Color colorBackingClicked;
    [SerializeField] private Color colorBackingNotClicked;
    [SerializeField] private Color colorTextClicked;
    [SerializeField] private Color colorTextNotClicked;

    public void OnClicked(bool clicked) {
        backing.BorderWidth = clicked ? 5 : 0;
        backing.color = clicked ? colorBackingClicked : colorBackingNotClicked;
        text.color = clicked ? colorTextClicked : colorTextNotClicked;
    }
}
