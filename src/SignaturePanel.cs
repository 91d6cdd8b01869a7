/*
 * Panel that collects a signature for a target: opening clears the pad, and finalize or save hands
 * the PNG to the target before closing.
 */
using UnityEngine;

public class SignaturePanel : UIPanel
{
    [SerializeField] private SignaturePad signaturePad;


    [SerializeField] private ISignable target;

    public override void OnOpen()
    {
        base.OnOpen();
        signaturePad.ClearSignature();
    }
    public void SetTarget(ISignable s)
    {
        // This must be set before finalize or save, because both call OnSign on it.
        target = s;
    }
    public override void SendAction(ContextOptions.ContextOption option)
    {
        if (option == ContextOptions.ContextOption.Finalize || option == ContextOptions.ContextOption.SaveChanges)
        {
            target.OnSign(signaturePad.GetSignature());
            ClosePanel();
        }
        if(option== ContextOptions.ContextOption.DiscardChanges)
        {
            ClosePanel();
        }
    }
}
