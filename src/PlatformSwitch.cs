using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class PlatformFunctionShare
{
    public Transform baseObject;
    public bool mobile;

    public void SetActive()
    {
        // Active only when this entry's mobile flag matches the build type.
        baseObject.gameObject.SetActive(mobile == Constants.mobileBuild);
    }
    /// <summary>
    /// Copies values by reflection between fields with equal name and equal type.
    /// </summary>
    public void Map<T, T1>(T source, T1 target)
    {
        Type s = source.GetType();
        Type t = target.GetType();

        // Retrieve fields from source and target types
        FieldInfo[] sFields = s.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        // Source fields include non-public ones, but only public target fields get written.
        FieldInfo[] tFields = t.GetFields(BindingFlags.Public | BindingFlags.Instance);

        // Iterate over target fields to find a match in source fields
        foreach (FieldInfo targetField in tFields)
        {
            foreach (FieldInfo field in sFields)
            {
                if (targetField.Name == field.Name && targetField.FieldType == field.FieldType)
                {
                    // Set the value of the target field from the source field
                    targetField.SetValue(target, field.GetValue(source));
                    // Stops at the first match per target field; unmatched fields keep their
                    // values.
                    break; // Exit inner loop after a match is found
                }
            }
        }
    }
    /// <summary>
    /// Rebinds each Component field of newMap to the child of newMap.baseObject whose name matches
    /// the currently mapped object.
    /// </summary>
    public void Match<T>(T currentlyMapped, T newMap) where T : PlatformFunctionShare
    {
        // Retrieve fields from the type of the objects
        var fields = typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

        // Only public instance fields of T are visited, and non-Component values are ignored.
        foreach (var field in fields)
        {
            // Get the value of the field from the currentlyMapped object
            var value = field.GetValue(currentlyMapped);

            // Check if the value is a Component
            if (value is Component currentlyMappedComponent)
            {
                // Get the GameObject's name of the component
                string name = currentlyMappedComponent.gameObject.name;
                Debug.Log("!" + name);

                // Search for a child in the newMap object with the same name
                var foundTransform = Util.SearchChildren(newMap.baseObject, name);

                // If a child with the same name is found and is not null
                if (foundTransform != null)
                {
                    // When no child of that name exists the field in newMap is left unchanged.
                    Debug.Log("!>>>#" + foundTransform.name);
                    // Get the required component type from the found GameObject
                    var requiredComponent = foundTransform.GetComponent(value.GetType());

                    // Set the field in newMap to the found component
                    field.SetValue(newMap, requiredComponent);
                }
            }
        }
    }

}
public class PlatformSwitch : MonoBehaviour
{

    [SerializeField]
    GameObject mobile;
    [SerializeField]
    GameObject desktop;

    /// <summary>
    /// The setter ignores the assigned value and only reapplies the build constant.
    /// </summary>
    public bool mobileBuild { get { return Constants.mobileBuild; } set { Set(); } }

    void OnValidate()
    {
        Set();
    }

    void Start()
    {
        Set();
    }
    void Set()
    {

        // Both objects must be assigned; otherwise nothing is toggled, which keeps OnValidate
        // quiet in the editor.
        if (mobile && desktop)
        {
            mobile.SetActive(Constants.mobileBuild);
            desktop.SetActive(!Constants.mobileBuild);

        }
    }
}
