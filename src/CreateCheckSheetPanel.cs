/*
 * Builds, edits, saves and signs check sheets for an instrument inside a UI panel. A
 * CreateCheckSheet overload picks an ICheckSheet buildable for the sheet kind and builds it in
 * this panel. CreateCheckSheetWithExistingData does the same for a stored sheet, then fills it in
 * at the end of the frame. The panel keeps the current buildable, the stored sheet being edited
 * (null while the sheet is new) and a linking ID in fields that SendAction, SaveToRealm and OnSign
 * read in turn. Saving converts the buildable into a Realm object, then either inserts it into the
 * instrument's list or copies its values onto the stored entry with the same ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MongoDB.Bson;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Implements ISignable so that the signature panel opened on Finalize can call back into OnSign
/// with the signature bytes.
/// </summary>
public class CreateCheckSheetPanel : UIPanel, ISignable
{

    /// <summary>
    /// Buildable for the sheet now on screen; each CreateCheckSheet call replaces it, and
    /// ChecksheetData, SaveToRealm and OnSign read it.
    /// </summary>
    private ICheckSheet currentCheckSheet;

    public Transform buildPoint;
    public HorizontalLayoutGroup columnTemplate;
    public VerticalLayoutGroup rowTemplate;
    public UIBuildableElement buildElement;
    /// <summary>
    /// Instrument whose performed sheet lists SaveToRealm searches and adds to; the
    /// CreateCheckSheet methods take their instrument as a parameter and do not assign this field.
    /// </summary>
    public InstrumentObject linkedObject;
    public Transform subsectionChecklist;
    public BuilderSubheading subheading;
    public BuilderHASwitch haSwitch;
    public Transform haHeader;
    public Transform haColumnTitles;
    public BuilderHAColumn haColumn;
    public BuilderConductee haConductee;
    public ChecksheetConductee ckConductee;
    public ChecksheetColumnHeader ckColumnHeader;
    public ChecksheetColumnContent ckColumnContent;

    [SerializeField] private RectTransform contentBase;
    [SerializeField] private SystemState systemState;

    private List<Transform> itemsToRetain =
        new List<Transform>();

    /// <summary>
    /// Linking ID shared with the attachment panel and stamped onto each saved sheet; OnOpen
    /// replaces it with six random characters, and opening a stored sheet or saving replaces it
    /// with that sheet's own linking ID.
    /// </summary>
    [SerializeField] private string checkSheetLinkingID = "";


    /// <summary>
    /// Must hold an entry for every CheckSheetTypes value passed to CreateCheckSheet, because the
    /// dictionary lookup there throws on a missing key.
    /// </summary>
    public Dictionary<CheckSheetTypes, CheckSheetScriptable> scriptableBySheet;
    /// <summary>
    /// Keyed by the sheetType stored on a CheckSheetWindowPair, so a generic sheet can be reopened
    /// with the scriptable it was built from.
    /// </summary>
    public Dictionary<string, CheckSheetScriptable> genericScriptablesByName;

    public enum CheckSheetTypes
    {
        HazardousArea = 0,
        Loop = 1,
        Generic = 2,
    }

    public override void OnOpen()
    {
        base.OnOpen();
        // Each opening starts a new linking ID, which the CreateCheckSheet methods then pass to
        // the attachment panel.
        checkSheetLinkingID = Util.GetRandomCharacters(6);
    }

    /// <summary>
    /// Shows the sheet kind as the modal title, creates the matching buildable and builds it from
    /// the scriptable registered for that kind. Clearing currentCommonObject marks the sheet as
    /// new, so the next SaveToRealm inserts rather than updates; callers editing a stored sheet
    /// must set it again afterwards.
    /// </summary>
    internal ICheckSheet CreateCheckSheet(
            InstrumentObject o,
            CheckSheetTypes c)
    {
        systemState.SetModalValue(
            Util.EnumToReadableName(c)
            + " CHECKSHEET", false, true);
        if (c == CheckSheetTypes.HazardousArea) {
            currentCheckSheet = new CheckSheetBuildableHazard();
        } else if (c == CheckSheetTypes.Loop) {
            currentCheckSheet = new CheckSheetBuildableLoop();
        } else if (c == CheckSheetTypes.Generic) {
            currentCheckSheet =
                new CheckSheetBuildableGeneric<CheckSheetWindowPair>();
        }
        currentCheckSheet.Build(this, o, scriptableBySheet[c]);
        currentCommonObject = null;

        ContextTarget.GetPanel<AttachPanel>().Set(o,checkSheetLinkingID);
        return currentCheckSheet;
    }

    /// <summary>
    /// Same as the enum overload, but always builds a generic sheet from the given scriptable and
    /// titles the modal with the scriptable's asset name.
    /// </summary>
    internal ICheckSheet CreateCheckSheet(
            InstrumentObject o,
            CheckSheetScriptable s)
    {
        systemState.SetModalValue(
            ((UnityEngine.Object)s).name
            + " CHECKSHEET", false, true);
        currentCheckSheet =
            new CheckSheetBuildableGeneric<CheckSheetWindowPair>();
        currentCheckSheet.Build(this, o, s);
        currentCommonObject = null;

        ContextTarget.GetPanel<AttachPanel>().Set(o,checkSheetLinkingID);
        return currentCheckSheet;
    }

    /// <summary>
    /// Reopens a stored sheet. HA and loop objects are matched by runtime type, a supplied window
    /// pair selects its generic scriptable by sheetType, and anything else falls back to the
    /// scriptable registered for Generic.
    /// </summary>
    internal void CreateCheckSheetWithExistingData(
            InstrumentObject o,
            ICheckSheetCommonObject c,
            CheckSheetWindowPair w = null)
    {
        ICheckSheet a = null;

        // Loop and HA
        if (c is CheckSheetHazardousArea) {
            currentCheckSheet = a =
                CreateCheckSheet(o, CheckSheetTypes.HazardousArea);
        } else if (c is CheckSheetLoop) {
            currentCheckSheet = a =
                CreateCheckSheet(o, CheckSheetTypes.Loop);
        } else if (w != null) {
            // Throws if no generic scriptable is registered under w.sheetType.
            currentCheckSheet = a =
                CreateCheckSheet(o, genericScriptablesByName[w.sheetType]);
        } else {
            currentCheckSheet = a =
                CreateCheckSheet(o, CheckSheetTypes.Generic);
        }

        // Must come after CreateCheckSheet, which clears this field; with it set, saving
        // overwrites the stored entry with the matching ID instead of adding a copy.
        currentCommonObject = c;
        // Populate is deferred to the end of the current frame instead of running straight after
        // Build; the coroutine runs on this panel.
        StartCoroutine(FrameDelay(a, c));
        // Replaces the random ID from OnOpen with the stored sheet's own, so saves and the signed
        // report keep the original link.
        checkSheetLinkingID = c.linkingID;
        // Gives the attachment panel the stored object, overriding the bare linking ID that
        // CreateCheckSheet passed a moment earlier.
        ContextTarget.GetPanel<AttachPanel>().Set(o,c);
    }

    private System.Collections.IEnumerator FrameDelay(
            ICheckSheet buildCheckSheet,
            ICheckSheetCommonObject c)
    {
        yield return new WaitForEndOfFrame();
        // one frame wait
        buildCheckSheet.Populate(c);
    }

    /// <summary>
    /// Converts the current buildable again on every read: hazard and loop buildables go to their
    /// own Realm types, and anything else goes to CheckSheetWindowPair.
    /// </summary>
    public ICheckSheetCommonObject ChecksheetData {
        get {
            if (currentCheckSheet is CheckSheetBuildableHazard) {
                return currentCheckSheet
                    .ConvertToRealmObject<CheckSheetHazardousArea>();
            } else if (currentCheckSheet is CheckSheetBuildableLoop) {
                return currentCheckSheet
                    .ConvertToRealmObject<CheckSheetLoop>();
            }
            return currentCheckSheet
                .ConvertToRealmObject<CheckSheetWindowPair>();
        }
    }

    /// <summary>
    /// triggers on button press from the center or bottom of this panel
    /// </summary>
    /// <param name="option"></param>
    public override void SendAction(ContextOptions.ContextOption option)
    {
        // Save writes to Realm, shows the added toast and closes; Discard closes without writing,
        // so anything saved earlier stays stored.
        if (option == ContextOptions.ContextOption.SaveChanges) {
            SaveToRealm();
            ToastPanel.Toast(ToastPanel.ToastType.ChecksheetAdded);
            ClosePanel();
        } else if (option == ContextOptions.ContextOption.DiscardChanges) {
            ClosePanel();
        } else if (option == ContextOptions.ContextOption.Attach) {
            ContextTarget.ShowPanel<AttachPanel>(false);
        } else if (option == ContextOptions.ContextOption.Finalize) {
            // Finalize saves first, so the sheet is stored before signing; the signature panel
            // then calls OnSign on this panel.
            SaveToRealm();
            ContextTarget.ShowPanel<SignaturePanel>(false).SetTarget(this);
        } else {
            base.SendAction(option);
        }
        // Runs after every option, including those passed on to the base panel.
        Constants.onUIRefresh.Invoke();
    }
    /// <summary>
    /// Stored sheet the panel is editing; null means the next save inserts a new entry.
    /// </summary>
    ICheckSheetCommonObject currentCommonObject;

    /// <summary>
    /// Runs inside one Realm write, so the insert or update and the attachment handling commit
    /// together. Each branch follows the same rule: with no stored object, insert the converted
    /// sheet; otherwise update the entry with the same ID in the instrument's list, or insert a new
    /// one if no entry matches.
    /// </summary>
    private void SaveToRealm()
    {
        Realm realm = InspecRealm.instance.CurrentRealm;

        realm.Write(() => {
            ICheckSheetCommonObject possibleAttachedBase = null;

            if (currentCheckSheet is CheckSheetBuildableHazard) {
                CheckSheetHazardousArea h;
                // need to create new database entry
                if (currentCommonObject == null) {
                    Debug.Log("Insert due to currentCommonObject being null");
                    // The converted object is stamped with the panel's linking ID before it joins
                    // the instrument's HA list.
                    h = currentCheckSheet
                        .ConvertToRealmObject<
                            CheckSheetHazardousArea>();
                    h.linkingID = checkSheetLinkingID;
                    linkedObject.performedCheckSheetHA.Add(h);
                    // modifying, need to be careful since this is backed
                    // by a realm database
                    // and changes are automatically persisted much like
                    // a bank account
                } else {
                    // Matches by ID only within this instrument's HA list, so a stored object not
                    // found there falls through to the insert branch.
                    h = linkedObject
                            .performedCheckSheetHA
                            .FirstOrDefault(ha => ha.ID ==
                                currentCommonObject.ID);
                    if (h != null) {
                        CheckSheetHazardousArea checkSheetHazardousArea =
                            currentCheckSheet
                                .ConvertToRealmObject
                                <CheckSheetHazardousArea>();
                        checkSheetHazardousArea.linkingID = checkSheetLinkingID; 
                        // Copies the freshly converted values onto the stored object in place,
                        // keeping its ID.
                        UpdateExistingSheetProperties(h,
                            checkSheetHazardousArea);
                    } else {
                        // CANT be zero, or will disappear
                        h = currentCheckSheet.ConvertToRealmObject
                            <CheckSheetHazardousArea>();
                        h.linkingID = checkSheetLinkingID;
                        linkedObject.performedCheckSheetHA.Add(h);
                    }
                }
                possibleAttachedBase = h;
            } else if (currentCheckSheet is CheckSheetBuildableLoop) {
                CheckSheetLoop sheetLoop;
                // need to create new database entry
                if (currentCommonObject == null) {
                    sheetLoop = currentCheckSheet.ConvertToRealmObject
                        <CheckSheetLoop>();
                    sheetLoop.linkingID = checkSheetLinkingID;
                    linkedObject.performedCheckSheetLoop.Add(sheetLoop);
                } else {
                    CheckSheetLoop ll = linkedObject
                                        .performedCheckSheetLoop
                                        .FirstOrDefault(l => l.ID
                                            == currentCommonObject.ID);

                    if (ll != null) {
                        Debug.Log("Overtop");

                        CheckSheetLoop checkSheetLoop =
                            currentCheckSheet
                                .ConvertToRealmObject<CheckSheetLoop>();
                        ll.ID = currentCommonObject.ID;
                        // Both the stored and the converted object get the panel's linking ID, so
                        // the final copy in UpdateExistingSheetProperties leaves it unchanged.
                        checkSheetLoop.linkingID = 
                            ll.linkingID = checkSheetLinkingID;

                        UpdateExistingSheetProperties(ll, checkSheetLoop);
                        Debug.LogError("overtop "
                            + ll.baseData.model
                            + " " + ll.baseData.model);
                        sheetLoop = ll;
                    } else {
                        // CANT be zero, or will disappear
                        sheetLoop = currentCheckSheet.ConvertToRealmObject
                            <CheckSheetLoop>();
                        sheetLoop.linkingID = checkSheetLinkingID;
                        linkedObject.performedCheckSheetLoop.Add(sheetLoop);
                    }
                }
                possibleAttachedBase = sheetLoop;
            } else {
                // Order matters, do Buildable before "CheckSheetCommonObject"
                // (Done in Buildable already), then do common (next if block)
                if (currentCheckSheet is CheckSheetBuildable b) {
                    // Holds the scriptable's asset name while the generic sheet is converted
                    // below.
                    Constants.runtimeWrite = ((UnityEngine.Object)b.scriptable)
                        .name;
                    // generic path
                    CheckSheetWindowPair sheetWindows;
                    if (currentCommonObject == null) {
                        // expect that sheetType is set in
                        // ConvertToRealmObj Function
                        sheetWindows = currentCheckSheet
                            .ConvertToRealmObject<CheckSheetWindowPair>();
                        // A new generic sheet is added to the realm explicitly as well as to the
                        // instrument's list; its base data is then linked to the sheet's own ID,
                        // so a sheet with ID X gets linkingIdentifier X.
                        realm.Add(sheetWindows);
                        linkedObject.performedGenericChecksheets
                            .Add(sheetWindows);
                        sheetWindows.baseData.linkingIdentifier =
                            sheetWindows.ID;
                        sheetWindows.linkingID = checkSheetLinkingID;
                        // 1) checks if new entry --> store them in realm
                    } else {
                        // 2) try to find stored check instance by guid and overtop them with the new instance
                        CheckSheetWindowPair ll =
                            linkedObject.performedGenericChecksheets.FirstOrDefault(l => l.ID == currentCommonObject.ID);

                        if (ll != null) {
                            CheckSheetWindowPair checkSheetLoop =
                                currentCheckSheet.ConvertToRealmObject<CheckSheetWindowPair>();

                            ll.ID = currentCommonObject.ID;
                            
                            // Unlike the HA and loop paths, the linking ID here comes from the
                            // stored object rather than from the panel field.
                            checkSheetLoop.linkingID =
                                ll.linkingID = currentCommonObject.linkingID;

                            UpdateExistingSheetProperties(ll, checkSheetLoop);
                            sheetWindows = ll;
                        } else {
                            sheetWindows =
                                currentCheckSheet.ConvertToRealmObject
                                <CheckSheetWindowPair>();
                            // The no-match path sets sheetType from the scriptable's name itself
                            // instead of relying on the conversion.
                            sheetWindows.sheetType = ((UnityEngine.Object)b.scriptable).name;
                            sheetWindows.linkingID = checkSheetLinkingID;
                            // CANT be zero, or will disappear
                            linkedObject
                                .performedGenericChecksheets
                                .Add(sheetWindows);
                        }
                    }
                    // 3) if none found, get the name of the file from b
                    // and assign to the guid text entry

                    possibleAttachedBase = sheetWindows;
                }
            }

            // Stays null only when the buildable is neither hazard nor loop and is not a
            // CheckSheetBuildable.
            if (possibleAttachedBase != null) {
                // A later save updates this sheet, and its report carries the sheet's linking ID.
                currentCommonObject = possibleAttachedBase;
                checkSheetLinkingID = possibleAttachedBase.linkingID;
                AttachPanel attachPanel =
                    ContextTarget.GetPanel<AttachPanel>();

                // Attachments from the attachment panel are processed against the saved sheet's
                // base data inside the same transaction.
                Util.HandleAttachedFiles(
                    possibleAttachedBase.baseData,
                    attachPanel,
                    realm);
            }
            Debug.Log("Count on close "
                    + possibleAttachedBase.baseData.attachedFileObjects
                    .Count
            );
        });
    }
    /// <summary>
    /// Overwrites a stored object with a newly converted one of the same type. A reflection pass
    /// covers public read-write properties: those whose generic type definition is assignable to
    /// IList are cleared and refilled item by item, and every other property except ID is set by
    /// value, so the stored key never changes. Then columnValues are replaced explicitly for the
    /// three known sheet types.
    /// </summary>
    private void UpdateExistingSheetProperties<T>(T existingItem,
        T updatedItem)
        where T : class
    {
        // Read before the property pass, which may overwrite baseData, so that the stored
        // linkingIdentifier can be put back at the end.
        var commonStored = existingItem as ICheckSheetCommonObject;
        var storedLinkingIdentifier = commonStored != null && commonStored.baseData != null
            ? commonStored.baseData.linkingIdentifier : default;
        PropertyInfo[] properties = typeof(T).GetProperties(
            BindingFlags.Public | BindingFlags.Instance);
        foreach (PropertyInfo prop in properties.Where(
            p => p.CanRead && p.CanWrite)) {
            var propType = prop.PropertyType;
            // Check if the property is a collection
            if (propType.IsGenericType &&
                typeof(System.Collections.IList)
                    .IsAssignableFrom(
                        propType.GetGenericTypeDefinition())) {
                // Property is a collection (List)
                Debug.LogError("IList found: " + prop.Name);
                var existingList = (System.Collections.IList)prop.GetValue(
                    existingItem);
                var updatedList = (System.Collections.IList)prop.GetValue(
                    updatedItem);
                // Clear the list in the existing object
                existingList?.Clear();

                // Copy items from updated list to existing object list
                if (updatedList != null) {
                    foreach (var item in updatedList) {
                        existingList?.Add(item);
                    }
                }
            } else if (prop.Name != "ID") {
                // Handle non-collection properties as before
                var value = prop.GetValue(updatedItem);
                // Reference-type values are assigned as references, not cloned.
                prop.SetValue(existingItem, value);
            }
        }
        // Each typed block runs only when both arguments are of that type.
        CheckSheetHazardousArea ff = (existingItem
            as CheckSheetHazardousArea);
        if (ff != null) {
            var upd = (updatedItem as CheckSheetHazardousArea);
            if (upd != null) {
                ff.columnValues.Clear();
                foreach (var i in upd.columnValues) {
                    ff.columnValues.Add(i);
                }
            }
        }

        CheckSheetLoop l = (existingItem as CheckSheetLoop);
        if (l != null) {
            var upd = (updatedItem as CheckSheetLoop);
            if (upd != null) {
                l.columnValues.Clear();
                foreach (var i in upd.columnValues) {
                    l.columnValues.Add(i);
                    Debug.LogError("LOOP Comment "
                            + i.commentInputField);
                }
            }
        }

        CheckSheetWindowPair window = (existingItem as
            CheckSheetWindowPair);
        if (window != null) {
            var upd = (updatedItem as CheckSheetWindowPair);
            if (upd != null) {
                window.columnValues.Clear();
                // Window pairs also take the signees and sheetType from the update.
                window.signeeThirdPartyInspector = upd.signeeThirdPartyInspector;
                window.signeeWitness = upd.signeeWitness;
                window.sheetType = upd.sheetType;
                foreach (var i in upd.columnValues) {
                    window.columnValues.Add(i);
                }
            }
        }
        // Runs last, so linkingID always ends as updatedItem's and the stored linkingIdentifier is
        // kept, whatever the property loop wrote.
        var commonExisting = (existingItem as ICheckSheetCommonObject);
        if (commonExisting != null) {
            var commonUpdated = (updatedItem as ICheckSheetCommonObject);
            if (commonUpdated != null) {
                commonExisting.baseData.linkingIdentifier = storedLinkingIdentifier;
                commonExisting.linkingID = commonUpdated.linkingID;
                Debug.Log("LINKING IDENTIFIER COPIED OVER" + commonExisting.linkingID + " " + commonUpdated.linkingID);
            }
        }
    }


    /// <summary>
    /// Triggers on signature panel's signature button press. Saves to
    /// realm then generates PDF
    /// </summary>
    /// <param name="sign"></param>
    public void OnSign(byte[] sign)
    {
            // Converts the on-screen sheet again through ChecksheetData instead of reading the
            // entry SaveToRealm stored during Finalize.
            ICheckSheetCommonObject o = ChecksheetData;
            AttachPanel paneli = ContextTarget
                .GetPanel<AttachPanel>();

            // Passes a null realm here, whereas SaveToRealm passes the open realm inside its
            // write.
            Util.HandleAttachedFiles(
                o.baseData,
                paneli,
                null);

            // Stamps the panel's linking ID, which after a save is the stored sheet's, so the
            // report and the stored sheet share it.
            o.linkingID = this.checkSheetLinkingID;
            Constants
                .instance.pdfCreator.CreatePDF(o, InspecRealm.instance.GetSelectedInstrument(), sign, true);
        ToastPanel.Toast(ToastPanel.ToastType.ChecksheetAdded);
        ClosePanel();
    }
}
