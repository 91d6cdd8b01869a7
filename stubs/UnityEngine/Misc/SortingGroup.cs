// Stand-in for UnityEngine.Rendering's SortingGroup (the Unity engine can't be had here): nothing is drawn.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour { }
}
