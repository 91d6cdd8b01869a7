using System.Collections.Generic;
using UnityEngine;


using Newtonsoft.Json;

/// <summary>
/// A sync replaces definitionObjects whole but merges includedInstruments.
/// </summary>
public class ProjectEntity : TrackedEntity
{
    public string projectName { get; set; }
    /// <summary>
    /// Replaced wholesale, so nested items are also replaced rather than merged.
    /// </summary>
    [ReplaceEntireList]
    public List<ProjectDefinitionEntity> definitionObjects { get; set; }
    /// <summary>
    /// Strings are not tracked, so a merge only adds missing names and never removes one.
    /// </summary>
    public List<string> includedInstruments { get; set; }
}

public class ProjectDefinitionEntity : TrackedEntity
{
    public string definitionType { get; set; }
    public List<ProjectDefinitionItemEntity> items { get; set; }
}

public class ProjectDefinitionItemEntity : TrackedEntity
{
    public string name { get; set; }
    public string value { get; set; }
}
