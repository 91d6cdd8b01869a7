using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class Constants: MonoBehaviour
{

    public delegate void InstrumentObjectEvent(InstrumentObject i);
    
    /// <summary>
    /// A client identifier starting with this prefix is treated as closed; ordinary identifiers
    /// must never begin with it.
    /// </summary>
    public static string ClosedClientIdentifier = "3F9A7B6C8qe"; //this prefix should never match except when we want the client zav'd
    public static string playerPrefsLogoVersionKey = "_logoversion";

    public static Color RequiredFieldColor = new Color(0.8509804f, 0.5200916f, 0.1764706f);

    /// <summary>
    /// Static events start as empty lambdas so Invoke can be called without a null check before any
    /// subscriber is added.
    /// </summary>
    public static InstrumentObjectEvent OnNewInstrumentCreated = (InstrumentObject a) =>
    {
    };
    public delegate void UIUpdate();
    public static UIUpdate controlUIUpdate = () => { };

    public delegate void DelegateAction();
    public static DelegateAction onUIRefresh = () => { };
    public static DelegateAction onSave = () => { };

    
    public static DelegateAction refreshAssetList = () => { };

    public static DelegateAction InstrumentCalibrationsUpdated = () => { };

    [SerializeField] private UIAddCalibrationReadWrite _readWrite;
    public static UIAddCalibrationReadWrite readWrite;
    public static DelegateAction RequestAdminPermission = () => { };
    public static DelegateAction onLogin = () => { };

    public static string clientIdentifier = "EI";
    public static string masterClientIdentifier = "EI";


    public static string downloadLog = "";
    public static string runtimeWrite = "";

    [SerializeField]
    public SystemState systemState;
    public static string inputValue;
    public static string outputValue;
    public PDFCreator pdfCreator;

    public enum UIUpdateOptions
    {
        LoopCheck, SightGauge, UpAndDownCalibration, SCADA, ControlValveLoop
    }

    public static Dictionary<UIUpdateOptions, bool> uiStateByKey;

    public SearchPaneListAdapter searchPanelListAdapter;
    [SerializeField] public AnimationCurve updownAnimationCurve;

    public ContextOptions contextOptions;

    /// <summary>
    /// Always false in this build, so mobile-only branches elsewhere never run.
    /// </summary>
    public static bool mobileBuild
    {
        get
        {
            return false;
        }
    }

    public static bool FullScreenMode
    {
        get
        {
            // Stored as an int in PlayerPrefs; any nonzero value reads as true, and a missing key
            // reads as false.
            return PlayerPrefs.GetInt("Fullscreen", 0) == 0 ? false : true; 
        }
        set
        {
            PlayerPrefs.SetInt("Fullscreen", value == false ? 0 : 1);
            Screen.fullScreen = value;
        }
    }


    public static bool IndividualLogin
    {
        get
        {
            return PlayerPrefs.GetInt("IndividualLogin", 0) == 0 ? false : true;
        }
        set
        {
            PlayerPrefs.SetInt("IndividualLogin", value == false ? 0 : 1);
        }
    }

    public static List<string> invalidCodes;
    public static List<string> rangeValue;

    public static CalibrationModesTypes currentCalibrationMode
    {
        get
        {
            // Recomputed on every read from the currently selected instrument, so callers that
            // read it more than once may hit the store each time.
            return InstrumentUtil.GetCalibrationType(InspecRealm.instance.GetSelectedInstrument());
        }
    }

    /// <summary>
    /// Fixed UTC reference date; values compared against it depend on it never changing.
    /// </summary>
    public static DateTime ArbitraryDate = new DateTime(year: 2023, month: 1, day: 1, hour: 0, minute: 0, second: 0, DateTimeKind.Utc);

    /// <summary>
    /// Falls back in order: the last stored signer if still in the user group, then the first group
    /// member, then the logged-in user.
    /// </summary>
    public UserObject currentSigningUser
    {
        get
        {
            string lastSigner = PlayerPrefs.GetString(lastSigningUser, "");
            List<UserObject> users = InspecRealm.instance.GetUsersBelongingToUserGroup();
            foreach (UserObject user in users)
            {
                if (user.ID.ToString() == lastSigner)
                {
                   return user;
                }
            }

            if (users.Count > 0)
            {
                return users[0];
            }

            return InspecRealm.instance.GetUser();
        }
        set
        {
            // Throws if given null, since the ID is read directly.
            PlayerPrefs.SetString(lastSigningUser, value.ID.ToString());
        }
    }
    
    private string lastSigningUser = "lastSigner";

    /// <summary>
    /// Returns an empty string until the scriptable path asset is loaded, so every folder below
    /// would then resolve to a relative path such as "/client".
    /// </summary>
    public static string persistantDataPath
    {
        get
        {
            if(scriptablePersistantDataPath != null)
            {
                return scriptablePersistantDataPath.PersistantDataPath;
            }
            return "";
            
        }
    }
    
    public static string clientLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/client");
        }
    }

    public static string s3FailedUploads
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/s3Fails");
        }
    }

    public static string csvExportLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/csv");
        }
    }

    public static string payloadLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/payload");
        }
    }

    public static string userLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/user");
        }
    }

    public static string backupLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/backup");
        }
    }

    public static string stickerPrintJobsLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/print/jobs");
        }
    }

    public static string stickerPrintTemplatesLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/print/templates");
        }
    }

    public static string stickerPrintStreamingAssetsLocation
    {
        get
        {
            return Util.GetPlatformPath(UnityEngine.Application.streamingAssetsPath + "/print");
        }
    }

    public static string stickerPrintPersistantDataPath
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/print");
        }
    }

    public static string stickerPrintExeLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/print/exe/");
        }
    }

    public static string stickerPrintBPAC_32
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/print/exe/bcciw34007");
        }
    }

    public static string stickerPrintBPAC_64
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/print/exe/bcciw34007_64");
        }
    }

    public static string pdfLocation
    {
        get
        {
            return Util.GetPlatformPath(persistantDataPath + "/pdf");
        }
    }

    public static void LogListValues()
    {
        if (invalidCodes != null)
        {
            string invalidCodesString = string.Join("\n", invalidCodes);
            Debug.Log($"Invalid Codes:\n{invalidCodesString}");
        }

        if (rangeValue != null)
        {
            string rangeValuesString = string.Join("\n", rangeValue);
            Debug.Log($"Range Values:\n{rangeValuesString}");
        }

    }

    public static bool IsRunningAsAdministrator()
    {
        WindowsIdentity identity = WindowsIdentity.GetCurrent();
        WindowsPrincipal principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    public StoredPersistantDataPath _scriptablePersistantDataPath;
    public static StoredPersistantDataPath scriptablePersistantDataPath;

    public static Constants instance;

    /// <summary>
    /// Reassigns the static instance even while disabling, so it keeps pointing at this component
    /// afterwards.
    /// </summary>
    private void OnDisable()
    {
        instance = this;
    }

    /// <summary>
    /// Runs in the editor, so the static path asset is available before play mode starts.
    /// </summary>
    private void OnValidate()
    {
        instance = this;
        if (scriptablePersistantDataPath == null)
        {
            scriptablePersistantDataPath = (StoredPersistantDataPath) Resources.Load("StoredPersistantDataPath");
        }
    }

    /// <summary>
    /// The path asset must be loaded and given its path before any folder property is read; the
    /// sticker copy at the end depends on it.
    /// </summary>
    private void Awake()
    {
        
        if (scriptablePersistantDataPath == null)
        {
            scriptablePersistantDataPath = (StoredPersistantDataPath)Resources.Load("StoredPersistantDataPath");
        }

        // Only the first Constants to wake sets the shared reader/writer; later instances keep the
        // existing one.
        if (readWrite == null)
        {
            readWrite = _readWrite;
        }

        instance = this;

        var environment = InspecRealm.GetEnvironment();
        string persistentDataPath = Application.persistentDataPath;
        // The TestUnisave environment gets its own folder, for example ".../AppData_Test" beside
        // ".../AppData", so test data stays apart from real data.
        bool isTestUnisave = environment == InspecRealm.Environments.TestUnisave;
        _scriptablePersistantDataPath.SetPath(isTestUnisave ? persistentDataPath + "_Test" : persistentDataPath);


        // Every option starts true, then all except UpAndDownCalibration are switched off, so only
        // that one is on at startup.
        IEnumerable<UIUpdateOptions> values = Util.GetValues<UIUpdateOptions>();
        uiStateByKey = new Dictionary<UIUpdateOptions, bool>();
        foreach(var uiOption in values)
        {
            uiStateByKey.Add(uiOption, true);
        }

        uiStateByKey[UIUpdateOptions.SightGauge] = false;
        uiStateByKey[UIUpdateOptions.LoopCheck] = false;
        uiStateByKey[UIUpdateOptions.SCADA] = false;
        uiStateByKey[UIUpdateOptions.ControlValveLoop] = false;

        // Raise this number to force every install to delete its stored print folder and copy a
        // fresh one from StreamingAssets on next launch.
        const int CURRENT_STICKER_VERSION = 7;
        Debug.Log("Constants awake");
        int localStickerVersion = PlayerPrefs.GetInt("stickerVersion", 0);
        Debug.Log($"Stickers version: {localStickerVersion} : {CURRENT_STICKER_VERSION}");
        // Deletion must come before the existence check so that the copy below replaces the old
        // sticker files.
        if (localStickerVersion < CURRENT_STICKER_VERSION)
        {
            PlayerPrefs.SetInt("stickerVersion", CURRENT_STICKER_VERSION);
            Util.DeleteFolder(stickerPrintPersistantDataPath);
            Debug.Log("** updating sticker version ** ");
        }
        
        if (!Util.CopiedFolderExists(stickerPrintPersistantDataPath))
        {
            Util.CopyFolder(stickerPrintStreamingAssetsLocation, stickerPrintPersistantDataPath);
            Debug.Log("Creating printer path");
        }
    }

    public void SystemStateSetAndGotoPosition(SystemState.Position p, string s, SystemState.Position gotoPosition)
    {
        systemState.SetValueAtPositionGotoPosition(p, s, gotoPosition);
    }

    /// <summary>
    /// Only the digital switch turns loop check on; the transmitter and control valve turn sight
    /// gauge and loop check off, and other modes keep the current flags. Listeners are told in
    /// every case.
    /// </summary>
    public static void SetUIStateAsEquipmentOpened()
    {
        if(currentCalibrationMode == CalibrationModesTypes.transmitter)
        {
            Constants.uiStateByKey[UIUpdateOptions.SightGauge] = false;
            Constants.uiStateByKey[UIUpdateOptions.LoopCheck] = false;
        }
        else if (currentCalibrationMode == CalibrationModesTypes.digitalSwitch)
        {
            Constants.uiStateByKey[UIUpdateOptions.LoopCheck] = true;
        }
        else if (currentCalibrationMode == CalibrationModesTypes.controlValve)
        {
            Constants.uiStateByKey[UIUpdateOptions.SightGauge] = false;
            Constants.uiStateByKey[UIUpdateOptions.LoopCheck] = false;
        }

        controlUIUpdate.Invoke();
    }

    public static bool AutofillOutputAsLeft = true;

}
