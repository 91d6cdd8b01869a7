using System;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Marked serializable so Unity can store it even though it has no fields yet.
/// </summary>
[Serializable]
public class UICalibrationData
{
}
