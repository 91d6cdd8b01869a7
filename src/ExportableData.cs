/*
 * Reads a public instance field of T by name through reflection and returns its value as text, or
 * null when the field is missing or holds null.
 */
using UnityEngine;
using System.Reflection;

public abstract class ExportableData<T> : IExportableData where T : class
{
    public string GetFieldValue(string fieldName)
    {
        FieldInfo fieldInfo = typeof(T).GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);

        if (fieldInfo != null)
        {
            return fieldInfo.GetValue(this)?.ToString();
        }
        else
        {
            // A missing field is logged as an error rather than thrown, so callers only ever see a
            // null result.
            Debug.LogError($"Was not able to find field value for {fieldName}");
            return null;
        }
    }
}
