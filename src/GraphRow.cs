/*
 * Base for one calibration table row: unit labels plus two empty hooks that subclasses override.
 */
using UnityEngine;

public class GraphRow : MonoBehaviour
{
    public string inputUnits;
    public string outputUnits;

    public virtual void CheckError()
    {
    }

    public virtual void QueryMaxError()
    {
    }
}
