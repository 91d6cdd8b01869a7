using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.Serialization;


[Serializable]
public class PopupMessage
{
    /// <summary>
    /// Odin serialization is required to keep the abstract PopupMessageData subtypes in the list.
    /// </summary>
    [OdinSerialize]
    public List<PopupMessageData> infomation;
}

[Serializable]
public abstract class PopupMessageData
{
    [TextArea(0, 12)]
    public string copy;
}

[Serializable]
public class PopupMessageDataCopy : PopupMessageData
{

}
/// <summary>
/// A message entry whose text depends on a check run by actionTarget.
/// </summary>
[Serializable]
public class PopupMessageDataBooleanQuery : PopupMessageData
{
    [TextArea(0, 12)]
    public string negativeOutcomeCopy;
    public string actionQuery;
    public PopupAction actionTarget;
}







[Serializable]
public abstract class PopupAction : MonoBehaviour
{
    /// <summary>
    /// Returns whether the check passed, plus an optional action offered when it failed.
    /// </summary>
    public abstract Tuple<bool, Action> Query(string action);
}
