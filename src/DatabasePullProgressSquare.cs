using System;
using TMPro;
using UnityEngine;

[Serializable]
public class DatabasePullProgressSquare
{
    /// <summary>
    /// The label and canvas group are looked up under this transform when bound.
    /// </summary>
    public Transform target;
    public TMP_Text name;
    public CanvasGroup group;

    /// <summary>
    /// Takes the first TMP_Text and CanvasGroup found under target, including target itself, so
    /// target must be set first.
    /// </summary>
    void Bind()
    {
        name = target.GetComponentInChildren<TMP_Text>();
        group = target.GetComponentInChildren<CanvasGroup>();
    }
}
