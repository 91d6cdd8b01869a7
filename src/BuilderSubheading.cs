using UnityEngine;
using TMPro;
public class BuilderSubheading : MonoBehaviour
{
    [SerializeField] private TMP_Text headerText;

    public void Set(string t)
    {
        headerText.text = t;
    }


}
