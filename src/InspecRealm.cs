/*
 * Owns the program's single Realm connection and Realm App user session, and gives the rest of the
 * program query, write and repair helpers over instruments, calibrations, logos, users and user
 * groups. Awake registers the singleton and reads any cached App user. CreateConnection or Login
 * then fill _realm, either as a local file when realmAppId names a Unisave environment, or as a
 * flexible-sync realm followed by CreateSubscriptions. Most other methods go through _realm and
 * expect one of those paths to have run. Writes use Realm transactions, via Write or BeginWrite
 * and Commit, and these cannot nest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Realms;
using Realms.Sync;
using UnityEngine;
using UnityEngine.SceneManagement;
using MongoDB.Bson;
using Unisave.Facets;
using Unisave.Facades;

using SFB;
using System.Collections;

using System.Security.Cryptography;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.Net.Http.Headers;




/// <summary>
/// Derives from MonoBehaviour so it can sit on a GameObject, survive scene loads through Awake and
/// run coroutines such as UploadLogo.
/// </summary>
public class InspecRealm  : MonoBehaviour
{
	/// <summary>
	/// Drives environment selection: GetEnvironment and EnvironmentUnisave compare it against fixed
	/// ids, and CreateUnisaveConnection passes it as the RealmConfiguration path, so the local file
	/// is named after it. With "uni-prod", EnvironmentUnisave is true and CreateConnection takes
	/// the local, non-synced branch.
	/// </summary>
	private static string realmAppId = "uni-prod";
	/// <summary>
	/// Raised by CreateConnection only after a successful local open. Starting with an empty
	/// delegate lets Invoke run without a null check even when nobody has subscribed.
	/// </summary>
	public static event Action OnLocalRealmCreated = delegate { };

	/// <summary>
	/// Type that AttemptToClaimJob deserializes the "ClaimJob" server function's result into; MapTo
	/// binds the property to the returned "success" field.
	/// </summary>
	private class ClaimJobResult
	{
		[Realms.MapTo("success")]
		public bool success { get; set; }
	}

	/// <summary>
	/// Numeric values are given explicitly, so reordering the members does not change them.
	/// GetEnvironment maps realmAppId onto these, with Unknown for any id it does not list.
	/// </summary>
	public enum Environments
	{
		Unknown = 0,
		Production = 1,
		Development = 2,
		Live = 3,
		DevelopmentUnisave = 4,  // uni-dev
		TestUnisave = 5,         // uni-test
		ProductionUnisave = 6,   // uni-prod
	}

	/// <summary>
	/// Shared connection used by most methods. It is null until CreateUnisaveConnection, OpenRealm
	/// or OpenRealmV assigns it, and Logout sets it back to null.
	/// </summary>
	private Realms.Realm _realm;
	/// <summary>
	/// Created by SetupAppCheckCurrentUser (from Awake or Login) or again by Register.
	/// CreateConnection reads CurrentUser from it without a null check, so Awake must have run
	/// first.
	/// </summary>
	private App _realmApp;
	/// <summary>
	/// The logged-in App user, taken from the cached CurrentUser or from LogInAsync. It is used to
	/// build FlexibleSyncConfiguration and to read profile data.
	/// </summary>
	private Realms.Sync.User _realmUser;

	private InstrumentObject i;






	/// <summary>
	/// Forwards to the InspecRealmTransaction instance held in the transactions field.
	/// </summary>
	public void SetAllCalibrationParents()
	{
		transactions.UpdateParents();
	}

	/// <summary>
	/// Opens a local realm with no sync, at a path taken from realmAppId, and stores it in _realm.
	/// Any exception from opening, such as a file that cannot be migrated to this schema, is logged
	/// and turned into false. SchemaVersion must be raised whenever the model classes change. The
	/// empty migration callback leaves added or removed properties to Realm's own handling.
	/// </summary>
	public bool CreateUnisaveConnection()
	{
		try
		{
			var config = new RealmConfiguration(realmAppId)
			{
				SchemaVersion = 24,
				MigrationCallback = (migration, oldSchemaVersion) =>
				{
				},
				ShouldCompactOnLaunch = (totalBytes, usedBytes) =>
				{
					// Realm asks on launch whether to compact the file. This returns true when
					// less than half of it is in use: 30 MB used of 100 MB gives 0.3 and compacts,
					// while 70 of 100 gives 0.7 and does not.
					var compactThreshold = 0.5;
					var ratio = (double)usedBytes / totalBytes;
					return ratio < compactThreshold;
				}
			};

			_realm = Realms.Realm.GetInstance(config);

			Debug.Log("Opened local Realm for environment at: " + config.DatabasePath);

			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to open local realm: " + ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Static, so it works without the singleton. Matching is exact and case-sensitive, and any
	/// other id returns Unknown. GetUser and EnsurePlayerInitalized test only DevelopmentUnisave
	/// and ProductionUnisave, while EnvironmentUnisave also accepts the TestUnisave id.
	/// </summary>
	public static Environments GetEnvironment()
	{
		// Check for Unisave envs first
		switch (realmAppId)
		{
			case "<production-app-id>":
				return Environments.Production;
			case "<development-app-id>":
				return Environments.Development;
			case "<live-app-id>":
				return Environments.Live;
			case "uni-dev":
				return Environments.DevelopmentUnisave;
			case "uni-test":
				return Environments.TestUnisave;
			case "uni-prod":
				return Environments.ProductionUnisave;
			default:
				return Environments.Unknown;
		}
	}


	/// <summary>
	/// Writes a copy of the current realm to uni-prod.realm under persistentDataPath, then opens
	/// that copy with a migration callback that fills values into properties of the listed classes.
	/// The using statement disposes the shared instance returned by CurrentRealm when the block
	/// ends, so _realm cannot be used afterwards without reopening it.
	/// </summary>
	void WriteCopy()
	{

		using (var realm = InspecRealm.instance.CurrentRealm)
		{
			// First, open the default realm and
			// call .WriteCopy() on it, specifying a file
			// to save its data to.
			var destPath = Path.Combine(Application.persistentDataPath, "uni-prod.realm");

			realm.WriteCopy(new RealmConfiguration(destPath));

			// Opening the copy with this configuration is what runs the migration callback. The
			// callback edits migration.NewRealm, so the source realm keeps its data as it was.
			var outputConfig = new RealmConfiguration(destPath)
			{
				SchemaVersion = 1,
				MigrationCallback = (migration, oldV) =>
					{
						// Set up a reference to the new Realm to
						// update its contents.
						var newRealm = migration.NewRealm;
						// The dynamic API reaches properties by name as strings, so the callback
						// does not depend on the compiled model classes declaring these
						// properties.
						var newRealmDynamic = newRealm.DynamicApi;

						// Each loop walks every object of one class and sets properties through
						// SetDynamicValue. Its candidate list is tried in order until one value is
						// accepted, so one default works whether the stored property is, for
						// example, a long or an int.
						foreach (IRealmObject obji in newRealmDynamic.All("CalibrationSubObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							// For lastModifiedOffset, 0L is tried first, and the int 0 only if the
							// long is rejected.
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}


						foreach (IRealmObject obji in newRealmDynamic.All("CheckSheetHazardousArea"))
						{
							// An empty string is tried first; null is the fallback for a property
							// that does not accept a string.
							SetDynamicValue(obji, "setLink", new object[] { "", null });
						}



						foreach (IRealmObject obji in newRealmDynamic.All("CheckSheetLoop"))
						{
							SetDynamicValue(obji, "setLink", new object[] { "", null });
						}


						foreach (IRealmObject obji in newRealmDynamic.All("ChecksheetBaseData"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}



						foreach (IRealmObject obji in newRealmDynamic.All("ClientTestGearSetObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}



						foreach (IRealmObject obji in newRealmDynamic.All("ControlValveCalibrationDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							SetDynamicValue(obji, "setLink", new object[] { "", null });
							// Passing null rather than an array takes SetDynamicValue's null
							// branch, which assigns null and ignores any failure, clearing the
							// link.
							SetDynamicValue(obji, "parentInstrument", null);
						}


						foreach (IRealmObject obji in newRealmDynamic.All("DigitalSwitchCalibrationDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							SetDynamicValue(obji, "setLink", new object[] { "", null });
							SetDynamicValue(obji, "parentInstrument", null);
						}



						foreach (IRealmObject obji in newRealmDynamic.All("GraphRowControlValveDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}





						foreach (IRealmObject obji in newRealmDynamic.All("GraphRowDigitalSwitchDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}

						foreach (IRealmObject obji in newRealmDynamic.All("GraphRowTransmitterDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}




						foreach (IRealmObject obji in newRealmDynamic.All("InstrumentObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							SetDynamicValue(obji, "isActive", new object[] { true });
						}



						foreach (IRealmObject obji in newRealmDynamic.All("PDFCalibrationDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							SetDynamicValue(obji, "setLink", new object[] { "", null });
							SetDynamicValue(obji, "parentInstrument", null);
						}




						foreach (IRealmObject obji in newRealmDynamic.All("TestGearDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}



						foreach (IRealmObject obji in newRealmDynamic.All("TestGearDetail"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}

						foreach (IRealmObject obji in newRealmDynamic.All("TestGearSetDetail"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
						}


						foreach (IRealmObject obji in newRealmDynamic.All("TransmitterCalibrationDataObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							SetDynamicValue(obji, "setLink", new object[] { "", null });
							SetDynamicValue(obji, "useTemperatureReading", new object[] { false });
							SetDynamicValue(obji, "temperatureCalibrationFound", new object[] { false });
							// Zero is offered as double, then float, long and int, so the first
							// numeric type the property takes wins.
							SetDynamicValue(obji, "temperatureCalibrationLeft", new object[] { 0d, 0f, 0L, 0 });
							SetDynamicValue(obji, "temperatureCalibrationUnit", new object[] { "", null });
							SetDynamicValue(obji, "parentInstrument", null);
						}


						foreach (IRealmObject obji in newRealmDynamic.All("UserGroup"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							SetDynamicValue(obji, "sharedAccount", new object[] { false });
							SetDynamicValue(obji, "isActive", new object[] { true });
						}




						foreach (IRealmObject obji in newRealmDynamic.All("UserObject"))
						{
							SetDynamicValue(obji, "originator", new object[] { "" });
							SetDynamicValue(obji, "isSynced", new object[] { false });
							SetDynamicValue(obji, "lastModifiedOffset", new object[] { 0L, 0 });
							// privilege tries the int 0 before the empty string.
							SetDynamicValue(obji, "privilege", new object[] { 0, "" });
							SetDynamicValue(obji, "isActive", new object[] { true });
							SetDynamicValue(obji, "lastSelectedUser", new object[] { "", null });
							// DateTimeOffset.MinValue is the last fallback, after the empty string
							// and null.
							SetDynamicValue(obji, "lastSelectedDateField", new object[] { "", null, DateTimeOffset.MinValue });
							SetDynamicValue(obji, "signature", new object[] { "", null });
						}




					},
				ShouldCompactOnLaunch = (totalBytes, usedBytes) =>
				{
					var compactThreshold = 0.5;
					// Math.Max keeps the divisor at least 1. An empty file gives 0 / 1 = 0, which
					// is below the threshold and compacts.
					var ratio = (double)usedBytes / Math.Max(1, totalBytes);
					return ratio < compactThreshold;
				}
			};
			// Opening the instance runs the migration. It is disposed straight away because only
			// the migrated file is wanted.
			using (Realm.GetInstance(outputConfig))
			{
				Debug.Log($"Copied + migrated realm at: {destPath}");
			}
		}
	}

	// Tries each candidate value in turn until one can be assigned to the property.
	internal static void SetDynamicValue(dynamic obj, string prop, object[] candidates)
	{
		// Assigns the first candidate the dynamic object accepts. obj.Set is bound at run time, so
		// a type mismatch shows up as an exception, which is caught and skipped. A null or empty
		// array assigns null instead, and a failure there is ignored too. If every candidate
		// fails, the property keeps its old value and nothing reports it. Example: with { "", null
		// } on a link property, "" throws, null is set, and the loop stops.
		if (candidates == null || candidates.Length == 0)
		{
			try
			{
				obj.Set(prop, null);
			}
			catch
			{
			}
			return;
		}

		foreach (object candidate in candidates)
		{
			try
			{
				obj.Set(prop, candidate);
			}
			catch
			{
				continue;
			}
			// Reached only when Set succeeded, so later candidates are not tried.
			break;
		}
	}

	/// <summary>
	/// True for the three Unisave ids. Those environments keep all their data in a local realm and
	/// do not depend on sync subscriptions.
	/// </summary>
	public bool EnvironmentUnisave
    {
		get
        {
			return realmAppId == "uni-dev" || realmAppId == "uni-test" || realmAppId == "uni-prod"; 
        }
    }

	/// <summary>
	/// Collects, for each user who conducted a calibration, the tags of the instruments they
	/// calibrated at one client, site and plant, and logs the result. Calibrations with no
	/// conducting user are skipped.
	/// </summary>
	public void QueryCalibrationsByUser(string clientIdentifier = "Sample Client", string siteIdentifier = "Hamilton", string plantIdentifier = "D1")
	{
		var instruments = CurrentRealm.All<InstrumentObject>()
			.Where(instrument => instrument.clientIdentifier == clientIdentifier &&
								 instrument.siteIdentifier == siteIdentifier &&
								 instrument.plantIdentifier == plantIdentifier)
			.ToList();

		var userCalibrations = new Dictionary<UserObject, List<string>>();

		foreach (var instrument in instruments)
		{
			foreach (var calibration in instrument.performedCalibrations)
			{
				UserObject user = calibration.baseObject.calibrationConductedBy;
				if (user != null)
				{
					if (!userCalibrations.ContainsKey(user))
					{
						userCalibrations[user] = new List<string>();
					}
					// A tag is added once per calibration, so the list can contain repeats; the
					// output step removes them.
					userCalibrations[user].Add(instrument.tagIdentifier);
				}
			}
		}

		StringBuilder debugOutput = new StringBuilder();

		foreach (var kvp in userCalibrations)
		{
			var user = kvp.Key;
			// Distinct makes the header count instruments rather than calibrations. A user with
			// two calibrations on tag A and one on tag B has the list A, A, B, printed as "(2)"
			// followed by A and B.
			var tagIdentifiers = kvp.Value.Distinct();

			string userName = $"{user.firstName} {user.lastName}";
			debugOutput.AppendLine($"{userName} ({tagIdentifiers.Count()})");

			foreach (var tag in tagIdentifiers)
			{
				debugOutput.AppendLine($"    - {tag}");
			}
		}

		// Debug log full output in one go
		if (debugOutput.Length > 0)
		{
			Debug.Log($"Calibrations grouped by user:");
			Debug.Log(debugOutput.ToString());
		}
		else
		{
			Debug.Log("No calibrations found for the specified criteria.");
		}

	}

	/// <summary>
	/// ToList loads every object once, so both counts come from the same in-memory snapshot.
	/// </summary>
	public void QueryPDFCalibrationDataObjectSummary()
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		var allPDFCalibrations = _realm.All<PDFCalibrationDataObject>().ToList();
		int count = allPDFCalibrations.Count;
		int uploadedTrueCount = allPDFCalibrations.Count(pdf => pdf.UploadedToS3);

		Debug.Log($"Total number of PDFCalibrationDataObjects: {count}");
		Debug.Log($"Number of PDFCalibrationDataObjects with UploadedToS3 set to true: {uploadedTrueCount}");
	}


	/// <summary>
	/// A function for "unhiding" users in the event someone has deleted a users or a workgroup that we might need
	/// </summary>
	public void ActivateAllUsersAndUserGroups()
	{
		// Runs two write transactions. The first activates the members of every group's users
		// list; the second activates every UserObject in the realm, which includes the first set
		// as well. The groups' own isActive flags are left unchanged.
		IQueryable<UserGroup> userGroups = _realm.All<UserGroup>();
		_realm.Write(() =>
		{
			foreach (UserGroup group in userGroups)
			{
				foreach (UserObject user in group.users)
				{
					user.isActive = true; // Activate user
				}
			}
		});

		IQueryable<UserObject> allUsers = _realm.All<UserObject>();
		_realm.Write(() =>
		{
			foreach (UserObject user in allUsers)
			{
				user.isActive = true; // Activate user
			}
		});

		Debug.Log("All users and users within user groups have been activated.");
	}

	/// <summary>
	/// Set by the first Awake to run; other code reaches the connection through it.
	/// </summary>
	public static InspecRealm instance { get; private set; }


	/// <summary>
	/// Keeps the first instance alive across scenes and destroys later copies.
	/// SetupAppCheckCurrentUser runs for duplicates too, because Destroy does not stop the rest of
	/// Awake. It is the call that leaves _realmApp ready for CreateConnection.
	/// </summary>
	private void Awake()
	{
		// Singleton setup
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject); // Make sure to retain instance across scenes
		}
		else
		{
			Destroy(gameObject); // Destroy any duplicate instances
		}



		SetupAppCheckCurrentUser();



	}
	/// <summary>
	/// Requires a non-empty client id, then logs each matching instrument and its performed
	/// calibrations. It only reads data.
	/// </summary>
	public void QueryCalibrationsForClient(string clientIdentifier)
	{
		if (string.IsNullOrEmpty(clientIdentifier))
		{
			Debug.LogError("Client Identifier is required for this query.");
			return;
		}

		var instruments = _realm.All<InstrumentObject>()
							  .Where(instrument => instrument.clientIdentifier == clientIdentifier)
							  .ToList();

		if (!instruments.Any())
		{
			Debug.Log($"No instruments found for client: {clientIdentifier}");
			return;
		}

		foreach (var instrument in instruments)
		{
			Debug.Log($"Instrument ID: {instrument.ID}");
			foreach (var calibration in instrument.performedCalibrations)
			{
				Debug.Log($"Calibration Type: {calibration.GetType().Name}, Date: {calibration.Date}, Details: {calibration.GetType()}");
			}
		}
	}

	/// <summary>
	/// Clears isActive inside a transaction, so the instrument and its data stay in the realm. It
	/// then logs the active state of every instrument at the same site and plant.
	/// </summary>
	public void DeactivateInstrument(ObjectId instrumentId)
	{
		try
		{
			_realm.Write(() =>
			{
				var instrument = _realm.Find<InstrumentObject>(instrumentId);
				if (instrument != null)
				{
					// Deactivate the instrument
					instrument.isActive = false;
					Debug.Log("Instrument " + instrument.ID.ToString()+ " " + instrument.tagIdentifier + " has been deactivated.");
				}
				else
				{
					Debug.LogError($"No instrument found with ID {instrumentId}.");
				}
			});

			var ii = _realm.Find<InstrumentObject>(instrumentId);
			var instruments = _realm.All<InstrumentObject>().Where(i => i.siteIdentifier == ii.siteIdentifier && i.plantIdentifier == ii.plantIdentifier).ToList();
			 foreach (var instrument in instruments)
			 {
				Debug.Log($"Instrument Tag: {instrument.tagIdentifier}, IsActive: {instrument.isActive}");
			 }

		}
		catch (Exception ex)
		{
			Debug.LogError($"Failed to deactivate instrument {instrumentId}: {ex.Message}");
		}
	}


	/// <summary>
	/// Removes the instrument object itself. Find and Remove run in one transaction, so the lookup
	/// and the deletion see the same state. Errors from the write are logged instead of thrown.
	/// </summary>
	public void DeleteInstrument(ObjectId instrumentId)
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		Debug.Log($"Attempting to delete instrument with ID: {instrumentId}");

		try
		{
			_realm.Write(() =>
			{
				var instrument = _realm.Find<InstrumentObject>(instrumentId);
				if (instrument != null)
				{

					_realm.Remove(instrument);

					Debug.Log($"Instrument {instrumentId} and all related data have been deleted successfully.");
				}
				else
				{
					Debug.LogError($"No instrument found with ID {instrumentId}.");
				}
			});
		}
		catch (Exception ex)
		{
			Debug.LogError($"Failed to delete instrument {instrumentId}: {ex.Message}");
		}
	}


	/// <summary>
	/// Returns _realm as stored, which is null before a connection opens and after Logout.
	/// </summary>
	public Realms.Realm CurrentRealm
	{
		get { return _realm; }
	}

	/// <summary>
	/// Returns an empty string rather than null when there is no user or profile, so callers can
	/// concatenate or compare the result directly.
	/// </summary>
	public string CurrentUserEmail
	{
		get
		{
			// Check if _realmUser or its Profile is null
			if (_realmUser == null || _realmUser.Profile == null)
			{
				return "";
			}
			else
			{
				return _realmUser.Profile.Email;
			}
		}
	}

	/// <summary>
	/// Rebuilds a client's site and plant tree from its instruments, because sites and plants exist
	/// here only as fields on InstrumentObject. Inactive and placeholder instruments count too.
	/// Example: instruments at (S1, P1), (S1, P2) and (S2, P1) give site S1 with plants P1 and P2,
	/// and site S2 with P1. Client matching is exact, so an id differing only in case finds no
	/// sites.
	/// </summary>
	public UICreateClient_Setup.ClientData GetClientData(string clientIdentifier)
	{
		var allInstruments = CurrentRealm.All<InstrumentObject>().Where(i => i.clientIdentifier == clientIdentifier).ToList();

		var logoPath = ClientEx.GetLocalLogoPath(clientIdentifier);

		var siteDataList = allInstruments
			.GroupBy(i => i.siteIdentifier)
			.Select(group => new UICreateClient_Setup.SiteData
			{
				SiteName = group.Key,
				Plants = group.GroupBy(i => i.plantIdentifier)
							  .Select(g => new UICreateClient_Setup.PlantData { PlantName = g.Key }).ToList()
			}).ToList();

		// Only names and the logo path are filled in here.
		return new UICreateClient_Setup.ClientData
		{
			ClientName = clientIdentifier,
			LogoPath = logoPath,
			Sites = siteDataList
		};
	}

	/// <summary>
	/// Loads the matches first, then flips isActive on all of them inside one transaction, so
	/// either every instrument changes or none do. Returns early with a log when the client has no
	/// instruments.
	/// </summary>
	public void SetIsActiveForClientInstruments(string clientName, bool isActive)
	{
		var realm = CurrentRealm;
		var instrumentsToUpdate = realm.All<InstrumentObject>().Where(i => i.clientIdentifier == clientName).ToList();

		if (!instrumentsToUpdate.Any())
		{
			Debug.Log($"No instruments found for client: {clientName}");
			return;
		}

		realm.Write(() =>
		{
			foreach (var instrument in instrumentsToUpdate)
			{
				instrument.isActive = isActive;
				Debug.Log($"Instrument ID={instrument.ID} for client '{clientName}' set isActive to {isActive}.");
			}
		});

		Debug.Log($"All instruments for client '{clientName}' have been set to isActive={isActive}.");
	}

	/// <summary>
	/// Applies the difference between two snapshots of a client's site and plant tree. A changed
	/// logo path starts UploadLogo as a coroutine that keeps running after this returns. A plant
	/// whose id is new under its site gets a placeholder instrument, since plants exist only
	/// through instruments. Instruments whose site or plant id no longer appears are deactivated;
	/// the rest are renamed when the new snapshot gives them a different name. Each change is its
	/// own write transaction.
	/// </summary>
	public void UpdateInstrumentObjectsBasedOnClientChanges(UICreateClient_Setup.ClientData initialClientData, UICreateClient_Setup.ClientData gotoClient)
    {

		Debug.LogError("Calling update...");
		Realms.Realm realm = CurrentRealm;

		if(initialClientData.LogoPath != gotoClient.LogoPath)
        {
			StartCoroutine(UploadLogo(gotoClient));
		}


		// Handle new sites and plants
		foreach (var updatedSite in gotoClient.Sites)
		{
			// A null match means the whole site is new, so every plant under it gets a
			// placeholder.
			var existingSite = initialClientData.Sites.FirstOrDefault(s => s.id == updatedSite.id);
			foreach (var updatedPlant in updatedSite.Plants)
			{
				if (existingSite == null || !existingSite.Plants.Any(p => p.id == updatedPlant.id))
				{
					realm.Write(() =>
					{
						// The tag "placeholder" marks the instrument that makes the new plant
						// visible to GetClientData.
						InstrumentObject instrument2 = new InstrumentObject
						{
							clientIdentifier = gotoClient.ClientName,
							siteIdentifier = updatedSite.SiteName,
							plantIdentifier = updatedPlant.PlantName,
							tagIdentifier = "placeholder"
						};

						realm.Add(instrument2);
					});
					Debug.Log($"Placeholder Instrument added for new Plant: {updatedPlant.PlantName} in Site: {updatedSite.SiteName}");
				}
			}
		}

		// Handle deleted sites and plants
		var updatedSiteIDs = new HashSet<int>(gotoClient.Sites.Select(s => s.id));
		// Plant ids are pooled across all sites, so a plant moved under another site still counts
		// as present and its instruments are not deactivated.
		var updatedPlantIDs = new HashSet<int>(gotoClient.Sites.SelectMany(s => s.Plants.Select(p => p.id)));

		foreach (var initialSite in initialClientData.Sites)
		{
			var siteDeleted = !updatedSiteIDs.Contains(initialSite.id);

			foreach (var initialPlant in initialSite.Plants)
			{
				var plantDeleted = !updatedPlantIDs.Contains(initialPlant.id);
				// Instruments are found by the names in the initial snapshot, which they still
				// carry until this method renames them.
				var instruments = realm.All<InstrumentObject>()
									   .Where(i => i.clientIdentifier == initialClientData.ClientName
												 && i.siteIdentifier == initialSite.SiteName
												 && i.plantIdentifier == initialPlant.PlantName)
									   .ToList();

				foreach (var instrument in instruments)
				{
					// Check if the relevant site or plant has been deleted
					if (siteDeleted || plantDeleted)
					{
						// Make the instrument inactive
						realm.Write(() =>
						{
							instrument.isActive = false;
							Debug.Log($"Deactivated Instrument: ID={instrument.ID}, Client='{instrument.clientIdentifier}', Site='{instrument.siteIdentifier}', Plant='{instrument.plantIdentifier}' due to parent deletion.");
						});
					}
					else
					{
						// Continue with name updates if required
						string updatedSiteName = gotoClient.Sites.FirstOrDefault(s => s.id == initialSite.id)?.SiteName ?? initialSite.SiteName;
						// Names are looked up by id in the new snapshot, falling back to the
						// initial name when the id is missing.
						string updatedPlantName = gotoClient.Sites.SelectMany(s => s.Plants).FirstOrDefault(p => p.id == initialPlant.id)?.PlantName ?? initialPlant.PlantName;

						// Writes only when a name actually changed, so there is no empty
						// transaction per instrument.
						if (instrument.siteIdentifier != updatedSiteName || instrument.plantIdentifier != updatedPlantName)
						{
							realm.Write(() =>
							{
								instrument.siteIdentifier = updatedSiteName;
								instrument.plantIdentifier = updatedPlantName;
								Debug.Log($"Updated Instrument: ID={instrument.ID}, Client='{instrument.clientIdentifier}', New Site='{updatedSiteName}', New Plant='{updatedPlantName}'.");
							});
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Marks the local logo as current by copying the shared version number into PlayerPrefs, under
	/// the client id plus Constants.playerPrefsLogoVersionKey.
	/// </summary>
	public void OnLogoUpdated(string clientID)
	{
		var clientObject = CurrentRealm.Find<ClientDetailObject>(clientID);

		if (clientObject != null)
		{
			PlayerPrefs.SetInt(clientID + Constants.playerPrefsLogoVersionKey, clientObject.logoVersion);
			Debug.Log($"Updated local logo version for {clientID} to {clientObject.logoVersion}.");
		}
		else
		{
			Debug.LogError("Failed to update local logo version for " + clientID + ": ClientDetailObject not found.");
		}
	}

	//This compares the logo version - returns true if the logo we have is latest version
	public bool CompareLogoVersions(string clientIdentifier)
	{
		// A missing ClientDetailObject is first created through CalculateNewLogoVersion, at
		// version 0. The PlayerPrefs default of -1 means a client never recorded on this device
		// counts as out of date: -1 >= 0 is false, while a local 3 against a shared 3 passes.
		var realm = CurrentRealm;
		var clientObject = realm.Find<ClientDetailObject>(clientIdentifier);
		if (clientObject == null)
		{
			Debug.Log("Client object was null, creating or updating the client object.");
			CalculateNewLogoVersion(clientIdentifier); //this will create the client object
			clientObject = realm.Find<ClientDetailObject>(clientIdentifier);
		}
		int localLogoVersion = PlayerPrefs.GetInt(clientIdentifier + Constants.playerPrefsLogoVersionKey, -1); //gotta be better than -1


		return (localLogoVersion >= clientObject.logoVersion);
	}


	/// <summary>
	/// Sets the shared version, creating the ClientDetailObject if needed, then records the same
	/// number in PlayerPrefs so this device counts as current. The Find runs before the
	/// transaction; the create-or-update choice is made inside it.
	/// </summary>
	public void UpdateLogoVersion(string clientIdentifier, int logoVersion)
	{
		var realm = CurrentRealm;
		var clientObject = realm.Find<ClientDetailObject>(clientIdentifier);

		realm.Write(() =>
		{
			if (clientObject == null)
			{
				clientObject = new ClientDetailObject { ID = clientIdentifier, logoVersion = logoVersion };
				realm.Add(clientObject);
			}
			else
			{
				clientObject.logoVersion = logoVersion;
			}
		});

		PlayerPrefs.SetInt(clientIdentifier + Constants.playerPrefsLogoVersionKey, logoVersion);
	}

	/// <summary>
	/// Read, increment and write happen inside one transaction, so two calls in a row give
	/// consecutive numbers. An existing version 4 becomes 5 and 5 is returned; a client with no
	/// record is created at 0 and 0 is returned.
	/// </summary>
	public int CalculateNewLogoVersion(string clientID)
	{
		var realm = CurrentRealm;
		int newLogoVersion = 0;

		realm.Write(() =>
		{
			var clientObject = realm.Find<ClientDetailObject>(clientID);
			if (clientObject != null)
			{
				newLogoVersion = clientObject.logoVersion + 1; // Increment existing logo version
				clientObject.logoVersion = newLogoVersion;
			}
			else
			{
				var newClientObject = new ClientDetailObject { ID = clientID, logoVersion = newLogoVersion };
				realm.Add(newClientObject);
			}
		});

		Debug.Log($"New logo version for {clientID} is now {newLogoVersion}.");
		return newLogoVersion;
	}

	/// <summary>
	/// Removes every instrument whose client or plant identifier is null or empty; the site
	/// identifier is not checked. The query and the removals share one transaction.
	/// </summary>
	public void DeleteNullInstrumentObjects()
	{
		_realm.Write(() =>
		{
			var instruments = _realm.All<InstrumentObject>()
				.Where(io => string.IsNullOrEmpty(io.clientIdentifier) || string.IsNullOrEmpty(io.plantIdentifier));

			foreach (var instrument in instruments)
			{
				_realm.Remove(instrument);
				Debug.Log("!F");
			}
		});
	}

	/// <summary>
	/// Removes the six calibration and check sheet lists of each of the client's instruments but
	/// keeps the instruments. Each list is copied with ToList first, because removing objects
	/// shrinks the live list being iterated. All removals sit in one transaction: if any of them
	/// throws, the using disposes it without Commit, nothing is deleted, and the catch logs the
	/// error.
	/// </summary>
	public void DeleteClientCalibrationsAndCheckSheets(string clientId)
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		Debug.Log("Starting deletion of calibrations and check sheets for client ID: " + clientId);

		try
		{
			var instruments = _realm.All<InstrumentObject>()
				.Where(io => io.clientIdentifier == clientId)
				.ToList();

			using (var transaction = _realm.BeginWrite())
			{
				foreach (var instrument in instruments)
				{
					foreach (var calibration in instrument.performedTransmitterCalibrations.ToList())
					{
						_realm.Remove(calibration);
					}
					foreach (var calibration in instrument.performedControlValveCalibrations.ToList())
					{
						_realm.Remove(calibration);
					}
					foreach (var calibration in instrument.performedDigitalSwitchCalibrations.ToList())
					{
						_realm.Remove(calibration);
					}
					foreach (var calibration in instrument.performedPDFCalibrations.ToList())
					{
						_realm.Remove(calibration);
					}
					foreach (var checkSheet in instrument.performedCheckSheetHA.ToList())
					{
						_realm.Remove(checkSheet);
					}
					foreach (var checkSheet in instrument.performedCheckSheetLoop.ToList())
					{
						_realm.Remove(checkSheet);
					}
				}

				transaction.Commit();
			}

			Debug.Log("Successfully deleted all calibrations and check sheets for client ID: " + clientId);
		}
		catch (Exception ex)
		{
			Debug.LogError($"Error deleting calibrations and check sheets for client ID {clientId}: {ex}");
		}
	}


	/// <summary>
	/// Runs as a coroutine. It increments the version in the realm before uploading, copies the
	/// file to the local logo path, and waits for the upload. Success stores the new version again,
	/// which also updates PlayerPrefs; failure writes back a version one lower. Example: from 4 the
	/// version becomes 5, and a failed upload sets it back to 4. An empty LogoPath only logs a
	/// warning.
	/// </summary>
	public IEnumerator UploadLogo(UICreateClient_Setup.ClientData data)
	{
		if (!String.IsNullOrEmpty(data.LogoPath))
		{
			int newLogoVersion = InspecRealm.instance.CalculateNewLogoVersion(data.ClientName);
			var uploadFile = "logos/" + Util.s3FriendlyString(data.ClientName) + ".png";

			// Ensure local directory exists
			string localFilePath = GetLocalLogoPath(data.ClientName);
			// Path.GetDirectoryName gives the logos folder, which must exist before File.Copy can
			// write into it.
			string directoryPath = Path.GetDirectoryName(localFilePath);
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}

			// Save local
			try
			{
				// Overwrites any existing local logo. A failure is logged and the S3 upload still
				// goes ahead from the source LogoPath.
				File.Copy(data.LogoPath, localFilePath, true);
				Debug.Log("Logo saved locally.");
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to save logo locally: " + ex.Message);
			}

			// Upload to S3
			UploadS3ResponseContainer reply = new UploadS3ResponseContainer();
			// yield return on the nested coroutine pauses here until the upload finishes and has
			// filled reply.
			yield return StartCoroutine(AWSBucket.instance.UploadFile(data.LogoPath, Util.s3FriendlyString(uploadFile), reply));

			if (reply.response.Success == true)
			{
				Debug.Log("Logo uploaded successfully to S3.");
				instance.UpdateLogoVersion(data.ClientName, newLogoVersion);
				ToastPanel.instance.ShowToast(ToastPanel.ToastType.ClientLogoUploaded);
			}
			else
			{
				Debug.LogError("Failed to upload logo to S3.");
				// Back to the version before this upload.
				instance.UpdateLogoVersion(data.ClientName, newLogoVersion - 1);
			}
		}
        else
        {
			Debug.LogWarning("no logo path");
        }
	}

	/// <summary>
	/// Uses the raw client name, unlike the S3 key, which passes through Util.s3FriendlyString.
	/// </summary>
	private static string GetLocalLogoPath(string clientName)
	{
		return Path.Combine(Application.persistentDataPath, $"logos/{clientName}.png");
	}



	/// <summary>
	/// Deletes one calibration object in its own write transaction, so it must not be called while
	/// another write is open. An argument that is not a RealmObject throws
	/// InvalidOperationException before anything is written.
	/// </summary>
	public void DeleteFromRealm(ICalibrationDataObject dataObject)
	{
		// Ensure the dataObject is a RealmObject
		var realmObject = dataObject as RealmObject;

		Debug.LogError("NOT TESTED YET, ENSURE DELETION");

		if (realmObject == null)
		{
			throw new InvalidOperationException("Provided data object is not a RealmObject.");
		}

		// Start a transaction
		using (var transaction = CurrentRealm.BeginWrite())
		{
			// Remove the object from the Realm
			CurrentRealm.Remove(realmObject);

			// Commit the transaction to persist changes
			transaction.Commit();
		}
	}



	/// <summary>
	/// Classifies every PDFCalibrationDataObject. It becomes Calibration when any transmitter,
	/// control valve or digital switch calibration has exactly the same Date, and
	/// FreeStandingCalibration otherwise. Dates must match exactly, so two that differ by one
	/// second count as unbound. All four lists are loaded first and scanned for each PDF, so the
	/// cost grows with PDFs times calibrations. One transaction covers every change.
	/// </summary>
	public void MigratePDFCalibrationDataObjects()
	{
		var realm = InspecRealm.instance.CurrentRealm;

		var allPdfs = realm.All<PDFCalibrationDataObject>().ToList();
		var allTransmitters = realm.All<TransmitterCalibrationDataObject>().ToList();
		var allControlValves = realm.All<ControlValveCalibrationDataObject>().ToList();
		var allDigitalSwitches = realm.All<DigitalSwitchCalibrationDataObject>().ToList();

		int boundCount = 0;
		int unboundCount = 0;

		using (var tr = realm.BeginWrite())
		{
			foreach (var pdf in allPdfs)
			{
				// The later checks are skipped once a match is found.
				bool isBound = false;

				// See if any calibration object with the same date exists in any of the calibration data lists
				if (allTransmitters.Any(tc => tc.Date == pdf.Date))
				{
					isBound = true;
				}
				if (!isBound && allControlValves.Any(cvc => cvc.Date == pdf.Date))
				{
					isBound = true;
				}
				if (!isBound && allDigitalSwitches.Any(dsc => dsc.Date == pdf.Date))
				{
					isBound = true;
				}

				if (isBound)
				{
					pdf.PDFValueType = PDFCalibrationDataObject.PDFType.Calibration;
					boundCount++;
				}
				else
				{
					pdf.PDFValueType = PDFCalibrationDataObject.PDFType.FreeStandingCalibration;
					unboundCount++;
				}
			}
			tr.Commit();
		}

		Debug.Log($"Bound PDFs: {boundCount}");
		Debug.Log($"Unbound PDFs: {unboundCount}");
	}

	/// <summary>
	/// Uses the same Date matching as MigratePDFCalibrationDataObjects but writes nothing, so it
	/// previews the counts that method would produce.
	/// </summary>
	public void IdentifyUnboundPDFCalibrations()
	{
		Realms.Realm realm = instance.CurrentRealm;

		var allPdfs = realm.All<PDFCalibrationDataObject>().ToList();
		var allTransmitters = realm.All<TransmitterCalibrationDataObject>().ToList();
		var allControlValves = realm.All<ControlValveCalibrationDataObject>().ToList();
		var allDigitalSwitches = realm.All<DigitalSwitchCalibrationDataObject>().ToList();

		int boundCount = 0;
		int unboundCount = 0;

		foreach (var pdf in allPdfs)
		{
			bool isBound = false;

			if (allTransmitters.Any(tc => tc.Date == pdf.Date)) { isBound = true; }
			if (!isBound && allControlValves.Any(cvc => cvc.Date == pdf.Date)) { isBound = true; }
			if (!isBound && allDigitalSwitches.Any(dsc => dsc.Date == pdf.Date)) { isBound = true; }

			if (isBound)
				boundCount++;
			else
				unboundCount++;
		}

		Debug.Log($"Bound PDFs: {boundCount}");
		Debug.Log($"Unbound PDFs: {unboundCount}");
	}





	public List<UserGroup> GetUserGroup_GetWorkGroup()
	{
		// Only active groups are listed, ordered by identifier. In the else branch the list is cut
		// to the group whose identifier equals the current user's, which is empty if that group is
		// inactive.
		List<UserGroup> userGroups = _realm.All<UserGroup>().Where(ug => ug.isActive == true).OrderBy(ug => ug.identifier).ToList();
		UserObject currentUser = GetUser();


		// Users of the "E&I" group, or any Unisave environment, see all user groups
		if (currentUser.GetUserGroup().identifier == "E&I" || EnvironmentUnisave == true)
		{
			UnityEngine.Debug.Log("From here..." + currentUser.fullName + " ");
			return userGroups;
		}
		else
		{
			UnityEngine.Debug.Log("Bottom one" + currentUser.GetUserGroup().identifier);
			return userGroups.Where(ug => ug.identifier == currentUser.GetUserGroup().identifier).ToList();
		}
	}

	/// <summary>
	/// Not ideal, but I don't want duplicate code.
	/// </summary>
	public void SetAllUsergroupsAsActive()
	{
		// Reactivates every UserGroup in one transaction.
		_realm.Write(() =>
		{
			var userGroups = _realm.All<UserGroup>();
			foreach (var userGroup in userGroups)
			{
				userGroup.isActive = true;
			}
			Debug.Log("All user groups have been set to active.");
		});
	}


	public List<InstrumentObject> GetShutInstruments()
	{
		// Returns an empty list rather than null when no connection is open.
		if (_realm == null)
		{
			return new List<InstrumentObject>();
		}

		// Query for instruments where shut is true
		return _realm.All<InstrumentObject>()
					 .Where(instrument => instrument.shut == true)
					 .ToList();
	}



	/// Returns true if any instrument belongs to that client
	public bool ClientExists(string clientIdentifier)
	{
		// Case-insensitive, so "abc" and "ABC" name the same client. A null id returns false
		// without querying.
		if (clientIdentifier == null) return false;
		return CurrentRealm.All<InstrumentObject>()
						   .Any(instrument => instrument.clientIdentifier.Equals(clientIdentifier, System.StringComparison.OrdinalIgnoreCase));
	}

	/// Checks if a site exists under a specific client
	public bool SiteExists(string clientIdentifier, string siteName)
	{
		// Reuse the GetClientData method
		var clientData = GetClientData(clientIdentifier);

		// Check if the site name exists within the client's sites
		return clientData.Sites.Any(site => site.SiteName.Equals(siteName, System.StringComparison.OrdinalIgnoreCase));
	}

	/// Checks if a plant exists under a specific site and client
	public bool PlantExists(string clientIdentifier, string siteName, string plantName)
	{
		// Get the client data using the method already defined
		var clientData = GetClientData(clientIdentifier);

		// First, find the site among the client’s sites
		var siteData = clientData.Sites.FirstOrDefault(site => site.SiteName.Equals(siteName, System.StringComparison.OrdinalIgnoreCase));
		// Site and plant names match ignoring case, but GetClientData finds instruments by exact
		// client id, so the client part of this check is case-sensitive.
		if (siteData != null)
		{
			// If the site exists, check if the plant exists within that site
			return siteData.Plants.Any(plant => plant.PlantName.Equals(plantName, System.StringComparison.OrdinalIgnoreCase));
		}

		// If the site does not exist, or no plant found, return false
		return false;
	}



	/// <summary>
	/// Sets isActive on every instrument of every client in one transaction.
	/// </summary>
	public void SetAllInstrumentsActive()
	{
		var realm = CurrentRealm;
		using (var trans = realm.BeginWrite())
		{
			var instruments = realm.All<InstrumentObject>();

			foreach (var instrument in instruments)
			{
				instrument.isActive = true;
			}

			trans.Commit();
		}
	}

	void DumpUserGroups(Realms.Realm realm)
	{
		var allUserGroups = realm.All<UserGroup>().ToList();
		if (allUserGroups.Count == 0) return;
	}


	/// <summary>
	/// Returns the UserObject for the current session and creates records when they are missing. In
	/// DevelopmentUnisave and ProductionUnisave the user comes from the UserGroup keyed by
	/// Constants.clientIdentifier: a new group gets a shared user, and an existing group yields its
	/// first active user. Otherwise the App profile email selects the UserObject, a new one is
	/// added if absent, and a user with no group ids is given one and linked to that group. Returns
	/// null when no connection is open.
	/// </summary>
	public UserObject GetUser()
	{
		if (_realm == null)
		{
			Debug.LogWarning("Realm not yet ready.");
			return null;
		}
		DumpUserGroups(_realm);

		if(GetEnvironment() == Environments.DevelopmentUnisave || GetEnvironment() == Environments.ProductionUnisave)
        {
			string tenantId = Constants.clientIdentifier; // From TenantConfig stuff
			if (string.IsNullOrEmpty(tenantId))
			{
				Debug.LogError("No tenant selected!  Initialise TenantConfig.TenantIdentifier first.");
				return null;
			}

			// See if we already created it
			UserGroup group = _realm.Find<UserGroup>(tenantId);

			// Only a group created here goes through the shared-account setup; an existing group
			// returns straight away further down.
			if (group == null)
			{
				Debug.Log("Creating new user group - this needs to fetch from unisave first...TODO ");
				_realm.Write(() =>
				{
					group = _realm.Add(new UserGroup(tenantId, "E&I"));
				});

				// Fresh user group - create the shared user
				if (group.sharedAccount != null)
				{
					// A group that already has a shared account returns it with no further writes.
					return group.sharedAccount;
				}

				// I don't think this should really happen...
				UserObject shared = group.users.FirstOrDefault();

				// With no shared account and no members, a shared user is created with an email
				// built from the lower-cased tenant id. It is added to the group and set as the
				// group's sharedAccount, all in one transaction.
				if (shared == null)
				{
					// Track down the first user or create a new one
					_realm.Write(() =>
					{
						// Create the shared user object
						shared = _realm.Add(new UserObject(tenantId, "Shared", tenantId.ToLower() + "@local"));
						// Make it part of the user group
						group.users.Add(shared);
						// Make it the shared account
						group.sharedAccount = shared;
					});
				}

				// Something should be set
				return shared;
			}

			Debug.Log("Object exists, returning first item");
			// ActiveUsers may be empty, and then this returns null.
			return group.ActiveUsers.ToList().FirstOrDefault();
		}




		if (_realm == null)
		{
			return null;
		}

		// A profile with no email falls back to a fixed address, so all such sessions resolve to
		// the same UserObject.
		var email = _realmUser.Profile.Email != null ? _realmUser.Profile.Email : "testuser@mail.example";

		UserObject LoggedInUser = _realm.All<UserObject>().FirstOrDefault(u => u.email == email);


		if (LoggedInUser == null)
		{
			// Email matching is exact. The new record gets fixed first and last names.
			Debug.Log("Could not find user: " + email + " total userobjects " + _realm.All<UserObject>().Count().ToString());

			// let's make a "guest" user?
			LoggedInUser = new UserObject()
			{
				email = email,
				firstName = "First",
				lastName = "Last",
			};


			_realm.Write(() =>
			{
				_realm.Add(LoggedInUser);
			});

			Debug.Log("Fresh userObject created for: " + email);
		}

		if (LoggedInUser != null)
		{

			// Do they belong anywhere yet?
			if (LoggedInUser.userGroupIDs == null || LoggedInUser.userGroupIDs.Count == 0)
			{
				// Write to the Realm to update the user object
				_realm.Write(() =>
				{
					// The condition is checked again inside the transaction, so a group id is
					// added only if it is still missing once the write has started.
					if (LoggedInUser.userGroupIDs == null || LoggedInUser.userGroupIDs.Count == 0)
					{
						LoggedInUser.userGroupIDs.Add(new StringRealmObject { value = "EI" });
					}

					var userGroup = LoggedInUser.GetUserGroup();
					if (userGroup == null)
					{
						// Looks the group up by primary key, using the id just stored on the user.
						// If no group has that key, one is created, and the user is then added to
						// its members.
						userGroup = _realm.All<UserGroup>().Filter("_id == $0", LoggedInUser.userGroupIDs[0].value).FirstOrDefault();
						if (userGroup == null)
						{
							userGroup = _realm.Add(new UserGroup(LoggedInUser.userGroupIDs[0].value, "UserGroup"));
						}
						userGroup.users.Add(LoggedInUser);
					}
				});

			}
		}


		return LoggedInUser;
	}


	/// <summary>
	/// Does nothing without a logged-in user. The realm is disposed first, then the App user is
	/// logged out and the local files are deleted. A failure at any step is logged and stops the
	/// remaining steps.
	/// </summary>
	public async Task Logout()
	{
		if (_realmUser != null)
		{
			try
			{
				// Close any open Realm instance
				_realm?.Dispose();  // Ensure all references to Realm instances are properly disposed first.

				// Perform the logout operation from MongoDB Realm
				await _realmUser.LogOutAsync();
				_realmUser = null;  // Clear the reference to the user after logout
				_realm = null;  // Clear the Realm reference to ensure it's not accessible post-logout

				// After logging out, delete the local Realm database to ensure clean state
				DeleteLocalRealm();

				Debug.Log("Successfully logged out");
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to log out: " + ex.Message);
			}
		}
	}

	public void LogAllUserObjects()
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		var allUsers = _realm.All<UserObject>();
		if (!allUsers.Any())
		{
			Debug.Log("No UserObjects found.");
			return;
		}

		foreach (var user in allUsers)
		{
			Debug.Log($"User Email: {user.email}, First Name: {user.firstName}, Last Name: {user.lastName}");
		}
	}

	/// <summary>
	/// Returns an empty list both when not connected and when there are no groups; only the log
	/// line tells the two cases apart.
	/// </summary>
	public List<UserGroup> GetAllUserGroups()
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return new List<UserGroup>(); // Return an empty list if Realm is null
		}

		var userGroups = _realm.All<UserGroup>().ToList();
		if (!userGroups.Any())
		{
			Debug.Log("No UserGroup objects found.");
			return new List<UserGroup>(); // Return an empty list if no UserGroup objects are found
		}

		return userGroups; // Return the list of UserGroups
	}

	/// <summary>
	/// Logs each group with its members and only reads data.
	/// </summary>
	public void LogAllUserGroupsAndTheirUsers()
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		var userGroups = _realm.All<UserGroup>();
		if (!userGroups.Any())
		{
			Debug.Log("No UserGroups found.");
			return;
		}

		foreach (var group in userGroups)
		{
			Debug.Log($"User Group: {group.workgroupName} (ID: {group.identifier})");
			if (group.users != null && group.users.Count > 0)
			{
				foreach (var user in group.users)
				{
					Debug.Log($"    User Email: {user.email}, First Name: {user.firstName}, Last Name: {user.lastName}");
				}
			}
			else
			{
				Debug.Log("    No users found in this group.");
			}
		}
	}

	/// <summary>
	/// Despite only counting in its name, this removes duplicates. The client's instruments are
	/// grouped by tag, and each group of two or more goes to ValidateDuplicatesWithinGroup, which
	/// deletes exact copies.
	/// </summary>
	public void CountDuplicateTagIdentifiersForDiaryGoat(string target = "Sample Client")
	{
		var instruments = CurrentRealm.All<InstrumentObject>()
							.Where(i => i.clientIdentifier == target)
							.ToList();

		var duplicates = instruments.GroupBy(i => i.tagIdentifier)
									.Where(g => g.Count() > 1)
									.ToList();

		if (duplicates.Any())
		{
			Debug.Log($"Found duplicates for the following tag identifiers in '{target}':");
			foreach (var duplicateGroup in duplicates)
			{
				ValidateDuplicatesWithinGroup(duplicateGroup.ToList());
			}
		}
		else
		{
			Debug.Log($"No duplicates found for '{target}'.");
		}
	}

	private void ValidateDuplicatesWithinGroup(List<InstrumentObject> instruments)
	{
		// Compares every later instrument in the group with the first. Ones with no differences
		// are deleted, each in its own transaction; the rest are logged. Example: three
		// instruments share a tag, the second matches the first on every compared field and the
		// third has another serial number, so the second is removed and the third is logged. Only
		// the fields listed in CompareInstruments count, so linked calibrations play no part.
		var realm = CurrentRealm;

		// First, you need a starting point to compare against. Let's take the first instrument as the base.
		var firstInstrument = instruments.First();

		// Then compare the first instrument with all other instruments in the group.
		foreach (var instrument in instruments.Skip(1))
		{
			var differences = CompareInstruments(firstInstrument, instrument);
			if (string.IsNullOrEmpty(differences))
			{
				// If there are no differences, proceed to delete the second instrument.
				realm.Write(() =>
				{
					// The log runs before Remove because a removed object's properties, including
					// its ID, can no longer be read.
					Debug.Log($"Duplicate instrument {instrument.ID} removed; it was identical to {firstInstrument.ID}.");
					realm.Remove(instrument);
				});
			}
			else
			{
				// Otherwise, log the differences.
				Debug.Log($"Differences found between {firstInstrument.ID} and {instrument.ID}:\n{differences}");
			}
		}
	}

	/// <summary>
	/// Builds one line per differing field and returns an empty string when all fields match, which
	/// the caller treats as a duplicate. Non-string values are compared by their ToString text. The
	/// ID is not among the compared fields.
	/// </summary>
	private string CompareInstruments(InstrumentObject a, InstrumentObject b)
	{
		StringBuilder differences = new StringBuilder();

		AddDifference("Client Identifier", a.clientIdentifier, b.clientIdentifier, differences);
		AddDifference("Plant Identifier", a.plantIdentifier, b.plantIdentifier, differences);
		AddDifference("Site Identifier", a.siteIdentifier, b.siteIdentifier, differences);
		AddDifference("Tag Identifier", a.tagIdentifier, b.tagIdentifier, differences);
		AddDifference("Tag Description", a.tagDescription, b.tagDescription, differences);
		AddDifference("Manufacturer", a.manufacturer, b.manufacturer, differences);
		AddDifference("Model", a.model, b.model, differences);
		AddDifference("Serial Number", a.serialNumber, b.serialNumber, differences);
		AddDifference("Range X", a.rangeX.ToString(), b.rangeX.ToString(), differences);
		AddDifference("Range Y", a.rangeY.ToString(), b.rangeY.ToString(), differences);
		AddDifference("Range Value", a.rangeValue, b.rangeValue, differences);
		AddDifference("Size", a.size, b.size, differences);
		AddDifference("Fluid", a.fluid, b.fluid, differences);
		AddDifference("Mechanical Connection", a.mechanicalConnection, b.mechanicalConnection, differences);
		AddDifference("Calibration Due Every X Months", a.calibrationDueEveryXMonthes.ToString(), b.calibrationDueEveryXMonthes.ToString(), differences);
		AddDifference("Calibration Points", a.calibrationPoints.ToString(), b.calibrationPoints.ToString(), differences);
		AddDifference("Generic Description", a.genericDescription, b.genericDescription, differences);
		AddDifference("Description", a.description, b.description, differences);
		AddDifference("Location", a.location, b.location, differences);
		AddDifference("Sub Area", a.subArea, b.subArea, differences);
		AddDifference("Additional Comments", a.additonalComments, b.additonalComments, differences);
		AddDifference("Services Notes", a.servicesNotes, b.servicesNotes, differences);
		AddDifference("Input Source Notes", a.inputSourceNotes, b.inputSourceNotes, differences);
		AddDifference("Output Source Notes", a.outputSourceNotes, b.outputSourceNotes, differences);
		AddDifference("Equipment Code", a.equipmentCode, b.equipmentCode, differences);
		AddDifference("Asset Number", a.assetNumber, b.assetNumber, differences);
		AddDifference("Drawing Reference", a.drawingReference, b.drawingReference, differences);
		AddDifference("Function", a.function, b.function, differences);
		AddDifference("Fail Output State", a.failOutputState, b.failOutputState, differences);
		AddDifference("Product Contact", a.productContact, b.productContact, differences);
		AddDifference("Supplier", a.supplier, b.supplier, differences);
		AddDifference("Alternative Part", a.alternativePart, b.alternativePart, differences);
		AddDifference("Spare Required", a.spareRequired, b.spareRequired, differences);
		AddDifference("PLC Fail State", a.plcFailState, b.plcFailState, differences);
		AddDifference("Analog Connection", a.analogConnection.ToString(), b.analogConnection.ToString(), differences);
		AddDifference("Last Modification Date", a.lastModificationDate.ToString(), b.lastModificationDate.ToString(), differences);
		AddDifference("Shut", a.shut.ToString(), b.shut.ToString(), differences);
		AddDifference("Is Active", a.isActive.ToString(), b.isActive.ToString(), differences);

		return differences.ToString();  // Return the string containing all found differences
	}
	/// <summary>
	/// Uses string !=, which compares ordinally, so null and "" count as different, and so do
	/// values that differ only in case.
	/// </summary>
	private void AddDifference(string field, string value1, string value2, StringBuilder differences)
	{
		if (value1 != value2)
		{
			differences.AppendLine($"{field}: '{value1}' != '{value2}'");
		}
	}

	/// <summary>
	/// Wraps Add in its own transaction, so callers must not already be inside a write.
	/// </summary>
	public void AddInstrumentToRealm(InstrumentObject instrument)
	{
		_realm.Write(() =>
		{
			_realm.Add(instrument);
		});
	}

	/// <summary>
	/// Deletes every instrument of the client in a single transaction, committed only after all the
	/// removals.
	/// </summary>
	public void DeleteInstrumentsByClientName(string clientName)
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		// Start a write transaction to modify the Realm
		using (var transaction = _realm.BeginWrite())
		{
			// Find instruments by client name and delete them
			var instrumentsToDelete = _realm.All<InstrumentObject>()
				.Where(io => io.clientIdentifier == clientName)
				.ToList();  // ToList is used because we are modifying the collection while iterating

			foreach (var instrument in instrumentsToDelete)
			{
				_realm.Remove(instrument);  // Mark the instrument for deletion
			}

			transaction.Commit();  // Commit the transaction to the database
		}

		Debug.Log($"All instruments with client name '{clientName}' have been deleted.");
	}






	/// <summary>
	/// Reads the default configuration's database path and deletes it as a directory when one
	/// exists there; otherwise it only logs.
	/// </summary>
	private void DeleteLocalRealm()
	{
		string path = RealmConfiguration.DefaultConfiguration.DatabasePath;
		Debug.Log(RealmConfiguration.DefaultConfiguration.DatabasePath);
//Since it's a folder not a file.
		if (Directory.Exists(path))
		{

			Directory.Delete(path);
			Debug.Log("Deleted " + path);
		}
		else
		{
			Debug.Log("Couldn't find realm to delte");
		}

	}


	private void ClearAllCalibrations()
	{

	}

	/// <summary>
	/// Creates the App with unencrypted metadata storage and takes its CurrentUser, the user
	/// persisted from an earlier login. Returns true when such a user exists, which lets
	/// CreateConnection open without asking for credentials.
	/// </summary>
	public bool SetupAppCheckCurrentUser()
	{
		_realmApp = App.Create(new AppConfiguration(realmAppId)
		{
			MetadataPersistenceMode = MetadataPersistenceMode.NotEncrypted
		});

		_realmUser = _realmApp.CurrentUser;

		return _realmUser != null;
	}

	/// <summary>
	/// Unisave environments open the local realm, raise OnLocalRealmCreated on success and return.
	/// Otherwise a cached App user opens the realm from local data, and subscriptions are set up
	/// only when the internet is reachable; a subscription failure deletes the local realm and
	/// returns false. Offline, the local data is used as it stands. With no cached user the result
	/// is false.
	/// </summary>
	public async Task<bool> CreateConnection()
	{
		if (EnvironmentUnisave)
		{
			bool result = CreateUnisaveConnection();
			if (result)
			{
				OnLocalRealmCreated.Invoke();
			}
			return result;
		}

		_realmUser = _realmApp.CurrentUser;
		if (_realmUser != null)
		{
			// You'd better wait!
			bool openOutcome = OpenRealmV();  // This is a Local call
			if (openOutcome && Util.IsInternetAvailable())
			{
				if (!await CreateSubscriptions(_realmApp.CurrentUser))
				{
					Debug.LogError("CreateConnection: Subscriptions creation failed. Deleting local realm.");
					DeleteLocalRealm();
					return false; // Early exit to prevent further execution
				}
			}

			// The returned value reflects only whether the realm opened; the subscription step
			// affects the result only when it fails.
			Debug.Log("Logging in with existing user" + _realmUser.Profile.Email + " Login Success = " + openOutcome.ToString());

			return openOutcome;
		}

		return false;
	}


	/// <summary>
	/// Asynchronous counterpart of OpenRealmV, used by Login. For a synced realm, GetInstanceAsync
	/// waits for the server's initial data before returning. Unisave environments open their local
	/// realm first, so _realm is already set and the sync branch is skipped.
	/// </summary>
	public async Task<bool> OpenRealm()
	{
		try
		{
			// The local open's result is not checked. If it fails, _realm stays null and the sync
			// open below is attempted.
			if (_realm == null && EnvironmentUnisave) CreateUnisaveConnection(); // the Unisave environment's data is its local realm, after a log-out too
			if (_realm == null)
			{
				_realm = await Realms.Realm.GetInstanceAsync(new FlexibleSyncConfiguration(_realmUser));
			}
			return true;
		}
		catch (System.Exception ex)
		{
			Debug.LogError("" + ex.InnerException);
			Debug.LogError(ex);
			return false;
		}
	}

	/// <summary>
	/// Opens the synced realm from whatever is on disk without waiting for the server, so
	/// CreateConnection can succeed offline. Any error is logged and returns false.
	/// </summary>
	public bool OpenRealmV()
	{
		try
		{
			if (_realm == null)
			{
				_realm = Realms.Realm.GetInstance(new FlexibleSyncConfiguration(_realmUser));
			}
			return true;
		}
		catch (System.Exception ex)
		{
			if (ex.InnerException != null)
			{
				Debug.LogError("" + ex.InnerException);
			}
			if (ex != null)
			{
				Debug.LogError(ex);
			}

			Debug.LogError("Fatal during open realm. Schema change?");
			return false;
		}
	}

	/// <summary>
	/// Returns an empty string on success and a message for the user otherwise. The email is
	/// lower-cased to match how Register and CreateCurrentPlayer store it. Any exception from the
	/// App or realm calls becomes the same generic error.
	/// </summary>
	public async Task<string> Login(string email, string password)
	{
		Debug.Log("s1: Logging in");
		if (email != "" && password != "")
		{
			try
			{
				email = email.ToLowerInvariant();
				// Creates the App only when none exists yet.
				if (_realmApp == null) SetupAppCheckCurrentUser(); // the back-end start opens no sign-in app
				Debug.Log("s2: Logging async");
				_realmUser = await _realmApp.LogInAsync(Realms.Sync.Credentials.EmailPassword(email, password));
				Debug.Log((_realmUser != null) + "s3: openning  realm");
				if (!await OpenRealm()) return "Error logging in";
				// The next call still runs CreateSubscriptions in a Unisave environment, because
				// && evaluates the subscription call first; only its false result is ignored
				// there.
				Debug.Log("s4: setting up subs  ");
				// The back-end environment's local realm takes no subscriptions.
				if (!await CreateSubscriptions(_realmUser) && !EnvironmentUnisave) return "Error logging in";
				Debug.Log("s5: post ");
			}
			catch (Exception ex)
			{
				if (ex.Message != null)
					Debug.LogWarning("Login exception" + ex.Message);
				return "Error logging in";
			}

			return "";//all good.

		}

		return ("Email / Password Required!");
	}

	private void QueryUserCount()
	{
		IEnumerable<UserObject> allObjects = _realm.All<UserObject>().ToList();

		foreach (UserObject i in allObjects)
		{
			Debug.Log(i.email);
		}
	}

	/// <summary>
	/// Builds a 6-character token from 36 letters and digits with a cryptographic generator. Bytes
	/// from 252 to 255 are drawn again: 252 is 7 × 36, so each character then comes from exactly 7
	/// byte values. Example: byte 37 gives 37 % 36 = 1, which is 'B'; byte 253 is discarded.
	/// </summary>
	private string GenerateResetToken()
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		var token = new char[6];
		var buffer = new byte[1];
		using (var rng = RandomNumberGenerator.Create())
		{
			int filled = 0;
			while (filled < token.Length)
			{
				rng.GetBytes(buffer);
				// Reject values that would bias the distribution
				if (buffer[0] >= 252)
				{
					continue;
				}
				token[filled++] = chars[buffer[0] % chars.Length];
			}
		}
		return new string(token);
	}

	/// <summary>
	/// async void, so callers cannot await it, and its exceptions are raised on the synchronization
	/// context rather than returned.
	/// </summary>
	private async void TestEmailPassword(string email){

		var emailPasswordClient = _realmApp.EmailPasswordAuth;
		await emailPasswordClient.SendResetPasswordEmailAsync(email);

	}

	/// <summary>
	/// Uses the same async void pattern and passes two fixed extra arguments to the reset function.
	/// </summary>
	private async void TestReset(string email, string password)
	{
		var emailPasswordClient = _realmApp.EmailPasswordAuth;
		await emailPasswordClient.CallResetPasswordFunctionAsync(email,password, "<security-question-1-answer>", "<security-question-2-answer>");
	}

	/// <summary>
	/// The server's reset function receives the token as its extra argument and decides whether it
	/// is valid. Any exception, including a rejection, is logged and returns false.
	/// </summary>
	public async Task<bool> ResetPassword(string token, string email, string newPassword)
	{
		try
		{
			var emailPasswordClient = _realmApp.EmailPasswordAuth;

			// Call the reset password function with the provided args
			await emailPasswordClient.CallResetPasswordFunctionAsync(email, newPassword, token);

			return true;  // If no exceptions, the password was reset successfully
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Failed to reset password: " + ex.Message);
			Debug.LogError("Failed to reset password: " + ex.InnerException);
			return false;  // Return false if an exception was encountered
		}
	}



	// I hate how many times we have to do this, but sometimes we just need to combine things differently.

	public async Task<System.Tuple<bool, string>> SetResetTokenAsync(string email)
	{
		// Creates a reset token for the UserObject with exactly this email, stores it with a
		// 24-hour expiry, and has SendGridEmailController mail it. Unisave environments use the
		// local realm. Elsewhere an anonymous App session opens a separate synced realm subscribed
		// to all UserObjects and waits for the download, so the lookup sees server data. The
		// returned string is empty in every branch; the bool is true only when the token was
		// stored and the mail call did not throw.
		string resetToken = string.Empty;
		// An anonymous type lets the success branch replace the whole result in one assignment.
		var tempResult = new { success = false, resettoken = resetToken };

		Realms.Realm rualm;


		if (EnvironmentUnisave) { CreateUnisaveConnection(); rualm = _realm; } // the Unisave environment keeps its users in its local realm
		else
		{
		// Anonymous(true) reuses an existing anonymous user when there is one.
		var user = await _realmApp.LogInAsync(Credentials.Anonymous(true));

		var config = new FlexibleSyncConfiguration(user);
		// The anonymous session's realm stays apart from _realm, so the next login opens the user's own.
		rualm = await Realm.GetInstanceAsync(config);

		rualm.Subscriptions.Update(() =>
		{
			IQueryable<UserObject> itemsInBucket = rualm.All<UserObject>();
			rualm.Subscriptions.Add(itemsInBucket);
		});

		// Both waits must finish before the query below; otherwise a user not yet downloaded would
		// read as missing.
		await rualm.Subscriptions.WaitForSynchronizationAsync();
		await rualm.SyncSession.WaitForDownloadAsync();
		}

		var userObject = rualm.All<UserObject>().FirstOrDefault(u => u.email == email);


		if (userObject != null)
		{
			try
			{
				resetToken = GenerateResetToken();
				Debug.Log("Reset token generated.");

				// The expiry is stored in UTC: a token made at 10:00 UTC expires at 10:00 UTC the
				// next day.
				DateTime resetTokenExpiration = DateTime.UtcNow.AddHours(24); // Expires after 24 hours

				rualm.Write(() =>
				{
					userObject.ResetToken = resetToken;
					userObject.ResetTokenExpiration = resetTokenExpiration;
				});

				// The token goes to the address alone; the requester gets only the outcome.
				SendGridEmailController.instance.OnAccountReset(email, resetToken);

				tempResult = new
				{
					success = true,
					resettoken = string.Empty
				};
			}
			catch (System.Exception ex)
			{
				Debug.LogError(ex);
			}

		}
		else
		{
			Debug.Log("Email address not found");
		}
		var result = tempResult;
		// The separate realm uploads the new token before it is disposed. In Unisave environments
		// rualm is the shared _realm, which stays open.
		if (rualm != _realm) { await rualm.SyncSession.WaitForUploadAsync(); rualm.Dispose(); }

		// Return a tuple with the results
		return new System.Tuple<bool, string>(result.success, result.resettoken);
	}


	public async void TestLogin()
	{
		//Testing user
		await Login("tester@app.example", "<test-password>");
		Debug.Log("in");
	}

	/// <summary>
	/// Builds a fresh App, registers the account, logs in and creates the matching UserObject. All
	/// four fields must be non-empty, and an error at any step returns a generic message.
	/// </summary>
	public async Task<string> Register(string firstName, string lastName, string email, string password)
	{
		if (firstName != "" && lastName != "" && email != "" && password != "")
		{
			try
			{

				_realmApp = App.Create(new AppConfiguration(realmAppId)
				{
					MetadataPersistenceMode = MetadataPersistenceMode.NotEncrypted
				});
				
				email = email.ToLowerInvariant();

				await _realmApp.EmailPasswordAuth.RegisterUserAsync(email, password);
				await Login(email, password);
				CreateCurrentPlayer(firstName, lastName, email);

				return "";
			}
			catch (System.Exception ex)
			{
				Debug.LogError(ex);
				return (" - An error occured during registration.");
			}
		}
		else
		{
			return ("All Fields Required!");
		}
	}
	/// <summary>
	/// Finds or creates the UserObject by lower-cased email. The match runs in memory after ToList,
	/// with localEmail as the value the lambda captures.
	/// </summary>
	public UserObject CreateCurrentPlayer(string firstName, string lastName, string email)
	{
		Debug.Log("Realm == null " + _realm?.ToString() == null);
		email = email.ToLowerInvariant();
		var localEmail = email;
		var player = _realm.All<UserObject>().ToList().FirstOrDefault(u => u.email == localEmail);

		if (player == null)
		{
			_realm.Write(() =>
			{
				player = _realm.Add(new UserObject(firstName, lastName, email));
			});
		}

		return player;
	}

	/// <summary>
	/// Returns a blank, unmanaged UserObject when no connection is open, so changes made to it are
	/// not saved. Unisave environments defer to GetUser, which matches by tenant group. Elsewhere
	/// the key is an ObjectId built from the App user id, and a missing record is created from the
	/// profile.
	/// </summary>
	public UserObject GetCurrentPlayer()
	{
		if (_realm == null)
		{
			return new UserObject();
		}

        if(EnvironmentUnisave)
        {
			return GetUser();
        }


		var userId = new ObjectId(_realmUser.Id);
		var player = _realm.Find<UserObject>(userId);

		if (player == null)
		{
			_realm.Write(() =>
			{
				player = _realm.Add(new UserObject(_realmUser.Profile.FirstName, _realmUser.Profile.LastName, _realmUser.Profile.Email, userId));
			});
		}

		return player;
	}

	/// <summary>
	/// Does the same create-if-missing step as GetCurrentPlayer but returns nothing, so later
	/// writes have a record to change. Skipped in DevelopmentUnisave and ProductionUnisave.
	/// </summary>
	private void EnsurePlayerInitalized()
	{
		if (GetEnvironment() == Environments.DevelopmentUnisave || GetEnvironment() == Environments.ProductionUnisave)
		{
			Debug.LogWarning("not initalizing a default player...");
			return;
		}

		var userId = new ObjectId(_realmUser.Id);
		var player = _realm.Find<UserObject>(userId);



		if (player == null)
		{
			_realm.Write(() =>
			{
				player = _realm.Add(new UserObject(_realmUser.Profile.FirstName, _realmUser.Profile.LastName, _realmUser.Profile.Email, userId));
			});
		}
	}


	public void UpdateLastSelectedUser(UserObject selectedUser)
	{
		// Runs before the null check, so the player record exists even when no user is selected.
		EnsurePlayerInitalized();

		if (selectedUser == null)
		{
			Debug.LogWarning("NO user seleted, bailing");
			return;
		}

		var userId = selectedUser.ID;
		Debug.Log(userId == null);
		CurrentRealm.Write(() =>
		{

			// Reads the selected user again inside the transaction, so the reference assigned is
			// the managed object from this realm.
			var lastSelectedUser = CurrentRealm.Find<UserObject>(selectedUser.ID);
			InspecRealm.instance.GetCurrentPlayer().lastSelectedUser = lastSelectedUser;



			Debug.Log("setting signing user for " + (GetCurrentPlayer().fullName) + " as " + selectedUser.fullName);
		});
	}

	/// <summary>
	/// Replaces the current player's test equipment in one transaction, then logs the stored
	/// last-used lists.
	/// </summary>
	public void UpdateUserTestEquipment(IList<StringRealmObject> testEquipment)
	{
		EnsurePlayerInitalized();

		InspecRealm.instance.CurrentRealm.Write(() =>
		{
			InspecRealm.instance.GetCurrentPlayer().UpdateTestEquipment(testEquipment);
		});




		Debug.Log("POST ");
		InspecRealm.instance.QueryUsersSet();

	}

	public UserObject GetLastSelectedUser()
	{
		return InspecRealm.instance.GetCurrentPlayer().lastSelectedUser;
	}

	public void UpdateLastSelectedDate(string s)
	{
		EnsurePlayerInitalized();

		CurrentRealm.Write(() =>
		{
			InspecRealm.instance.GetCurrentPlayer().lastSelectedDateField = s;
		});
	}

	/// <summary>
	/// Compares days as "dd/MM/yy" text in local time. Choosing today's date stores nothing, so the
	/// field keeps the last date that was not today. Any other date is stored in that same text
	/// format.
	/// </summary>
	public void UpdateLastSelectedDate(DateTimeOffset s)
	{
		if(s.LocalDateTime.ToString("dd/MM/yy") == System.DateTime.Now.ToString("dd/MM/yy"))
        {
			Debug.Log("Attempt to update with today's date; no update performed.");
			return;
        }
		EnsurePlayerInitalized();

		CurrentRealm.Write(() =>
		{
			InspecRealm.instance.GetCurrentPlayer().lastSelectedDateField = s.LocalDateTime.ToString("dd/MM/yy");
		});
	}

	public string GetLastSelectedDate()
	{
		// Returns the string stored by either UpdateLastSelectedDate overload.
		EnsurePlayerInitalized();
		return InspecRealm.instance.GetCurrentPlayer().lastSelectedDateField;
	}




	/// <summary>
	/// Registers one subscription per data type inside a single Update block, then waits until the
	/// server has applied them. When GetWorkgroupIdentifier returns an id, instruments are limited
	/// to that client; otherwise all instruments are subscribed. Any exception, including a missing
	/// realm, returns false, and CreateConnection then deletes the local realm.
	/// </summary>
	public async Task<bool> CreateSubscriptions(Realms.Sync.User currentUser)
	{
		try
		{
			Debug.Log("trying toc reate subs");
			// Determine the workgroup identifier based on some logic
			string workgroupIdentifier = GetWorkgroupIdentifier(currentUser);
			string theID = workgroupIdentifier.ToUpperInvariant();
			_realm.Subscriptions.Update(() =>
			{
				if (!string.IsNullOrEmpty(workgroupIdentifier))
				{
					// Subscribe to instruments based on the workgroup identifier
					var instrumentQuery = _realm.All<InstrumentObject>().Where(i => i.clientIdentifier == workgroupIdentifier);
					_realm.Subscriptions.Add(instrumentQuery);
				}
				else
				{
					// Subscribe to all instruments for default profile
					Subscribe<InstrumentObject>();
				}

				// Subscribe to other general data types
				Subscribe<UserObject>();
				Subscribe<UserGroup>();
				Subscribe<ClientTestGearSetObject>();
				Subscribe<TestGearSetDetail>();

				Subscribe<EquipmentCodeObjects>();
				Subscribe<EquipmentCodeDetailObject>();

				Subscribe<ProjectObject>();
				Subscribe<ProjectDefinitionObject>();
				Subscribe<ProjectDefinitionItem>();
				Subscribe<AttachedFileObject>();

				Subscribe<ChecksheetBaseData>();
				Subscribe<CheckSheetHazardousArea>();
				Subscribe<BuilderColumnObject>();
				Subscribe<CheckSheetLoop>();
				Subscribe<CheckSheetWindowPair>();
				Subscribe<SigneeDetail>();
				Subscribe<DataColumn>();

				Subscribe<ClientDetailObject>();

				Subscribe<BaseCalibrationDataObject>();
				Subscribe<CalibrationInspectionDataObject>();
				Subscribe<TransmitterCalibrationDataObject>();
				Subscribe<GraphRowTransmitterDataObject>();
				Subscribe<DigitalSwitchCalibrationDataObject>();
				Subscribe<GraphRowDigitalSwitchDataObject>();
				Subscribe<PDFCalibrationDataObject>();
				Subscribe<StringRealmObject>();
				Subscribe<ControlValveCalibrationDataObject>();
				Subscribe<GraphRowControlValveDataObject>();
				Subscribe<PrintingDiagnosticObject>();
				Subscribe<JobPDFObject>();

				Subscribe<TestGearDataObject>();
				Subscribe<TestGearDetail>();
				Subscribe<TaskObject>();


			});

			Debug.Log("about to be awaiting...");

			// Ensure the changes have been applied before moving on
			await _realm.Subscriptions.WaitForSynchronizationAsync();
			Debug.Log("Subscriptions setup");

			var allUserGroups = _realm.All<UserGroup>().ToList();
			Debug.Log("Total UserGroups in Realm after synchronization: " + allUserGroups.Count);

			return true; // Success
		}
		catch (Exception e)
		{
			Debug.LogError($"CreateSubscriptions: Exception occurred: {e}");
			return false; // Failure due to an exception
		}
	}

	/// <summary>
	/// Returns a fixed workgroup identifier for one specific account, compared ignoring case, and
	/// an empty string for everyone else, which makes CreateSubscriptions subscribe to all
	/// instruments.
	/// </summary>
	private string GetWorkgroupIdentifier(Realms.Sync.User currentUser)
	{
		// Check if the current user's email matches the required email pattern
		if (currentUser != null && currentUser.Profile != null && currentUser.Profile.Email != null
			&& currentUser.Profile.Email.Equals("workgroup@client.example", System.StringComparison.InvariantCultureIgnoreCase))
		{
			return "Mercury"; // Return a specific workgroup identifier if the condition is met
		}

		return string.Empty; // No specific workgroup identifier required
	}
	/// <summary>
	/// Must be called inside Subscriptions.Update. It subscribes to every object of type T, with no
	/// filter and no name.
	/// </summary>
	private void Subscribe<T>() where T : RealmObject
	{
		IQueryable<T> itemsInBucket = _realm.All<T>();
		_realm.Subscriptions.Add(itemsInBucket);
	}



	public enum GroupType
	{
		client,
		site,
		plant
	}

	/// <summary>
	/// Returns the distinct client, site or plant names among instruments, by default only active
	/// ones. For client and site, id filters by client, so a client query with an id returns at
	/// most that one name. For plant, id is the site, and the client comes from clientIdentifier or
	/// else from SystemState. A value outside the three GroupType members returns null.
	/// </summary>
	public HashSet<string> GetUniqueGroup(GroupType g, string id = null, string clientIdentifier = null, bool activeOnly = true)
	{
		IQueryable<InstrumentObject> itemsInBucket;

		// Base query depending on whether we want only active instruments
		IQueryable<InstrumentObject> r = activeOnly ? _realm.All<InstrumentObject>().Filter("isActive == true") : _realm.All<InstrumentObject>();

		if (g == GroupType.client)
		{
			// Get list of all clients.  Most likely too big a query.
			// Could possibly filter out by the current user access here...
			itemsInBucket = string.IsNullOrEmpty(id) ? r : r.Filter("clientIdentifier == $0", id);
			return new HashSet<string>(itemsInBucket.ToList().Select(i => i.clientIdentifier).OrderBy(s => s));
		}

		if (g == GroupType.site)
		{
			itemsInBucket = string.IsNullOrEmpty(id) ? r : r.Filter("clientIdentifier == $0", id);
			return new HashSet<string>(itemsInBucket.ToList().Select(i => i.siteIdentifier).OrderBy(s => s));
		}

		if (g == GroupType.plant)
		{

			// Falls back to the client held in SystemState.boundValues at Position.Open when none
			// is passed.
			string clientValue = clientIdentifier != null
				? clientIdentifier
				: SystemState.boundValues[SystemState.Position.Open];
			var clientFilter = "clientIdentifier == $0";

			// Apply the optional site filter only if an ID is provided
			if (id == null)
			{
				// 'Bug' where in the popup a site hasn't explicitly been selected.
				itemsInBucket = r.Filter($"{clientFilter}", clientValue);
			}
			else
			{
				// $1 refers to the second argument, id, after the client at $0.
				var siteFilter = "siteIdentifier == $1";
				itemsInBucket = r.Filter($"{clientFilter} AND {siteFilter}", clientValue, id);
			}

			var itemsTotal = itemsInBucket.Count();

			return new HashSet<string>(itemsInBucket.ToList().Select(i => i.plantIdentifier).OrderBy(s => s));
		}

		return null; // Handle invalid GroupType
	}

	public List<TaskObject> GetTaskObjects()
	{
		var u = GetUser();

		// Keeps only tasks whose UserGroup string equals the current user's group identifier.
		var ts = CurrentRealm.All<TaskObject>();

		// Just a group based filter currently.
		ts = ts.Where(t => t.UserGroup == u.GetUserGroup().identifier);

		return ts.ToList();
	}



	/// <summary>
	/// Sets shut on every instrument of the client in one transaction; the matches are loaded first
	/// with ToList.
	/// </summary>
	public void SetShut(string clientIdentifier, bool shut)
	{
		// Query to get all instruments with the specified clientIdentifier
		var matchingInstruments = _realm.All<InstrumentObject>()
										.Where(i => i.clientIdentifier == clientIdentifier)
										.ToList(); // Execute the query immediately and store results

		// Write operation to update the shut property
		_realm.Write(() =>
		{
			foreach (var instrument in matchingInstruments)
			{
				instrument.shut = shut;
			}
		});

		Debug.Log($"Set shutDone to false for {matchingInstruments.Count} instruments.");
	}


	public List<InstrumentObject> GetMatchingInstruments(string client, string site, string plant, bool activeOnly = true)
	{
		// Start building the predicate with query arguments
		var arguments = new List<RealmValue> { client };
		// Placeholders are numbered from arguments.Count before each Add, so they stay consecutive
		// whichever filters apply. Example: a client and plant with no site give "clientIdentifier
		// == $0 AND plantIdentifier == $1 AND isActive == true" with the arguments client and
		// plant.
		string predicate = "clientIdentifier == $0";

		// Append site filter if site is not null
		if (!string.IsNullOrEmpty(site))
		{
			predicate += $" AND siteIdentifier == ${arguments.Count}";
			arguments.Add(site);
		}

		// Append plant filter if plant is not null
		if (!string.IsNullOrEmpty(plant))
		{
			predicate += $" AND plantIdentifier == ${arguments.Count}";
			arguments.Add(plant);
		}

		// Append activeOnly filter if activeOnly is true
		if (activeOnly)
		{
			predicate += " AND isActive == true";
		}

		// Query the Realm using the constructed predicate and order by tagIdentifier
		return _realm.All<InstrumentObject>()
					 .Filter(predicate, arguments.ToArray())
					 .OrderBy(i => i.tagIdentifier)
					 .ToList();
	}

	/// <summary>
	/// Uses the client, site and plant currently held in SystemState.boundValues, with no isActive
	/// filter and no ordering.
	/// </summary>
	public List<InstrumentObject> GetMatchingInstruments()  // depricated
	{



		// Query the Realm
		return _realm.All<InstrumentObject>()
					 .Filter("clientIdentifier == $0 AND siteIdentifier == $1 AND plantIdentifier == $2",
						 SystemState.boundValues[SystemState.Position.Open],
						 SystemState.boundValues[SystemState.Position.Site],
						 SystemState.boundValues[SystemState.Position.Plant])
					 .ToList();
	}


	/// <summary>
	/// Prefers the instrument whose id is in SystemState.selectedAssetID. Otherwise it matches all
	/// four bound values and, on a hit, writes the instrument back into SystemState.boundAsset and
	/// the bound tag. Returns null when nothing matches.
	/// </summary>
	public InstrumentObject GetSelectedInstrument()
	{
		if (_realm == null) { return null; }


		// Something has been selected - probably searched.
		if (SystemState.selectedAssetID != ObjectId.Empty)
		{
			// An id that finds nothing falls through to the bound-value query.
			var searchItem = _realm.Find<InstrumentObject>(SystemState.selectedAssetID);
			if (searchItem != null)
			{
				return searchItem;
			}
		}


		// This is slow, but i needed functionality.
		var itemsInBucket = _realm.All<InstrumentObject>().Filter("clientIdentifier == $0 AND siteIdentifier == $1 AND plantIdentifier == $2 AND tagIdentifier == $3",
			SystemState.boundValues[SystemState.Position.Open],
			SystemState.boundValues[SystemState.Position.Site],
			SystemState.boundValues[SystemState.Position.Plant],
			SystemState.boundValues[SystemState.Position.Asset]);


		
		if (itemsInBucket.Count() > 0)
		{
			SystemState.boundAsset = itemsInBucket.FirstOrDefault();
			SystemState.boundValues[SystemState.Position.Asset] = itemsInBucket.FirstOrDefault().tagIdentifier;
		}




		return itemsInBucket.FirstOrDefault();

	}

	/// <summary>
	/// Takes the first instrument with that tag across all clients, sites and plants.
	/// </summary>
	public void QueryInstrumentByTagIdentifier(string tagIdentifier)
	{
		if (_realm == null)
		{
			Debug.LogError("Realm is not initialized.");
			return;
		}

		// Query the Realm for an instrument with a matching tag identifier
		var instrument = _realm.All<InstrumentObject>().FirstOrDefault(i => i.tagIdentifier == tagIdentifier);

		if (instrument != null)
		{
			Debug.Log("Instrument found for Tag: " + tagIdentifier);
			Debug.Log("Client ID: " + instrument.clientIdentifier);
			Debug.Log("Plant ID: " + instrument.plantIdentifier);
			Debug.Log("Site ID: " + instrument.siteIdentifier);
		}
		else
		{
			Debug.Log("No instrument found for Tag: " + tagIdentifier);
		}
	}

	public void QueryIsInTransaction()
	{
		Debug.LogError("! is in transaction" + instance.CurrentRealm.IsInTransaction);
	}

    /// <summary>
    /// Logs the last-used test gear of GetCurrentPlayer and of GetUser; in Unisave environments
    /// both resolve through GetUser.
    /// </summary>
    public void QueryUsersSet()
    {
        var r = GetCurrentPlayer().LastUsedTestGears;

        Debug.Log(GetCurrentPlayer().ID.ToString() + r.Count().ToString());


        var r2 =  GetUser().LastUsedTestGears;

		Debug.Log(GetUser().ID.ToString() + r2.Count().ToString());

		foreach (var t in r2)
		{
			Debug.Log("!" + t.value);
		}

		return;
    }
	/// <summary>
	/// Returns the members of the current user's group, sorted by fullName in memory.
	/// </summary>
	public List<UserObject> GetUsersBelongingToUserGroup()
	{
		return GetUser().GetUserGroup().users.ToList().OrderBy(user => user.fullName).ToList();
	}

	/// <summary>
	/// Creates the group, or renames and reactivates it if the identifier already exists, then adds
	/// users in the same transaction. A user is skipped when a member has the same first and last
	/// name, so two people who share a name are treated as one.
	/// </summary>
	public void CreateNewWorkgroup(string identifier, string workgroupName, List<UserObject> users)
	{
		_realm.Write(() =>
		{
			// Get the existing/new object
			var newWorkgroup = _realm.Find<UserGroup>(identifier);  // Retrieve the UserGroup by its identifier from the Realm

			if (newWorkgroup == null)
			{
				// Create a new UserGroup if it does not exist
				newWorkgroup = new UserGroup(identifier, workgroupName);
				_realm.Add(newWorkgroup);  // Add the new workgroup to the Realm
			}
			else
			{
				// Update the existing UserGroup
				newWorkgroup.workgroupName = workgroupName;
				newWorkgroup.isActive = true;
			}

			// Add users that are not yet in the group
			foreach (var newUser in users)
			{
				var existingUser = newWorkgroup.users.FirstOrDefault(existingUser => existingUser.firstName == newUser.firstName && existingUser.lastName == newUser.lastName);
				if (existingUser == null)
				{
					newWorkgroup.users.Add(newUser);  // Add user if not found
				}
			}
		});

		Debug.Log($"New workgroup created or updated with identifier: {identifier} and name: {workgroupName} {users.Count}");
	}

	/// <summary>
	/// Makes the group's active members match updatedUsers by ID, inside one transaction. Members
	/// missing from the list move to inactiveUsers, and listed members have their names and email
	/// copied. A listed ID found in inactiveUsers moves back; any other ID gets a new UserObject
	/// with the same details but its own ID. Example: members A and B, inactive C, updated list B
	/// and C: A becomes inactive, B is updated, C returns. The users' isActive flags are not
	/// changed here.
	/// </summary>
	public void UpdateWorkgroup(string wgID, List<UserObject> updatedUsers)
	{
		Debug.Log($"WORKGROUP ID IS {wgID}");

		_realm.Write(() =>
		{
			var workgroup = _realm.All<UserGroup>().FirstOrDefault(g => g.identifier == wgID);
			if (workgroup != null)
			{
				Debug.Log($"Started with {workgroup.users.Count} active users.");
				// A set of IDs gives constant-time membership checks for the removal pass.
				var updatedUserIDs = new HashSet<ObjectId>(updatedUsers.Select(u => u.ID));

				// ToList copies the members to remove, because removing them from workgroup.users
				// while iterating it would change the list under the loop.
				var usersToRemove = workgroup.users.Where(user => !updatedUserIDs.Contains(user.ID)).ToList();
				foreach (var user in usersToRemove)
				{
					workgroup.users.Remove(user);
					if (!workgroup.inactiveUsers.Contains(user))
					{
						workgroup.inactiveUsers.Add(user);
					}
				}

				foreach (var updatedUser in updatedUsers)
				{
					var existingUser = workgroup.users.FirstOrDefault(u => u.ID == updatedUser.ID);
					if (existingUser != null)
					{
						existingUser.firstName = updatedUser.firstName;
						existingUser.lastName = updatedUser.lastName;
						existingUser.email = updatedUser.email;
					}
					else if (!workgroup.inactiveUsers.Any(u => u.ID == updatedUser.ID))
					{
						var user = _realm.Add(new UserObject
						{
							firstName = updatedUser.firstName,
							lastName = updatedUser.lastName,
							email = updatedUser.email
						});
						workgroup.users.Add(user);
					}
					else
					{
						// Reactivate the user from inactive list
						var userToReactivate = workgroup.inactiveUsers.First(u => u.ID == updatedUser.ID);
						workgroup.inactiveUsers.Remove(userToReactivate);
						workgroup.users.Add(userToReactivate);
					}
				}
				Debug.Log($"Ended with {workgroup.users.Count} active users and {workgroup.inactiveUsers.Count} inactive users.");
			}
			else
			{
				Debug.LogError($"Workgroup not found: {wgID}");
			}
		});

		Debug.Log($"Workgroup updated: {wgID}");
	}

	/// //////////////// Users //////////////

	public void AddUserToGroup(string firstName, string lastName)
	{
		// Adding the new, unmanaged UserObject to the managed users list also adds it to the
		// realm.
		_realm.Write(() =>
		{
			// Add a new user to the users list
			GetUser().GetUserGroup().users.Add(new UserObject(firstName, lastName));
		});
	}

	/// <summary>
	/// A soft delete: the group stays in the realm with isActive set to false, and
	/// GetUserGroup_GetWorkGroup stops listing it.
	/// </summary>
	public void RemoveUserGroup(UserGroup use)
	{
		var userGroup = _realm.Find<UserGroup>(use.identifier);
		if (userGroup == null)
		{
			Debug.LogError("No user group found with ID: " + use.identifier);
			return;
		}

		_realm.Write(() =>
		{
			userGroup.isActive = false;
			Debug.Log("User group with ID: " + use.identifier + " has been deactivated.");
		});


	}


	/// <summary>
	/// Moves the user from the current user's group to its inactive list and clears isActive, all
	/// in one transaction. A user who is not in the group only causes an error to be logged.
	/// </summary>
	public void RemoveUserFromUseGroup(UserObject userToRemove)
	{
		_realm.Write(() =>
		{
			var userGroup = GetUser().GetUserGroup();
			if (userGroup != null && userGroup.users.Contains(userToRemove))
			{
				userGroup.users.Remove(userToRemove);
				if (!userGroup.inactiveUsers.Contains(userToRemove))
				{
					userGroup.inactiveUsers.Add(userToRemove);
				}
				userToRemove.isActive = false;  // Ensure the isActive flag is set to false
				Debug.Log($"User {userToRemove.firstName} {userToRemove.lastName} moved to inactive list.");
			}
			else
			{
				Debug.LogError("User not found in the group or group is null.");
			}
		});
	}

	/// <summary>
	/// Returns the cached parentInstrument when it is set. Otherwise it scans every instrument's
	/// transmitter, control valve, digital switch and PDF calibration lists in that order. A found
	/// parent is stored on the calibration in a write transaction, so the next call takes the
	/// cached path; because of that write, this cannot run inside another transaction. Returns null
	/// when no instrument holds the calibration.
	/// </summary>
	public InstrumentObject FindParentInstrument(ICalibrationDataObject calibration)
	{

		var realm = CurrentRealm;


		if (calibration.parentInstrument != null)
		{
			Debug.Log("lookup shortcutted");

			return calibration.parentInstrument;
		}

		// Fetch all instruments
		var allInstruments = realm.All<InstrumentObject>().ToList();

		InstrumentObject parentInstrument = null;
		parentInstrument = allInstruments.FirstOrDefault(instrument =>
			instrument.performedTransmitterCalibrations.Contains(calibration));

		if (parentInstrument == null)
		{
			parentInstrument = allInstruments.FirstOrDefault(instrument =>
				instrument.performedControlValveCalibrations.Contains(calibration));
		}

		if (parentInstrument == null)
		{
			parentInstrument = allInstruments.FirstOrDefault(instrument =>
				instrument.performedDigitalSwitchCalibrations.Contains(calibration));
		}

		if (parentInstrument == null)
		{
			parentInstrument = allInstruments.FirstOrDefault(instrument =>
				instrument.performedPDFCalibrations.Contains(calibration));
		}

		if (parentInstrument != null)
		{
			realm.Write(() =>
			{
				calibration.parentInstrument = parentInstrument;
			});
		}

		return parentInstrument;
	}

	/// <summary>
	/// Looks the instrument up by primary key and returns it or null; the count of all instruments
	/// only feeds the log.
	/// </summary>
	public InstrumentObject GetInstrument(ObjectId id)
	{
		var instruments = _realm.All<InstrumentObject>();

		Debug.Log($"Total number of InstrumentObjects: {instruments.Count()}");


		var foundInstrument = _realm.Find<InstrumentObject>(id);

		if (foundInstrument != null)
		{

			Debug.Log($"InstrumentObject with ID {id} exists");

			return foundInstrument;
		}
		else
		{

			Debug.Log($"InstrumentObject with ID {id} does not exist");

			return foundInstrument;
		}
	}

	/// <summary>
	/// Deletes every transmitter, digital switch and control valve calibration across all clients
	/// in one transaction; PDF calibrations and check sheets stay.
	/// </summary>
	public void PurgeAllCalibrations()
	{
		var transmitterCalibrations = _realm.All<TransmitterCalibrationDataObject>();
		var digitalSwitchCalibrations = _realm.All<DigitalSwitchCalibrationDataObject>();
		var controlValveCalibrations = _realm.All<ControlValveCalibrationDataObject>();

		using (var trans = _realm.BeginWrite())
		{
			foreach (var tc in transmitterCalibrations)
			{
				_realm.Remove(tc);
			}
			foreach (var dsc in digitalSwitchCalibrations)
			{
				_realm.Remove(dsc);
			}
			foreach (var cvc in controlValveCalibrations)
			{
				_realm.Remove(cvc);
			}

			trans.Commit();
		}
	}


	/// <summary>
	/// Helper created together with the instance; SetAllCalibrationParents delegates to it.
	/// </summary>
	public InspecRealmTransaction transactions = new InspecRealmTransaction();


	/// <summary>
	/// async void, so callers cannot await the claim or see its outcome. After a two-second delay
	/// and a full download, it calls the "ClaimJob" server function with the job's id as text and
	/// this machine's id from Util.GetComputerID. Any error is logged.
	/// </summary>
	public async void AttemptToClaimJob(JobPDFObject job)
	{
		try
		{
			if (_realmUser == null)
			{
				Debug.LogError("Could not create realm connection.");
				return;
			}

			// Wait for 2 seconds before attempting to claim the job to allow other sync to occur.
			Debug.Log("Waiting for 2 seconds before attempting to claim the job...");
			await Task.Delay(2000);  // 2000 milliseconds = 2 seconds

			// Wait for download - we need to know if "processing" is true or false
			await _realm.SyncSession.WaitForDownloadAsync();

			await _realmUser.Functions.CallAsync<ClaimJobResult>("ClaimJob", job.ID.ToString(), Util.GetComputerID());
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Error claiming job: " + ex.Message);
		}
	}
}
