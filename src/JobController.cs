using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using PropertyChanged;
using Realms;
using TMPro;
using UnityEngine;

public class JobController : MonoBehaviour
{
    private IDisposable subscriptionToken;
    private IRealmCollection<JobPDFObject> jobCollection;
    
    public static JobController instance
    {
        get; private set;
    }
    
    public Realm realm { get { return InspecRealm.instance.CurrentRealm; } }
    private List<Type> calibrationTypes;
    private List<Type> checkSheetTypes;
    List<ObjectId> jobsToProcess = new List<ObjectId>();
    /// <summary>
    /// Only the first instance subscribes to login; duplicates destroy their GameObject. The type
    /// lists are still built on both, so the duplicate does that work for nothing.
    /// </summary>
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
            Constants.onLogin += SubscribeToJobChanges;
        }
        else
        {
            Destroy(gameObject);
        }
        InitializeCalibrationTypes();
    }

    private void OnDestroy()
    {
        Constants.onLogin -= SubscribeToJobChanges;
    }
    
    /// <summary>
    /// Collects every concrete type in all loaded assemblies that implements each interface, so
    /// FindDataObject can resolve the type name stored on a job.
    /// </summary>
    private void InitializeCalibrationTypes()
    {
        calibrationTypes = new List<Type>();
        Type calibrationInterfaceType = typeof(ICalibrationDataObject);
        var realmObjectTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .Where(t => calibrationInterfaceType.IsAssignableFrom(t) && !t.IsInterface);
        calibrationTypes.AddRange(realmObjectTypes);
        checkSheetTypes = new List<Type>();
        Type checkSheetInterfaceType = typeof(ICheckSheetCommonObject);
        var checkSheetTypesObjects = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .Where(t => checkSheetInterfaceType.IsAssignableFrom(t) && !t.IsInterface);
        checkSheetTypes.AddRange(checkSheetTypesObjects);
    }

    private void SubscribeToJobChanges()
    {
        jobCollection = realm.All<JobPDFObject>().AsRealmCollection();
        ((INotifyCollectionChanged)jobCollection).CollectionChanged += HandleCollectionChanged;
        // A null change set marks the first delivery of the existing data, so nothing is processed
        // until real changes arrive.
        subscriptionToken = realm.All<JobPDFObject>().SubscribeForNotifications((sender, changes) =>
        {
            if (changes == null)
            {
                Debug.Log("Initial data loaded.");
                return;
            }
            Constants.InstrumentCalibrationsUpdated.Invoke();
            foreach (var index in changes.DeletedIndices)
            {
                Debug.Log($"Job deleted at index: {index}");
            }
            foreach (var index in changes.InsertedIndices)
            {
                Debug.Log($"New job added at index: {index}");
            }
            foreach (var index in changes.NewModifiedIndices)
            {
                Debug.Log($"The job was modified at index: {index}");
                // Indices refer to the collection after the change, which is why
                // NewModifiedIndices is used together with the live jobCollection.
                var job = jobCollection.ElementAtOrDefault(index);
                if (job != null)
                {
                    if (!string.IsNullOrEmpty(job.assignedTo))
                    {
                        Debug.Log($"Job ID: {job.ID} has been assigned to Computer ID: {job.assignedTo}");
                    }
                    else
                    {
                        Debug.Log($"Job ID: {job.ID} has been unassigned.");
                    }
                    Debug.Log("!" + job.status);
                    // Only the machine named in assignedTo builds the PDF, and only while the
                    // status is "In Progress"; every other change is treated as a status update.
                    if (Util.GetComputerID() == job.assignedTo && job.status == "In Progress")
                    {
                        Process(job);
                    }
                    else
                    {
                        HandleJobStatusUpdate(job);
                    }
                }
                else
                {
                    Debug.LogError($"No job found at modified index: {index}");
                }
            }
            if (changes.IsCleared)
            {
                Debug.Log("All jobs have been cleared.");
            }
        });
    }
    
    private async void Process(JobPDFObject job)
{
    ///this job has already been picked up by another machine 
    Realm realm = InspecRealm.instance.CurrentRealm;
    // Waits for pending remote changes so the ID check and the status write below act on the
    // latest synced state of this job.
    await realm.SyncSession.WaitForDownloadAsync();

    // Notifications can fire more than once for the same job; this in-memory list keeps one
    // machine from building the same PDF twice. It is never cleared, so a job ID is handled at
    // most once per session.
    if (jobsToProcess.Contains(job.ID))
    {
        Debug.Log("Job already picked up");
        return;
    }


    jobsToProcess.Add(job.ID);
    // Moving the status off "In Progress" means the modification this write triggers goes to
    // HandleJobStatusUpdate instead of calling Process again.
    realm.Write(() =>
    {
        job.status = "Assigned";
    });
    var query = InspecRealm.instance.CurrentRealm.All<CheckSheetWindowPair>().Where(j=>j.ID == job.calibrationID);

    Debug.Log("Trying to find a job - type + id " + job.calibrationType + " " + job.calibrationID.ToString()+" "+query.Count());
    var jobDataObject = FindDataObject(job);
    if (jobDataObject != null)
    {
        if (jobDataObject is ICalibrationDataObject calibration)
        {
            Constants.instance.pdfCreator.CreatePDF(
                calibration,
                job.instrument,
                job.signature,null,true,null,false, 
                new JobStatusUpdater(job.ID));  

            
            
           
        }
        else if (jobDataObject is ICheckSheetCommonObject checkSheet)
        {
            Constants.instance.pdfCreator.CreatePDF(
                checkSheet,
                job.instrument,
                job.signature, false, 
                new JobStatusUpdater(job.ID)
            );
        }
        else
        {
            Debug.LogError("Unknown data object type.");
        }
    }
    else
    {
        Debug.LogError($"Could not find data object with ID: {job.calibrationID}");
    }
}

    
    void HandleJobStatusUpdate(JobPDFObject job)
    {
        Debug.Log($"Job ID: {job.ID} has been updated. New status: {job.status}");
       
        // On "Uploaded" the PDF record is found through the calibration ID stored on the job.
        if(job.status == "Uploaded")
        {
            var foundPdf = realm.All<PDFCalibrationDataObject>().FirstOrDefault(p => p.boundCalibration == job.calibrationID);
            if(foundPdf != null)
            {
                var path = foundPdf.localAndS3Path;
                Debug.Log("PDF uploaded to S3 at path: " + path);
            }
            else
            {
                Debug.LogError($"Could not find PDFCalibrationDataObject for job with Calibration ID: {job.calibrationID}");
            }
          
        }
           
        
        // Only the machine that created the job refreshes its UI; a job created before createdBy
        // existed never matches.
        if (job.createdBy == Util.GetComputerID())
        {
            Debug.Log($"[Creator Notification] Job ID: {job.ID} created by this computer has been updated. New status: {job.status}. Assignee: {job.assignedTo}");
            Constants.onUIRefresh?.Invoke();
        }
    }

    /// <summary>
    /// Claiming happens on insert; the machine that wins the claim later sees the job as modified
    /// with status "In Progress" and runs Process.
    /// </summary>
    void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Debug.LogError("JOB COLLECTION CHANGED" + e.Action);
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            // Handle new job added
            foreach (var newItem in e.NewItems)
            {
                if (newItem is JobPDFObject job)
                {
                    Debug.Log($"New job added with ID: {job.ID}");
                    InspecRealm.instance.AttemptToClaimJob(job);
                }
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Replace)
        {
            // Handle job modified
            foreach (var newItem in e.NewItems)
            {
                if (newItem is JobPDFObject job)
                {
                    if (!string.IsNullOrEmpty(job.assignedTo))
                    {
                        Debug.Log($"Job ID: {job.ID} has been assigned to Computer ID: {job.assignedTo}");
                    }
                }
            }
        }
        else 
        {
            Debug.Log($"Unhandled collection change action: {e.Action}");
        }
    }

    public async void CreateJob(IDataObject calibration, InstrumentObject instrument, byte[] signature)
    {
        if(InspecRealm.instance.EnvironmentUnisave)
        {
            Debug.LogWarning("Job not created due to being a unisave environment");
            return;
        }
       
        var realm = InspecRealm.instance.CurrentRealm;
        // Pushes local edits first so the calibration this job points to reaches the server before
        // the job does.
        await realm.SyncSession.WaitForUploadAsync();
        Debug.Log("incoming calibration linking id was "+calibration.linkingID);
        realm.Write(() =>
        {
            // A record with no linking ID gets a new six-character one. It is re-added with
            // update: true so the new ID is stored in the same write as the job.
            if(string.IsNullOrEmpty(calibration.linkingID))
            {
                //this is a brand new set from a checksheet, at this point it should be given a new link ID
                //which will be shared amongst all of the linked checksheets and calibrations
                calibration.linkingID = Util.GetRandomCharacters(6);
                if (calibration is RealmObject calibrationRealmObject)
                {
                    realm.Add(calibrationRealmObject, update: true);
                }
                else
                {
                    // Throwing inside the write callback aborts the transaction, so neither the
                    // linking ID nor the job is saved.
                    throw new InvalidOperationException("Calibration object must inherit from RealmObject.");
                }
            }
            
            // Create a new JobPDFObject
            var job = new JobPDFObject
            {   
                linkingID = calibration.linkingID,
                calibrationID = calibration.ID,
                calibrationType = calibration.GetType().Name,
                instrument = instrument, signature = signature,Date=DateTimeOffset.Now,status="Pending",
                createdBy =Util.GetComputerID()
            };
            
            realm.Add(job); // Add the job to the Realm

            // Update the instrument's pdfJobs list
            instrument.pdfJobs.Add(job);
        });
     
    }
    public void LogAllJobs()
    {
        var realm = InspecRealm.instance.CurrentRealm;
       
    }

    private void LogJobDetails(JobPDFObject job)
    {
        Debug.Log($"Job ID: {job.ID}");
        Debug.Log($"Status: {job.status}");
        Debug.Log($"Assigned To: {job.assignedTo}");
        Debug.Log($"Created At: {job.Date}");
        Debug.Log($"Completed At: {job.completedAt}");
    }

    private IDataObject FindDataObject(JobPDFObject job)
    {
        var realm = InspecRealm.instance.CurrentRealm;
        // Matches by simple type name only, so the type stored in calibrationType must be unique
        // across both lists; the first match wins.
        Type objectType = calibrationTypes.Concat(checkSheetTypes).FirstOrDefault(t => t.Name == job.calibrationType);
        if (objectType != null)
        {
            // Use reflection to call Realm.All<T>()
            var results = typeof(Realm)
                .GetMethod("All", Type.EmptyTypes)
                .MakeGenericMethod(objectType)
                .Invoke(realm, null) as IQueryable;

            // Scans every object of the type. An exact ID match returns at once; otherwise the
            // first object sharing the job's linking ID is returned, which can be a different
            // record of the same linked set.
            IDataObject linked = null;
            foreach (var obj in results)
            {
                PropertyInfo idProperty = obj.GetType().GetProperty("ID");
                if (idProperty != null && idProperty.GetValue(obj) is ObjectId id && id.Equals(job.calibrationID))
                {
                    return obj as IDataObject;
                }
                PropertyInfo idLink = obj.GetType().GetProperty("linkingID");

                if (idLink != null && job.linkingID!=null)
                {
                    var thing = idLink.GetValue(obj);
                    if (thing != null &&  thing.Equals(job.linkingID) && linked == null)
                    {
                        linked = obj as IDataObject;
                    }
                }
            }
            if (linked != null)
            {
                return linked;
            }
        }
        Debug.Log("No linking id found");

        return null;
            
    }
    
    /// <summary>
    /// Copied with ToList before removal so the live results are not changed while being iterated.
    /// </summary>
    public void DeleteAllJobs()
    {
        realm.Write(() =>
        {
            
            var allJobs = realm.All<JobPDFObject>().ToList();
            foreach (var job in allJobs)
            {
                realm.Remove(job);
            }
            Debug.Log("All jobs deleted.");
        });
    }
    public void LogSetAllJobs()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        var jobs = realm.All<JobPDFObject>();
        Debug.Log("Total jobs count " + jobs.Count());
        int count = 0;
        foreach (var job in jobs)
        {
            LogJobDetails(job);
            // Post-increment means twelve jobs are logged before the early return (count values 0
            // to 11).
            if(count++>10)
            {
                return;
            }
        }
      
    }
  
}
/// <summary>
/// Holds only the job ID and looks the job up again on each call, so a deleted job is skipped
/// without error.
/// </summary>
public class JobStatusUpdater
{
    private ObjectId jobID;
    
    public JobStatusUpdater(ObjectId jobID)
    {
        this.jobID = jobID;
    }

    /// <summary>
    /// Writes any status string as given; callers must use the same values the controller compares
    /// against, such as "Uploaded".
    /// </summary>
    public void UpdateStatus( string status)
    {
        var realm = InspecRealm.instance.CurrentRealm;
        var job = realm.Find<JobPDFObject>(jobID);
        if (job != null)
        {
            realm.Write(() =>
            {
                job.status = status;
            });
        }
    }

    public void MarkCompleted()
    {
        var realm = InspecRealm.instance.CurrentRealm;
        var job = realm.Find<JobPDFObject>(jobID);
        if (job != null)
        {
            realm.Write(() =>
            {
                job.status = "Completed";
                job.completedAt = DateTimeOffset.Now;
            });
        }
    }
}

#region RealmDB Job Sync
[DoNotNotify]
public partial class JobPDFObject:RealmObject,IDataObject  {
    /// <summary>
    /// A new ObjectId is made for each new object; Find in JobStatusUpdater looks jobs up by this
    /// key.
    /// </summary>
    [PrimaryKey][MapTo("_id")] public MongoDB.Bson.ObjectId ID { get; set; } = MongoDB.Bson.ObjectId.GenerateNewId();
    [MapTo("setLink")] public string linkingID { get; set; }
    /// <summary>
    /// Status moves through "Pending", then "In Progress" and "Assigned", and finally values such
    /// as "Uploaded" or "Completed" set through JobStatusUpdater.
    /// </summary>
    [MapTo("status")] public string status { get; set; } = "Pending";
    [MapTo("assignedTo")] public string assignedTo { get; set; } // Guid for the assigned computer
    [MapTo("signature")] public byte[] signature { get; set; }
    [MapTo("createdAt")] public DateTimeOffset Date { get; set; } = DateTimeOffset.Now;
    [MapTo("completedAt")] public DateTimeOffset? completedAt { get; set; }
    [MapTo("calibrationID")] public MongoDB.Bson.ObjectId calibrationID { get; set; }
    [MapTo("calibrationType")] public string calibrationType { get; set; }
    [MapTo("instrument")] public InstrumentObject instrument { get; set; }
    [MapTo("createdBy")] public string createdBy { get; set; }
}
#endregion
