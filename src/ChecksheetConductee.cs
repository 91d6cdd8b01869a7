using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChecksheetConductee : MonoBehaviour
{
    public TMP_Dropdown conducteeDropdown;
    public TMP_InputField timeSet;
    public TMP_InputField witness;
    public TMP_InputField witnessCompany;
    public TMP_InputField witnessDate;
    public TMP_InputField thirdParty;
    public TMP_InputField thirdPartyCompany;
    public TMP_InputField thirdPartyDate;

    public SignableObject witnessSignature;
    public SignableObject thirdPartySignature;
    
    [SerializeField] private UIPanel.OverrideContext signContext;

    /// <summary>
    /// These defaults are used by Set(CheckSheetSigningUser) and are replaced once a stored user
    /// and date are applied.
    /// </summary>
    private DateTimeOffset prebuiltDate = DateTime.Now;
    private string prebuiltConductee = "";
    
    /// <summary>
    /// Serializable object containing contents for a signable callback
    /// </summary>
    [Serializable]
    public class SignableObject : ISignable
    {
        //set
        public string onSignTitle;
        public Button signButton;
        public TMP_Text targetText;
        
        //runtime signature data
        public byte[] signatureData;
        
        public void OnSign(byte[] sign)
        {
            signatureData = sign;
            //label depends on whether a signature was provided
            targetText.text = sign is { Length: > 0 } ? "REDO SIGN" : "SIGN";
        }
    }

    private void Start()
    {
        //allow to sign witness
        witnessSignature.signButton.onClick.AddListener(() =>
        {
            FetchSignatureForTarget(witnessSignature);
        });
        //allow to sign third party
        thirdPartySignature.signButton.onClick.AddListener(() =>
        {
            FetchSignatureForTarget(thirdPartySignature);
        });
    }

    /// <summary>
    /// Uses PanelStack framework to fetch a signature, then use as a callback
    /// </summary>
    /// <param name="o">Object that implements ISignable, used as callback target</param>
    private void FetchSignatureForTarget(SignableObject o)
    {
        // The shared context's title is overwritten on every request, so it always shows the
        // signer currently being requested.
        signContext.overrideTitle = o.onSignTitle;
        ContextTarget.ShowPanel<SignaturePanel>(signContext, false).SetTarget(o);
    }
    
    /// <summary>
    /// Wrap up witness serialized data in a serializable object
    /// </summary>
    /// <returns></returns>
    public SigneeDetail WitnessToRealmObject()
    {
        return new()
        {
            user = witness.text,
            company = witnessCompany.text,
            dateTime = Util.ParseOffsetDate(witnessDate.text),
            signatureData = witnessSignature.signatureData
        };
    }

    /// <summary>
    /// Wrap up third party serialized data in a serializable object
    /// </summary>
    /// <returns></returns>
    public SigneeDetail ThirdPartyToRealmObject()
    {
        return new()
        {
            user = thirdParty.text,
            company = thirdPartyCompany.text,
            dateTime = Util.ParseOffsetDate(thirdPartyDate.text),
            signatureData = thirdPartySignature.signatureData
        };
    }
    
    /// <summary>
    /// Set defaults for the conductee panel
    /// </summary>
    /// <param name="u"></param>
    public void Set(CheckSheetSigningUser u)
    {
        // The dropdown preselects the last conductee applied, or an empty name before any has been
        // applied.
        Util.Set(conducteeDropdown, Util.SetToStringList(InspecRealm.instance.GetUsersBelongingToUserGroup()), prebuiltConductee);
        timeSet.text = prebuiltDate.Date.ToShortDateString();

        // Visibility follows the signing rule, unlike Set(UserObject, DateTimeOffset), which
        // always shows both fields.
        conducteeDropdown.gameObject.SetActive(u.showSigningUserBox);
        timeSet.gameObject.SetActive(u.showDate);
    }
    
    /// <summary>
    /// Set value to default based presets
    /// </summary>
    public void Set()
    {
        Util.Set(conducteeDropdown, Util.SetToStringList(InspecRealm.instance.GetUsersBelongingToUserGroup()), "");
        timeSet.text = DateTime.Now.ToShortDateString();
    }

    /// <summary>
    /// Use realm data backing to set 
    /// </summary>
    /// <param name="checkSheet">Common checksheet base data type</param>
    internal void Set(ICheckSheetCommonObject checkSheet)
    {
        Set(checkSheet.baseData.calibrationConductedBy, checkSheet.baseData.date);

        if (checkSheet is CheckSheetWindowPair pair)
        {
            // Witness and third-party details, dates and signatures are restored so that saving
            // again keeps the stored values.
            witness.text = pair.signeeWitness.user;
            witnessCompany.text = pair.signeeWitness.company;
            witnessDate.text = Util.ToLocalDate(pair.signeeWitness.dateTime, false);
            witnessSignature.OnSign(pair.signeeWitness.signatureData);
            thirdParty.text = pair.signeeThirdPartyInspector.user;
            thirdPartyCompany.text = pair.signeeThirdPartyInspector.company;
            thirdPartyDate.text = Util.ToLocalDate(pair.signeeThirdPartyInspector.dateTime, false);
            thirdPartySignature.OnSign(pair.signeeThirdPartyInspector.signatureData);
        }
    }
    
    /// <summary>
    /// Use a user object and DTO for timestamp to set
    /// </summary>
    /// <param name="u"></param>
    /// <param name="n"></param>
    public void Set(UserObject u, DateTimeOffset n)
    {
        // A null user leaves the dropdown unchanged but still applies the date.
        if (u != null)
        {
            Util.Set(conducteeDropdown, Util.SetToStringList(InspecRealm.instance.GetUsersBelongingToUserGroup()), u.fullName);
            prebuiltConductee = u.fullName;
        }
        else
        {
            Debug.LogError("User was null");
        }
        timeSet.text = Util.ToLocalDate(n, false);
        prebuiltDate = n;
        conducteeDropdown.gameObject.SetActive(true);
        timeSet.gameObject.SetActive(true);
    }
}
