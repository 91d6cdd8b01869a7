using Realms;
using UnityEngine;

public class BuildProjectDefineCSV : ProjectDefinition
{
    [SerializeField] UICSVDragController controller;

    public override void Initalize()
    {
        controller.CreateSet();
    }

    public override void ReadAndSetFromRealmObject(ProjectDefinitionObject e)
    {
        controller.SetLayup(e.items);
    }

    /// <summary>
    /// Builds a new detached object; the caller adds it to the realm or copies its items into an
    /// existing definition.
    /// </summary>
    public override ProjectDefinitionObject SaveSetupAsRealmObject()
    {
        ProjectDefinitionObject o = new ProjectDefinitionObject();
        o.definitionType = "CSV";
        foreach(DefinitionItem d in controller.GetDefinitionItems())
        {
            o.items.Add(new ProjectDefinitionItem { name = d.name, value = d.value });
        }
        return o;
    }
}
