using MongoDB.Bson;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

    [Serializable]
    [RealmTracked(false)]
    [PreserveAttribute(true, false)]

    public class DigitalSwitchCalibrationDataObject : RealmObject, ICalibrationDataObject, IEntityMapper<DigitalSwitchCalibrationDataEntity> {
        [MapTo("originator")]
        public string orginator { get; set; }

        [MapTo("isSynced")]
        public bool isSynced { get; set; }

        [MapTo("lastModifiedOffset")]
        public DateTimeOffset lastModifiedOffset { get; set; }

        [Ignored]
        public DateTime lastModified {
            // Realm stores only the offset form, so this view always reads it back as UTC.
            get { return lastModifiedOffset.UtcDateTime; }
            // The value is taken as UTC. A DateTime whose Kind is Local is converted first.
            set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
        }

        [MapTo("setLink")]
        public string linkingID { get; set; }


        public string GetHumanReadableCalibrationType => "Digital Switch";
        public CalibrationModesTypes GetCalibrationType => CalibrationModesTypes.digitalSwitch;

        //Base object information
        public BaseCalibrationDataObject baseObject { get; set; } = new();
        public DateTimeOffset Date => baseObject.date;


        //UUID
        [PrimaryKey]
        [MapTo("_id")]
        public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
        /// <summary>
        /// Writes through the interface are ignored; the id only comes from the primary key.
        /// </summary>
        string ITracked.id { get { return ID.ToString(); } set { } }

        //Calibration specific
        [MapTo("loopCheck")]
        public bool loopCheck { get; set; }

        [MapTo("normalState")]
        public string normalState { get; set; }

        [MapTo("failState")]
        public string failState { get; set; }

        [MapTo("instrumentAdjusted")]
        public bool instrumentAdjusted { get; set; }

        [MapTo("parentInstrument")]
        public InstrumentObject parentInstrument { get; set; }
        public IList<GraphRowDigitalSwitchDataObject> values { get; }

        [Preserve]
        public DigitalSwitchCalibrationDataObject() { }
        public void Set(EquipmentView ui) {
            Debug.LogError("Hits here");

        }


        /// <summary>
        /// Lookup order matters. "inputSignal" always yields "-" even if a property by that name
        /// exists. Any other public property is returned by reflection, with "null" for a null
        /// value. Names matching no property fall through to the fallback below.
        /// </summary>
        public string GetFieldValue(string fieldName) {
            PropertyInfo prop = GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
            if (fieldName.Equals("inputSignal")) {
                return "-";
            }
            if (prop != null) {
                object value = prop.GetValue(this);
                return value == null ? "null" : value.ToString();
            }
            Debug.Log("No property name found" + fieldName);

            // This branch is reached only when reflection found no property with this name.
            if (fieldName.Equals("failCalibration")) {
                return failCalibration.ToString();
            }

            return "-";
        }

        /// <summary>
        /// This is true when any row's foundPass text is not exactly "True". The comparison is
        /// case-sensitive, so "true" counts as not passing. With no rows it is false.
        /// </summary>
        public bool failCalibration {
            get {
                foreach (GraphRowDigitalSwitchDataObject row in values) {
                    if (row.foundPass != "True") {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// This builds a record straight from the form. The fields, rows and base object all come
        /// from ApplyView.
        /// </summary>
        public DigitalSwitchCalibrationDataObject(DigitalSwitchView ui) {
            Set(ui);
            ApplyView(ui);
        }

        /// <summary>
        /// The base object is filled first, then the flags and states. Rows are replaced, not
        /// merged.
        /// </summary>
        internal void ApplyView(DigitalSwitchView ui) {
            baseObject.Set(ui);

            instrumentAdjusted = ui.instrumentAdjusted.isOn;
            loopCheck = ui.hmi.isOn;

            normalState = ui.normalRadio.currentValue;
            failState = ui.failRadio.currentValue;

            Debug.Log(instrumentAdjusted.ToString() + " " + loopCheck.ToString());

            // Clearing first keeps re-applying the same form from duplicating rows.
            values.Clear();
            foreach (var row in ui.graphCreation.ReadAsDigitalSwitchObject()) {
                values.Add(row);
            }

        }

        /// <summary>
        /// This overwrites every stored field from the transfer entity, including the primary key.
        /// </summary>
        public void MapFromEntity(DigitalSwitchCalibrationDataEntity e) {
            orginator = e.orginator;
            isSynced = e.isSynced;
            lastModified = e.lastModified;
            // An id that is not a valid ObjectId gets a fresh one, so that record is no longer
            // tied to its source id.
            ID = ObjectId.TryParse(e.id, out var parsed) ? parsed : ObjectId.GenerateNewId();

            linkingID = e.linkingID;

            loopCheck = e.loopCheck;
            normalState = e.normalState;
            failState = e.failState;
            instrumentAdjusted = e.instrumentAdjusted;


            //baseObject
            baseObject = Util.ResolveOrCreate<BaseCalibrationDataObject, BaseCalibrationDataEntity>(e.baseObject);

            //values
            values.Clear();
            // A null row list leaves the record with no rows rather than failing.
            if (e.values != null)
                foreach (var v in e.values)
                    values.Add(Util.ResolveOrCreate<GraphRowDigitalSwitchDataObject, GraphRowDigitalSwitchEntity>(v));
        }

        /// <summary>
        /// The id travels as the ObjectId string, which MapFromEntity parses back. Rows keep their
        /// order.
        /// </summary>
        public DigitalSwitchCalibrationDataEntity ToEntity() {
            return new DigitalSwitchCalibrationDataEntity {
                id = ID.ToString(),
                orginator = orginator,
                isSynced = isSynced,
                lastModified = lastModified,
                linkingID = linkingID,
                loopCheck = loopCheck,
                normalState = normalState,
                failState = failState,
                instrumentAdjusted = instrumentAdjusted,
                baseObject = baseObject.ToEntity(),
                values = values.Select(v => v.ToEntity()).ToList()
            };
        }

    }


    [Serializable]
    [PreserveAttribute(true, false)]

    public class GraphRowDigitalSwitchDataObject : RealmObject, ITracked, IEntityMapper<GraphRowDigitalSwitchEntity> {

        //Originator
        [MapTo("originator")]
        public string orginator { get; set; }

        [MapTo("isSynced")]
        public bool isSynced { get; set; }

        [MapTo("lastModifiedOffset")]
        public DateTimeOffset lastModifiedOffset { get; set; }

        [Ignored]
        public DateTime lastModified {
            get { return lastModifiedOffset.UtcDateTime; }
            set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
        }

        //UUID
        [PrimaryKey]
        [MapTo("_id")]
        public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
        string ITracked.id { get { return ID.ToString(); } set { } }

        [MapTo("foundLocal")]
        public bool foundLocal { get; set; }

        [MapTo("foundHMI")]
        public bool foundHMI { get; set; }

        [MapTo("leftLocal")]
        public bool leftLocal { get; set; }

        [MapTo("leftHMI")]
        public bool leftHMI { get; set; }

        [MapTo("simulatedValue")]
        public string simulatedValue { get; set; }

        [MapTo("foundPass")]
        public string foundPass { get; set; }

        [MapTo("leftPass")]
        public string leftPass { get; set; }


        [Preserve]
        public GraphRowDigitalSwitchDataObject() { }

        /// <summary>
        /// This copies the row's toggles and the raw text of its value fields. Pass marks stay as
        /// displayed text, which is what failCalibration compares against.
        /// </summary>
        public GraphRowDigitalSwitchDataObject(GraphRowDigitalSwitch r) {
            foundLocal = r.foundLocal.toggle.isOn;
            leftLocal = r.leftLocal.toggle.isOn;
            foundHMI = r.foundHMI.toggle.isOn;
            leftHMI = r.leftHMI.toggle.isOn;
            simulatedValue = r.simulated.value.text;
            foundPass = r.foundPass.value.text;
            leftPass = r.leftPass.value.text;

        }

        /// <summary>
        /// Unlike the parent mapping, this leaves originator, sync state and modification time
        /// untouched.
        /// </summary>
        public void MapFromEntity(GraphRowDigitalSwitchEntity e) {
            ID = ObjectId.TryParse(e.id, out var parsed) ? parsed : ObjectId.GenerateNewId();

            foundLocal = e.foundLocal;
            foundHMI = e.foundHMI;

            leftLocal = e.leftLocal;
            leftHMI = e.leftHMI;

            simulatedValue = e.simulatedValue;
            foundPass = e.foundPass;
            leftPass = e.leftPass;
        }

        /// <summary>
        /// Only the id and row fields are exported. Originator, sync flag and modification time are
        /// not included.
        /// </summary>
        public GraphRowDigitalSwitchEntity ToEntity() {
            return new GraphRowDigitalSwitchEntity {
                id = ID.ToString(),
                foundLocal = foundLocal,
                foundHMI = foundHMI,
                leftLocal = leftLocal,
                leftHMI = leftHMI,
                simulatedValue = simulatedValue,
                foundPass = foundPass,
                leftPass = leftPass
            };
        }
    }



