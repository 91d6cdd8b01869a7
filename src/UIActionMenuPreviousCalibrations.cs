/*
 * Builds the list of past calibrations and checksheets for one instrument, and rebuilds it
 * whenever the view filter changes, a UI refresh or calibration update fires, the domain moves to
 * an asset position, or a jump to an instrument is requested. UpdateExistingData clears the old
 * rows and then makes three passes over the instrument's performed activities. The first pass
 * creates a row for each checksheet or calibration that the current filter allows and indexes it
 * by ID. The second attaches PDF calibration records to matching rows, and the third attaches PDF
 * jobs. The ID dictionary is the only state shared between passes, so the later passes can only
 * match rows made by the first. An empty-state panel is shown when no rows were built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Realms;
using Realms.Sync;
using Unity.Services.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class UIActionMenuPreviousCalibrations : MonoBehaviour
{
    /// <summary>
    /// The instrument from the last rebuild. ViewUpdate rebuilds with it, so it must be set before
    /// the filter can change.
    /// </summary>
    public InstrumentObject selectedInstrument;

    /// <summary>
    /// Row prefab. Each row is instantiated under buildPoint, and buildPoint's child count decides
    /// whether the empty panel shows.
    /// </summary>
    [SerializeField] UIActionMenuCalibration calibrationSets;
    [SerializeField] GameObject buildPoint;
    [SerializeField] CanvasGroup noCalibrations;
    [SerializeField] UIActionMenuPreviousCalibrationsViewSelect viewSelect;
    /// <summary>
    /// Gates most of the diagnostic logging. HandlePDFJobs logs job IDs whether or not it is set.
    /// </summary>
    bool enableDetailedLogs = false;

    /// <summary>
    /// Replaced on every rebuild. It maps an activity ID to the row that ProcessActivity made for
    /// it, and MapToCalibration uses it to find the row a PDF or job belongs to. Rows created
    /// directly by HandlePDFActivities are never added.
    /// </summary>
    Dictionary<ObjectId, UIActionMenuCalibration> uiCalibrationsByObjectID;

    /// <summary>
    /// Nothing rebuilds until this is called, because every subscription is made here and none in
    /// Awake. The empty panel starts hidden.
    /// </summary>
    public void Initalize()
    {
        viewSelect.OnViewUpdated += ViewUpdate;
        Util.EnableCanvasGroup(noCalibrations, false);
        // The UI refresh and the calibration update share one handler, which rebuilds from the
        // instrument currently selected in the realm.
        Constants.onUIRefresh += CallbackLogic;
        Constants.InstrumentCalibrationsUpdated += CallbackLogic;

        SystemState.OnDomainUpdated += OnDomainUpdated;
        SystemState.JumpToInstrumentObject += OnJumpToInstrumentObject;
    }

    private void OnDestroy()
    {
        Constants.onUIRefresh -= CallbackLogic;
        Constants.InstrumentCalibrationsUpdated -= CallbackLogic;
        SystemState.OnDomainUpdated -= OnDomainUpdated;
        SystemState.JumpToInstrumentObject -= OnJumpToInstrumentObject;
    }

    /// <summary>
    /// Null jump targets are ignored, and the current list stays as it is.
    /// </summary>
    private void OnJumpToInstrumentObject(InstrumentObject instrument)
    {
        if (instrument != null)
        {
            UpdateExistingData(instrument);
        }
    }

    private void CallbackLogic()
    {
        var instrumentSelected = InspecRealm.instance.GetSelectedInstrument();
        if (instrumentSelected != null)
        {
            UpdateExistingData(instrumentSelected);
        }
    }

    /// <summary>
    /// The argument is unused. The rebuild reads viewSelect.viewSelect, so it depends on the
    /// selector's own handler having stored the new value first. That holds only when this handler
    /// was subscribed after the selector's Awake added its own.
    /// </summary>
    void ViewUpdate(UIActionMenuPreviousCalibrationsViewSelect.ViewSelect v)
    {
        UpdateExistingData(selectedInstrument);
    }

    /// <summary>
    /// The identifier is ignored. Only the Asset and AssetInspect positions trigger a rebuild.
    /// </summary>
    private void OnDomainUpdated(string identifier, SystemState.Position position)
    {
        if (position == SystemState.Position.Asset || position == SystemState.Position.AssetInspect)
        {
            var instrumentSelected = InspecRealm.instance.GetSelectedInstrument();
            if (instrumentSelected != null)
            {
                UpdateExistingData(instrumentSelected);
            }
        }
    }

    public void UpdateExistingData(InstrumentObject i)
    {
        selectedInstrument = i;
        // Old rows are removed before the dictionary is recreated, so no stale row can be matched
        // or counted.
        Util.DestroyChildren(buildPoint, false);
        uiCalibrationsByObjectID = new Dictionary<ObjectId, UIActionMenuCalibration>();

        // First pass: only checksheets and calibrations create indexed rows here, because PDF
        // types return early.
        foreach (var activity in i.AllPerformedActivities)
        {
            HandleChecksheetsAndCalibrations(activity, i);
        }

        if (enableDetailedLogs)
        {
            Debug.Log("Contents of uiCalibrationsByObjectID after HandleChecksheetsAndCalibrations:");
            foreach (var entry in uiCalibrationsByObjectID)
            {
                Debug.Log($"Key (ObjectId): {entry.Key}, Value (UIActionMenuCalibration): {entry.Value}");
            }
        }

        // Second pass: PDF calibration records run after every indexed row exists, so each can be
        // attached to its row instead of getting a duplicate.
        foreach (var activity in i.AllPerformedActivities)
        {
            HandlePDFActivities(activity, i);
        }

        // Third pass: jobs run last and see the rows from both earlier passes, although they can
        // only match indexed ones.
        foreach (var activity in i.AllPerformedActivities)
        {
            HandlePDFJobs(activity, i);
        }

        // Unity cannot start a coroutine on an inactive object, so the check repeats after the
        // frame ends only when the object is active.
        Util.EnableCanvasGroup(noCalibrations, buildPoint.transform.childCount == 0);

        if (gameObject.activeSelf)
        {
            StartCoroutine(Framedelay());
        }
    }

    private IEnumerator Framedelay()
    {
        yield return new WaitForEndOfFrame();
        Util.EnableCanvasGroup(noCalibrations, buildPoint.transform.childCount == 0);
    }

    /// <summary>
    /// PDFs and jobs are skipped here so later passes handle them. Any other activity gets a row if
    /// either filter test passes. For example, under checksheetsOnly, a calibration that is not one
    /// of the three checksheet types fails both tests and gets no row.
    /// </summary>
    void HandleChecksheetsAndCalibrations(IDataObject activity, InstrumentObject i)
    {
        // check if we should deal with pdfs
        if (activity is PDFCalibrationDataObject || activity is JobPDFObject)
        {
            return;
        }

        bool shouldProcessChecksheet = ShouldProcessChecksheet(activity);
        bool shouldProcessCalibration = ShouldProcessCalibration(activity);

        if (enableDetailedLogs)
        {
            Debug.Log($"Processing activity: {activity.GetType()}, ShouldProcessChecksheet={shouldProcessChecksheet}, ShouldProcessCalibration={shouldProcessCalibration}");
        }

        if (shouldProcessChecksheet || shouldProcessCalibration)
        {
            ProcessActivity(activity, i);
        }
        else if (enableDetailedLogs)
        {
            Debug.Log("Activity not processed");
        }
    }

    /// <summary>
    /// Jobs appear only in the all view. Jobs with status "Uploaded" are dropped. A job that
    /// matches an existing row updates that row. Otherwise the job gets a new row through
    /// ProcessActivity.
    /// </summary>
    void HandlePDFJobs(IDataObject activity, InstrumentObject i)
    {
        if (activity is JobPDFObject job)
        {
            Debug.Log($"Job ID " + job.linkingID + " " + job.status);

            if (viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.all)
            {
                if (job.status == "Uploaded")
                {
                    Debug.Log("not adding completed job...");
                    return;
                }

                var c = MapToCalibration(job);
                if (c != null)
                {
                    c.Set(job);
                    return;
                }

                ProcessActivity(activity, i);
            }
        }
    }

    /// <summary>
    /// Cases are tried in order, so an object that implements an earlier interface takes that
    /// branch. Each branch indexes the row by the activity's ID. Dictionary.Add throws if two
    /// activities share an ID within one rebuild.
    /// </summary>
    void ProcessActivity(IDataObject activity, InstrumentObject i)
    {
        UIActionMenuCalibration menu = Instantiate(calibrationSets, buildPoint.transform);

        switch (activity)
        {
            case ICheckSheetCommonObject checkSheet:
            {
                menu.Set(i, checkSheet);
                uiCalibrationsByObjectID.Add(checkSheet.ID, menu);
                if (enableDetailedLogs)
                {
                    Debug.Log($"Added ChecksheetCommonObject to uiCalibrationsByObjectID: ID=" + checkSheet.ID.ToString() + " " + checkSheet.linkingID);
                }
                break;
            }
            case ICalibrationDataObject calibration:
            {
                menu.Set(i, calibration);
                uiCalibrationsByObjectID.Add(calibration.ID, menu);
                if (enableDetailedLogs)
                {
                    Debug.Log($"Added CalibrationDataObject to uiCalibrationsByObjectID: ID={calibration.ID}");
                }
                break;
            }
            case JobPDFObject job:
            {
                menu.Set(i, job);
                uiCalibrationsByObjectID.Add(job.ID, menu);
                if (enableDetailedLogs)
                {
                    Debug.Log("Added JobPDFObject to uiCalibrationsByObjectID: ID=" + job.ID.ToString() + " " + job.linkingID + " " + job.status);
                    Debug.LogError("TODO, continue this... this is a case when a job exists for a calibration that isn't recorded - would be a strange case.");
                }
                break;
            }
            default:
            {
                if (enableDetailedLogs)
                {
                    Debug.LogWarning($"Unhandled activity type in ProcessActivity: {activity.GetType()}");
                }
                break;
            }
        }
    }

    /// <summary>
    /// A PDF passes the filter in the all view, or when its PDFValueType matches the narrowed view.
    /// For example, a Checksheet-type PDF shows under checksheetsOnly but not under
    /// calibrationsOnly.
    /// </summary>
    void HandlePDFActivities(IDataObject activity, InstrumentObject i)
    {
        if (activity is not PDFCalibrationDataObject pdfCalib)
            return;

        if (enableDetailedLogs)
        {
            Debug.Log($"Processing PDFCalibrationDataObject: ID={pdfCalib.ID}, boundCalibration={pdfCalib.boundCalibration}, linkingID={pdfCalib.linkingID}, PDFValueType={pdfCalib.PDFValueType}");
        }

        if (viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.all ||
            (pdfCalib.PDFValueType == PDFCalibrationDataObject.PDFType.Calibration && viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.calibrationsOnly) ||
            (pdfCalib.PDFValueType == PDFCalibrationDataObject.PDFType.Checksheet && viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.checksheetsOnly))
        {
            // A PDF bound to an existing row is merged into that row rather than listed
            // separately.
            var c = MapToCalibration(activity);
            if (c != null)
            {
                if (enableDetailedLogs)
                {
                    Debug.Log("Existing calibration found, setting PDF");
                }
                c.Set(pdfCalib);
                return;
            }

            if (enableDetailedLogs)
            {
                Debug.Log("No existing calibration found, creating new UIActionMenuCalibration");
            }

            // An unmatched PDF gets its own row, but the row is not indexed, so jobs in the third
            // pass cannot attach to it.
            Instantiate(calibrationSets, buildPoint.transform).Set(i, (ICalibrationDataObject)pdfCalib);
        }
    }

    /// <summary>
    /// Returns the indexed row an attachment belongs to, or null. For a PDF, the bound calibration
    /// ID is tried as a direct key first, then its linkingID is compared with each row's checksheet
    /// linkingID. For a job, nothing is tried unless calibrationID is set. Then linkingID is tried
    /// first, and calibrationID as a key after that.
    /// </summary>
    UIActionMenuCalibration MapToCalibration(IDataObject activity)
    {
        if (enableDetailedLogs)
        {
            Debug.Log($"Attempting to map activity of type {activity.GetType()}");
        }

        switch (activity)
        {
            case PDFCalibrationDataObject pdfCalib:
            {
                if (enableDetailedLogs)
                {
                    Debug.Log($"PDFCalibrationDataObject Details: ID={pdfCalib.ID}, boundCalibration={pdfCalib.boundCalibration}, linkingID={pdfCalib.linkingID}, PDFValueType={pdfCalib.PDFValueType}");
                }

                if (pdfCalib.boundCalibration != ObjectId.Empty)
                {
                    if (enableDetailedLogs)
                    {
                        Debug.Log($"Attempting to match by boundCalibration ID: {pdfCalib.boundCalibration}");
                    }
                    if (uiCalibrationsByObjectID.TryGetValue(pdfCalib.boundCalibration, out var matchingCalibration))
                    {
                        if (enableDetailedLogs)
                        {
                            Debug.Log("Match found in uiCalibrationsByObjectID using boundCalibration ID");
                        }
                        return matchingCalibration;
                    }
                    else
                    {
                        if (enableDetailedLogs)
                        {
                            Debug.Log("No match found using boundCalibration ID");
                        }
                    }
                }

                if (!string.IsNullOrEmpty(pdfCalib.linkingID))
                {
                    if (enableDetailedLogs)
                    {
                        Debug.Log($"Attempting to match by linkingID: {pdfCalib.linkingID}");
                    }
                    // Rows without a checksheet object give a null linkingID and never match. When
                    // several rows share a linkingID, the first one enumerated wins.
                    var cali = uiCalibrationsByObjectID.Values.FirstOrDefault(cali => cali.checkSheetCommonObject?.linkingID == pdfCalib.linkingID);
                    if (cali != null)
                    {
                        if (enableDetailedLogs)
                        {
                            Debug.Log("Match found in uiCalibrationsByObjectID using linkingID");
                        }
                        return cali;
                    }
                    else
                    {
                        if (enableDetailedLogs)
                        {
                            Debug.Log("No match found using linkingID");
                        }
                    }
                }

                break;
            }
            case JobPDFObject job:
            {
                if (enableDetailedLogs)
                {
                    Debug.Log($"JobPDFObject Details: ID={job.ID}, calibrationID={job.calibrationID}");
                }

                if (job.calibrationID != ObjectId.Empty)
                {
                    if (enableDetailedLogs)
                    {
                        Debug.Log($"Attempting to match by calibrationID: {job.calibrationID}");
                    }
                    // The linkingID comparison is skipped for an empty job linkingID, so an empty
                    // value can never match rows whose checksheet has none.
                    var cali = uiCalibrationsByObjectID.Values.FirstOrDefault(cali => !string.IsNullOrEmpty(job.linkingID) && cali.checkSheetCommonObject?.linkingID == job.linkingID);
                    // Unity's bool conversion on the row is also false for a destroyed object, not
                    // only for null.
                    if (cali)
                    {
                        return cali;
                    }
                    
                    if (uiCalibrationsByObjectID.TryGetValue(job.calibrationID, out var matchingCalibration))
                    {
                        if (enableDetailedLogs)
                        {
                            Debug.Log("Match found in uiCalibrationsByObjectID using calibrationID");
                        }
                        return matchingCalibration;
                    }
                    else
                    {
                        if (enableDetailedLogs)
                        {
                            Debug.Log("No match found using calibrationID");
                        }
                    }
                }

                break;
            }
            default:
            {
                if (enableDetailedLogs)
                {
                    Debug.LogWarning($"Unhandled activity type in mapping: {activity.GetType()}");
                }
                break;
            }
        }

        if (enableDetailedLogs)
        {
            Debug.Log("No matching calibration found for activity");
        }
        return null;
    }

    /// <summary>
    /// The `or` pattern binds before `&amp;&amp;`, so the activity must be one of the three
    /// checksheet types and the view must be all or checksheetsOnly.
    /// </summary>
    bool ShouldProcessChecksheet(IDataObject activity)
    {
        bool shouldProcess = activity is CheckSheetHazardousArea or CheckSheetLoop or CheckSheetWindowPair &&
                            (viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.all ||
                             viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.checksheetsOnly);

        if (enableDetailedLogs)
        {
            Debug.Log($"ShouldProcessChecksheet: {shouldProcess} for activity {activity.GetType()}");
        }

        return shouldProcess;
    }

    bool ShouldProcessCalibration(IDataObject activity)
    {
        // Any ICalibrationDataObject qualifies in the all and calibrationsOnly views.
        bool shouldProcess = activity is ICalibrationDataObject &&
                            (viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.all ||
                             viewSelect.viewSelect == UIActionMenuPreviousCalibrationsViewSelect.ViewSelect.calibrationsOnly);

        if (enableDetailedLogs)
        {
            Debug.Log($"ShouldProcessCalibration: {shouldProcess} for activity {activity.GetType()}");
        }

        return shouldProcess;
    }
}
