using UnityEngine;
public class CalibrationElement : MonoBehaviour
{
    /// <summary>
    /// Empty defaults, so subclasses override only the point-index hook they need.
    /// </summary>
    public virtual void RemoveIndex(int indexPoint){}
    public virtual void AddIndex(int indexPoint){}
    
}
