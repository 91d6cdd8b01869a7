using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

/// <summary>
/// Base class for form fields. Each subclass supports only the getters and setters for its kind and
/// throws NotSupportedException for the rest.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public abstract class FormItem : MonoBehaviour
{
    // set method based on definintion by child
    public abstract void SetValue(string modelNumber);

    public abstract void SetValue(Vector2 range, string rangeValue);
    public abstract bool GetBoolValue();
    public abstract string GetStringValue();
    public abstract int GetIntValue();
    public abstract Tuple<Vector2, string> GetRangeValue();
    public abstract void SetValue(bool m);


    [SerializeField] public TMP_Text title;
    [SerializeField] public RectTransform self;


    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, which fills in self.
    /// </summary>
    private void Reset()
    {
        self = GetComponent<RectTransform>();
    }

    // set based on form item specifications
    public virtual void Set(FormMakeupItem item)
    {
        title.text = item.humanReadable;
    }

    /// <summary>
    /// Does nothing by default; subclasses override it to highlight the field.
    /// </summary>
    public virtual void SetToRequiredField()
    {

    }

    public virtual bool ProblematicEntry => false;
}
