/*
 * Logs every loaded TMP text, legacy UI Text and TMP input field whose text contains a search
 * string, ignoring case; each log passes the matching GameObject as context so it can be picked
 * from the console.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextSearch : MonoBehaviour
{
    void SearchForText(string searchString)
    {
        string lowerCaseSearchString = searchString.ToLower();
        // FindObjectsOfTypeAll also returns inactive objects and assets, not only active scene
        // objects.
        TMPro.TMP_Text[] texts = Resources.FindObjectsOfTypeAll<TMPro.TMP_Text>();
        foreach (TMPro.TMP_Text text in texts)
        {
            // Both sides are lowercased, so "Pump" matches a search for "PUMP".
            if (text.text.ToLower().Contains(lowerCaseSearchString))
            {
                Debug.Log("Found '" + searchString + "' in TextMeshPro Text: " + text.text + " on GameObject " + text.gameObject.name, text.gameObject);
            }
        }

        Text[] textElements = Resources.FindObjectsOfTypeAll<Text>();
        foreach (Text text in textElements)
        {
            if (text.text.ToLower().Contains(lowerCaseSearchString))
            {
                Debug.Log("Found '" + searchString + "' in UI Text: " + text.text + " on GameObject " + text.gameObject.name, text.gameObject);
            }
        }

        TMPro.TMP_InputField[] inputFields = Resources.FindObjectsOfTypeAll<TMPro.TMP_InputField>();
        foreach (TMPro.TMP_InputField input in inputFields)
        {
            if (input.text.ToLower().Contains(lowerCaseSearchString))
            {
                Debug.Log("Found '" + searchString + "' in TextMeshPro Input Field: " + input.text + " on GameObject " + input.gameObject.name, input.gameObject);
            }
        }
    }
}
