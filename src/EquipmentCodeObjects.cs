/*
 * Stores one client's catalogue of equipment codes as a Realm object. Each woven property reads
 * and writes Realm when the object is managed, and a private backing field otherwise.
 * MapFromEntity loads a remote entity into it, reusing detail objects already in the current realm
 * by id, and ToEntity converts it back. GetCalibrationModeType, GetPossibleMatchesBasedOnCode and
 * FuzzyGetInstrument search the items by code or description without regard to case. The client
 * constructor seeds a default list in the backing field, and the nested RealmHelper copies the
 * backing fields into Realm when the object is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using PropertyChanged;
using Realms;
using Realms.Weaving;
using UnityEngine;


[System.Serializable]
[RealmTracked(true)]
[Preserve(true, false)]
[Woven(typeof(RealmHelper))]
public class EquipmentCodeObjects : RealmObject, ITracked, IEntityMapper<EquipmentCodeEntity>
{
	/// <summary>
	/// Holds the value only while the object is unmanaged; once managed, reads and writes go to the
	/// stored column "originator" instead.
	/// </summary>
	private string _orginator;

	[MapTo("originator")]
	[DoNotNotify]
	[Preserve]
	[WovenProperty]
	public string orginator
	{
		get => IsManaged ? (string)GetValue("originator") : _orginator;
		set
		{
			// The same pattern holds for every stored property below: unmanaged writes set the
			// field and raise the change notice, while managed writes go through Realm.
			if (!IsManaged)
			{
				_orginator = value;
				RaisePropertyChanged("orginator");
			}
			else
				SetValue("originator", value);
		}
	}
	
	private bool _isSynced;

	[MapTo("isSynced")]
	[DoNotNotify]
	[Preserve]
	[WovenProperty]
	public bool isSynced
	{
		get => IsManaged ? (bool)GetValue(nameof(isSynced)) : _isSynced;
		set
		{
			if (!IsManaged)
			{
				_isSynced = value;
				RaisePropertyChanged("isSynced");
			}
			else
				SetValue(nameof (isSynced), value);
		}
	}
	
	/// <summary>
	/// Stored form of the modification time; lastModified is the DateTime view of it.
	/// </summary>
	private DateTimeOffset _lastModifiedOffset;

	[MapTo("lastModifiedOffset")]
	[DoNotNotify]
	[Preserve]
	[WovenProperty]
	public DateTimeOffset lastModifiedOffset
	{
		get => IsManaged ? (DateTimeOffset)GetValue(nameof(lastModifiedOffset)) : _lastModifiedOffset;
		set
		{
			if (!IsManaged)
			{
				_lastModifiedOffset = value;
				RaisePropertyChanged("lastModifiedOffset");
			}
			else
				SetValue(nameof (lastModifiedOffset), value);
		}
	}
	
	[Ignored]
	public DateTime lastModified
	{
		// Always returns a DateTime of Utc kind, e.g. an offset value of 10:00 +00:00 comes back
		// as 10:00 UTC.
		get => lastModifiedOffset.UtcDateTime;
		// The value is read as UTC. A DateTime of Local kind is converted first.
		set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
	}
	
	/// <summary>
	/// Builds a new sorted copy on each read, so adding to or removing from it leaves items
	/// unchanged; ties on code fall back to description, e.g. the six seeded "AT" entries start
	/// with Analytical Transmitter.
	/// </summary>
	public IList<EquipmentCodeDetailObject> sortedByEquipmentCode
	{
		get { return this.items.OrderBy(t => t.equipmentCode).ThenBy(t => t.description).ToList(); }
	}
	
	/// <summary>
	/// Each new instance gets a fresh id; MapFromEntity overwrites it when the remote id parses.
	/// </summary>
	private ObjectId _id = ObjectId.GenerateNewId();

	[PrimaryKey]
	[MapTo("_id")]
	[DoNotNotify]
	[Preserve]
	[WovenProperty]
	public ObjectId ID
	{
		get => IsManaged ? (ObjectId)GetValue("_id") : _id;
		set
		{
			if (!IsManaged)
			{
				_id = value;
				RaisePropertyChanged("ID");
			}
			else
				SetValueUnique("_id", value);
		}
	}

	/// <summary>
	/// Exposes the primary key as its string form; assignments through this interface are
	/// discarded, so the key changes only through ID.
	/// </summary>
	string ITracked.id
	{
		get => ID.ToString();
		set { }
	}

	private string _clientIdentifier;

	[MapTo("clientIdentifier")]
	[DoNotNotify]
	[Preserve]
	[WovenProperty]
	public string clientIdentifier
	{
		get => IsManaged ? (string)GetValue(nameof(clientIdentifier)) : _clientIdentifier;
		set
		{
			if (!IsManaged)
			{
				_clientIdentifier = value;
				RaisePropertyChanged("clientIdentifier");
			}
			else
				SetValue(nameof (clientIdentifier), value);
		}
	}

	/// <summary>
	/// There is no setter: managed objects fetch the Realm list on first read and keep it here,
	/// while the client constructor fills this field with a plain list.
	/// </summary>
	private IList<EquipmentCodeDetailObject> _items;

	[Preserve]
	[WovenProperty]
	public IList<EquipmentCodeDetailObject> items
	{
		get
		{
			if (_items == null)
			{
				_items = GetListValue<EquipmentCodeDetailObject>(nameof (items));
			}
			return this._items;
		}
	}

	/// <summary>
	/// Takes the first code-sorted match, and because GetPossibleMatchesBasedOnCode falls back to
	/// every item, the transmitter default is reached only when items is empty. With the seeded
	/// list, "ZZ" matches nothing, so the first "AT" entry, Control Valve, decides and controlValve
	/// is returned.
	/// </summary>
	public CalibrationModesTypes GetCalibrationModeType(string code)
	{
		List<EquipmentCodeDetailObject> matches = GetPossibleMatchesBasedOnCode(code);
		if (matches != null && matches.Count > 0)
		{
			return matches[0].CalibrationTypeEnum;
		}
		return CalibrationModesTypes.transmitter;
	}

	public void MapFromEntity(EquipmentCodeEntity remoteEntity)
	{
		// Details are looked up and added in whatever realm InspecRealm currently holds.
		Realm realm = InspecRealm.instance.CurrentRealm;
		// An unparseable remote id is logged and the current ID is kept.
		if (ObjectId.TryParse(remoteEntity.id, out ObjectId parsedId))
		{
			ID = parsedId;
		}
		else
		{
			Debug.LogError("EquipmentCodeObjects.MapFromEntity: invalid ID '" + remoteEntity.id + "'");
		}

		clientIdentifier = remoteEntity.clientIdentifier;
		orginator = remoteEntity.orginator;
		isSynced = remoteEntity.isSynced;
		lastModified = remoteEntity.lastModified;

		// Clearing first makes the list mirror the remote details in their order; detail objects
		// dropped from the list are not deleted by this method.
		items.Clear();
		foreach (EquipmentCodeDetailEntity detail in remoteEntity.testGearSetDetails)
		{
			// A detail with a bad id is logged and left out of the list.
			if (!ObjectId.TryParse(detail.id, out ObjectId detailId))
			{
				Debug.LogError("EquipmentCodeObjects.MapFromEntity: invalid detail ID '" + detail.id + "'");
				continue;
			}

			// Reusing a found object keeps one detail per id; only unknown ids create a new object
			// and add it with update set to false.
			EquipmentCodeDetailObject detailObject = realm.Find<EquipmentCodeDetailObject>(detailId);
			if (detailObject == null)
			{
				detailObject = new EquipmentCodeDetailObject(detail);
				realm.Add(detailObject, false);
			}
			else
			{
				detailObject.MapFromEntity(detail);
			}
			items.Add(detailObject);
		}
	}

	public EquipmentCodeEntity ToEntity()
	{
		// Mirrors MapFromEntity, converting each detail in list order.
		return new EquipmentCodeEntity()
		{
			id = ID.ToString(),
			clientIdentifier = clientIdentifier,
			orginator = orginator,
			isSynced = isSynced,
			lastModified = lastModified,
			testGearSetDetails = items.Select(detailObj => detailObj.ToEntity()).ToList()
		};
	}

	/// <summary>
	/// Returns items whose code or description contains the text, ignoring case, sorted by code.
	/// Null, empty or unmatched text returns every item sorted, so the result is empty only when
	/// items is. With the seeded list, "switch" gives Flow Switch (FS), Local Proximity Switch
	/// (GS), Level Switch (LS), Pressure Switch (PS) and Temperature Switch (TS).
	/// </summary>
	public List<EquipmentCodeDetailObject> GetPossibleMatchesBasedOnCode(string equipmentCode)
	{
		IList<EquipmentCodeDetailObject> candidates;
		if (!string.IsNullOrEmpty(equipmentCode))
		{
			candidates = items.Where(item =>
				item.equipmentCode.Contains(equipmentCode, StringComparison.OrdinalIgnoreCase) ||
				item.description.Contains(equipmentCode, StringComparison.OrdinalIgnoreCase)).ToList();
		}
		else
		{
			candidates = items;
		}

		List<EquipmentCodeDetailObject> matches = candidates.OrderBy(item => item.equipmentCode).ToList();
		if (!matches.Any())
		{
			return items.OrderBy(item => item.equipmentCode).ToList();
		}
		return matches;
	}

	/// <summary>
	/// Tries an exact description first, then an exact code, both ignoring case, and otherwise
	/// falls back to the first entry; it throws only when items is empty. E.g. "gas sensor" returns
	/// the pair keyed "Gas Sensor" with ("GS", 2).
	/// </summary>
	internal KeyValuePair<string, Tuple<string, int>> FuzzyGetInstrument(string equipmentCodeOrEquipmentDescription)
	{
		// HashSet.Add is false for a repeated description, so only the first item with each
		// description enters the dictionary and ToDictionary never meets a duplicate key.
		HashSet<string> uniqueDescriptions = new HashSet<string>();
		Dictionary<string, Tuple<string, int>> instruments = items
			.Where(item => uniqueDescriptions.Add(item.description))
			.ToList()
			.ToDictionary(item => item.description, item => Tuple.Create(item.equipmentCode, item.defaultCalibrationCount));

		foreach (KeyValuePair<string, Tuple<string, int>> instrument in instruments)
		{
			if (instrument.Key.Equals(equipmentCodeOrEquipmentDescription, StringComparison.OrdinalIgnoreCase))
			{
				return instrument;
			}
		}

		// Several descriptions can share a code, so which one a code match returns depends on the
		// dictionary's enumeration order.
		foreach (KeyValuePair<string, Tuple<string, int>> instrument in instruments)
		{
			if (instrument.Value.Item1.Equals(equipmentCodeOrEquipmentDescription, StringComparison.OrdinalIgnoreCase))
			{
				return instrument;
			}
		}

		if (instruments.Count > 0)
		{
			return instruments.First();
		}

		throw new InvalidOperationException("No instrument data available.");
	}

	/// <summary>
	/// Parameterless constructor used by RealmHelper.CreateInstance; it leaves items unseeded.
	/// </summary>
	[Preserve]
	public EquipmentCodeObjects()
	{
	}

	/// <summary>
	/// Seeds the default catalogue into the backing list, so it reaches Realm only when the object
	/// is added. Codes repeat: six entries use "AT" and three use "GS". The last six entries are
	/// digitalSwitch, and only Control Valve uses controlValve.
	/// </summary>
	public EquipmentCodeObjects(string clientIdentifer)
	{
		clientIdentifier = clientIdentifer;
		_items = new List<EquipmentCodeDetailObject>()
		{
			new EquipmentCodeDetailObject()
			{
				description = "Control Valve",
				CalibrationTypeEnum = CalibrationModesTypes.controlValve,
				defaultCalibrationCount = 5,
				equipmentCode = "AT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Analytical Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "AT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Chlorine Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "AT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Carbon Dioxide Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "CO2"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Conductivity Transmitter (CT)",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "CT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Conductivity Transmitter (QT)",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "QT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Density Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "DT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Differential Pressure Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "DP"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Flow Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "FT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Gas Analyser",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "GS"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Gas Sensor",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "GS"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Gas Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "AT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Level Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "LT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Load Cell",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "LO"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Local Temperature Controller",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "TC"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Oxygen Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "GM"
			},
			new EquipmentCodeDetailObject()
			{
				description = "pH Transmitter (AT)",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 3,
				equipmentCode = "AT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "pH Transmitter (PH)",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 3,
				equipmentCode = "PH"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Pressure Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "PT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Solenoid Valve",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "SV"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Speed Sensor",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "SX"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Speed Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "ST"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Temperature Element",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "TE"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Temperature Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "TT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Valve Damper",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "DA"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Vibration Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "VT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Flame Detector",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "XT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Turbidity Transmitter",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 2,
				equipmentCode = "AT"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Flow Indicator Gauge",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "FI"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Temperature Gauge",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "TI"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Level Indicator",
				CalibrationTypeEnum = CalibrationModesTypes.transmitter,
				defaultCalibrationCount = 5,
				equipmentCode = "LI"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Flow Switch",
				CalibrationTypeEnum = CalibrationModesTypes.digitalSwitch,
				defaultCalibrationCount = 2,
				equipmentCode = "FS"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Level Switch",
				CalibrationTypeEnum = CalibrationModesTypes.digitalSwitch,
				defaultCalibrationCount = 2,
				equipmentCode = "LS"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Pressure Switch",
				CalibrationTypeEnum = CalibrationModesTypes.digitalSwitch,
				defaultCalibrationCount = 2,
				equipmentCode = "PS"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Temperature Switch",
				CalibrationTypeEnum = CalibrationModesTypes.digitalSwitch,
				defaultCalibrationCount = 4,
				equipmentCode = "TS"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Pressure Indicator",
				CalibrationTypeEnum = CalibrationModesTypes.digitalSwitch,
				defaultCalibrationCount = 5,
				equipmentCode = "PI"
			},
			new EquipmentCodeDetailObject()
			{
				description = "Local Proximity Switch",
				CalibrationTypeEnum = CalibrationModesTypes.digitalSwitch,
				defaultCalibrationCount = 2,
				equipmentCode = "GS"
			}
		};
	}
	
	
	/// <summary>
	/// Lets Realm create instances of this type and copy their unmanaged values into the database.
	/// </summary>
	private class RealmHelper : IRealmObjectHelper
	{
		public IRealmObjectBase CreateInstance() => new EquipmentCodeObjects();
		public ManagedAccessor CreateAccessor() => null;

		[Preserve]
		public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
		{
			var typedInstance = (EquipmentCodeObjects)instance;
			// With skipDefaults set, a null string or a false flag is not copied, leaving the
			// stored value as it is; lastModifiedOffset is always copied.
			if (!skipDefaults || typedInstance._orginator != null)
			{
				typedInstance.orginator = typedInstance._orginator;
			}

			if (!skipDefaults || typedInstance._isSynced != default)
			{
				typedInstance.isSynced = typedInstance._isSynced;
			}

			typedInstance.lastModifiedOffset = typedInstance._lastModifiedOffset;
			if (!skipDefaults || typedInstance._clientIdentifier != null)
			{
				typedInstance.clientIdentifier = typedInstance._clientIdentifier;
			}

			var unmanagedItems = typedInstance._items;
			// Nulled before items is read, or the getter would return this plain list instead of
			// the Realm list and the items would be copied into themselves.
			typedInstance._items = null;
			// A default-constructed object has no list, so nothing is copied for it.
			unmanagedItems?.PopulateCollection(typedInstance.items, update, skipDefaults);
		}

		[Preserve]
		public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
		{
			// The id, whether generated at construction or set later, always serves as the key.
			value = ((EquipmentCodeObjects)instance).ID;
			return true;
		}

		[Preserve]
		public RealmHelper()
		{
		}
	}
}
