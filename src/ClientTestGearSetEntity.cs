using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class ClientTestGearSetEntity : TrackedEntity
{
    /// <summary>
    /// A sync clears and refills this list instead of merging it by id, so stored entries missing
    /// from the incoming copy are dropped.
    /// </summary>
    [ReplaceEntireList]
    public List<TestGearSetDetailEntity> testGearSetDetails { get; set; } = new List<TestGearSetDetailEntity>();
    
}
