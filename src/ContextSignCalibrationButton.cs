using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContextSignCalibrationButton : ContextButton
{
    [SerializeField]
    private Sprite signatureOnFile;
    [SerializeField]
    private Sprite signatureNotOnFile;
    [SerializeField]
    private string signatureOnFileText;
    [SerializeField]
    private string signtatureNotOnFileText;
    [SerializeField]
    private Image imageTarget;
    [SerializeField]
    private Image autoSignTarget;
    [SerializeField]
    private TMP_Text textTaget;

    /// <summary>
    /// Only the text and the auto-sign image change here; the sprite fields are not applied.
    /// </summary>
    public void SetSigningState(bool signatureHeld)
    {
        textTaget.text = signatureHeld ? signatureOnFileText : signtatureNotOnFileText;
        autoSignTarget.enabled = signatureHeld;
    }
}
