using System.Collections; using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for context items that are driven through a Unity Button; ContextOptions wires its click to
/// the matching option.
/// </summary>
public class ContextButton : ContextBase
{
    public Button button;

    private void Reset()
    {
        // Reset runs only in the editor when the component is added or reset, so the first Button
        // found in children becomes the default.
        button = GetComponentInChildren<Button>();

    }
}
