using UnityEngine;

public class QueryText : MonoBehaviour
{
   [SerializeField] private TMPro.TMP_Text target;
   public string isMobile;
   public string isDesktop;

   void Start() {
        UpdateText();
   }

   /// <summary>
   /// Also runs in the editor, so the label previews the chosen build's text.
   /// </summary>
   void OnValidate()
   {
       UpdateText();
   }

   void UpdateText()
   {
        target.text = Constants.mobileBuild ? isMobile : isDesktop;
   }
}
