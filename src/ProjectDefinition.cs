/*
 * An abstract base for components that save their setup to a ProjectDefinitionObject and restore
 * it from one. Initalize is an optional hook that does nothing by default.
 */
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public abstract class ProjectDefinition : MonoBehaviour
{
    public string definitionType;
    public abstract ProjectDefinitionObject SaveSetupAsRealmObject();
    public abstract void ReadAndSetFromRealmObject(ProjectDefinitionObject e);
    public virtual void Initalize()
    {
    }
}
