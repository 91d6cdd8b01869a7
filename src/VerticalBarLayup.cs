/*
 * Passes a UIPanel on to the serialized ContextOptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerticalBarLayup : MonoBehaviour
{
    [SerializeField] private ContextOptions contextOptions;

    public void Set(UIPanel p)
	{
        contextOptions.Set(p);
	}
}
