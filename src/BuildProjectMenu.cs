using UnityEngine;

public class BuildProjectMenu : MonoBehaviour
{
    [SerializeField] public BuildProjectSubpanel projectHome;

    public virtual void OnOpen() { }

    /// <summary>
    /// Fills the parent panel reference only when not already assigned in the inspector.
    /// </summary>
    private void OnReset()
    {
        if (projectHome == null)
        {
            projectHome = GetComponentInParent<BuildProjectSubpanel>();
        }
    }
}
