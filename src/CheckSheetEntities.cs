using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Shared header of a checksheet. A sync assigns the whole object through its parent, so these
/// fields are never merged one by one.
/// </summary>
public class ChecksheetBaseDataEntity : TrackedEntity
{
    public string calibrationByID{ get; set;}
    /// <summary>
    /// This is nested below the top level, so it travels with baseData and is not merged by id.
    /// </summary>
    public List<AttachedFileEntity> attachedFiles{ get; set;}
    public DateTime date{ get; set;}
    public string clientIdentifier{ get; set;}
    public string plantIdentifier{ get; set;}
    public string siteIdentifier{ get; set;}
    public string tagIdentifier{ get; set;}
    public string location{ get; set;}
    public string areaClassification{ get; set;}
    public string apparatusType{ get; set;}
    public string manufacturer{ get; set;}
    public string model{ get; set;}
    public string serialNumber{ get; set;}
    public string ipRating{ get; set;}
    public string cableNumber{ get; set;}
    public string certificateNumber{ get; set;}
    public string typeOfProtection{ get; set;}
    public string dustGasGroup{ get; set;}
    public string temperatureClass{ get; set;}
    public string associatedCerts{ get; set;}
    public string typeOfInspection{ get; set;}
    public string jobNumber{ get; set;}
    public string jobName{ get; set;}
    public string linkID{ get; set;}
}


/// <summary>
/// The stored sheet is replaced whole when a newer copy with the same id arrives in
/// InstrumentEntity.performedCheckSheetHA.
/// </summary>
public class ChecksheetHazardousAreaEntity : TrackedEntity
{
    public string linkingID{ get; set;}
    public ChecksheetBaseDataEntity baseData{ get; set;}

    public List<BuilderColumnEntity> columnValues{ get; set;}
    public string checkSheetSwitchValue{ get; set;}
}

/// <summary>
/// Same shape as the hazardous-area sheet, but without checkSheetSwitchValue.
/// </summary>
public class CheckSheetLoopEntity : TrackedEntity
{
    public string linkingID{ get; set;}
    public ChecksheetBaseDataEntity baseData{ get; set;}
    public List<BuilderColumnEntity> columnValues{ get; set;}
}

/// <summary>
/// Uses DataColumnEntity rows rather than BuilderColumnEntity, so the two column lists cannot be
/// exchanged.
/// </summary>
public class CheckSheetWindowPairEntity : TrackedEntity
{
    public string linkingID{ get; set;}
    public ChecksheetBaseDataEntity baseData{ get; set;}
    public string sheetType{ get; set;}
    public SigneeDetailEntity signeeWitness{ get; set;}
    public SigneeDetailEntity signeeThirdPartyInspector{ get; set;}
    public List<DataColumnEntity> columnValues{ get; set;}
}

/// <summary>
/// signatureData is an array, not a List, so a sync assigns it whole.
/// </summary>
public class SigneeDetailEntity : TrackedEntity
{
    public string user{ get; set;}
    public string company{ get; set;}
    public DateTime dateTime{ get; set;}
    public byte[] signatureData{ get; set;}
}

/// <summary>
/// Three free-text cells per column.
/// </summary>
public class DataColumnEntity : TrackedEntity
{
    public string row1{ get; set;}
    public string row2{ get; set;}
    public string row3{ get; set;}
}
