// Stand-in for UnityEngine's AnimationCurve (the Unity engine can't be had here): the code only keeps one
// in an inspector field, so it holds nothing.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve { }
}
