/*
 * Shows how many shut instruments remain, as a count label and a fill fraction.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public class ShutProgressUI : MonoBehaviour
{
    [SerializeField] TMP_Text progress;
    [SerializeField] ProceduralImage p;
    private void OnEnable()
    {
    }
    public void UpdateUI()
    {
        if (InspecRealm.instance)
        {
            // This is a fraction of a fixed 102, so 51 instruments gives a fill of 0.5.
            p.fillAmount = ((float)InspecRealm.instance.GetShutInstruments().Count /(float) 102);
            progress.text = ((int)InspecRealm.instance.GetShutInstruments().Count).ToString() + " To Go";
        }
        
    }

}
