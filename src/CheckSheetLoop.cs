using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using Realms;

[RealmTracked(false)]
public class CheckSheetLoop : RealmObject, ICheckSheetCommonObject, IDataObject, ITracked, IEntityMapper<CheckSheetLoopEntity> {
	/// <summary>
	/// A new id is assigned on construction, so a record needs no explicit key before it is added
	/// to the database.
	/// </summary>
	[MapTo("_id")][PrimaryKey] public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
	/// <summary>
	/// The tracked id is the text form of the primary key; assigning it is ignored so the key
	/// cannot change through this interface.
	/// </summary>
	string ITracked.id { get => ID.ToString(); set { } }
	[MapTo("baseData")] public ChecksheetBaseData baseData { get; set; } = new ChecksheetBaseData();
	[MapTo("setLink")] public string linkingID { get; set; }
	/// <summary>
	/// The date, originator, sync flag and last-modified time are all stored on baseData, so
	/// replacing baseData replaces all of them.
	/// </summary>
	public DateTimeOffset Date { get { return baseData.date; } set { baseData.date = value; } }

	public IList<BuilderColumnObject> columnValues { get; }

	[MapTo("originator")]
	public string orginator {
		get {
			return baseData.orginator;
		}
		set {
			baseData.orginator = value;
		}
	}
	[MapTo("isSynced")]
	public bool isSynced {
		get {
			return baseData.isSynced;
		}
		set {
			baseData.isSynced = value;
		}
	}
	[Ignored] public DateTime lastModified { get { return baseData.lastModified; } set { baseData.lastModified = value; } }

	public string HumanReadableName() {
		return "Loop Check";
	}

	/// <summary>
	/// Scalar fields go through baseData, so they are written before baseData may be swapped for
	/// the entity's version below, which then overrides them.
	/// </summary>
	public void MapFromEntity(CheckSheetLoopEntity e) {
		linkingID = e.linkingID;
		orginator = e.orginator;
		isSynced = e.isSynced;
		lastModified = e.lastModified;

		ObjectId newID;
		// An id that does not parse gets a fresh one, so a bad id yields a new record rather than
		// a failure.
		ID = ObjectId.TryParse(e.id, out newID) ? newID : ObjectId.GenerateNewId();

		if (e.baseData != null) {
			baseData = Util.ResolveOrCreate<ChecksheetBaseData, ChecksheetBaseDataEntity>(e.baseData);
		}

		// The column list is always cleared, so an entity with no columns leaves the record with
		// none.
		columnValues.Clear();
		if (e.columnValues != null) {
			foreach (var c in e.columnValues) {
				columnValues.Add(Util.ResolveOrCreate<BuilderColumnObject, BuilderColumnEntity>(c));
			}
		}
	}

	public CheckSheetLoopEntity ToEntity() {
		var e = new CheckSheetLoopEntity {
			id = ID.ToString(),
			linkingID = linkingID,
			orginator = orginator,
			isSynced = isSynced,
			lastModified = lastModified,
			baseData = baseData?.ToEntity()
		};

		// A record without columns leaves the entity's columnValues unset rather than an empty
		// list.
		if (columnValues?.Count > 0) {
			e.columnValues = new List<BuilderColumnEntity>(columnValues.Select((c) => c.ToEntity()));
		}

		return e;
	}
}
