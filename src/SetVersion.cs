/*
 * Fills a text label with either the application version or, after a delay, the current realm's
 * schema version.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class SetVersion : MonoBehaviour
{
    [SerializeField] private TMP_Text target;
    [SerializeField] private bool applicationOrServer;

    private void Reset()
    {
        // Reset runs when the component is added in the editor, and it points target at a text
        // component on this object.
        target = GetComponent<TMP_Text>();
    }
    IEnumerator Start()
    {
        if (applicationOrServer)
        {
            target.text = Application.version.ToString();
        }
        else
        {
            yield return new WaitForSeconds(10);
            if (InspecRealm.instance.CurrentRealm != null)
            {
                target.text = "REALM SCHEMA 1.00A: (" + InspecRealm.instance.CurrentRealm.Config.SchemaVersion+")";
            }
            else
            {
                target.text = "--";
            }
        }
     
        
    }
   
}
