using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Base of context buttons; OptionType says which context option this button stands for.
/// </summary>
public class ContextBase : SerializedMonoBehaviour
{
    public ContextOptions.ContextOption OptionType;

    public void SetActive(bool setActive)
    {
        this.gameObject.SetActive(setActive);
    }

    /// <summary>
    /// Subclasses that accept a number must override this; the base only logs an error.
    /// </summary>
    public virtual void TakeParameter(int parameter)
    {
        Debug.LogError("Parameter not implemented");
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }
}
