using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lays out children vertically and refuses any child that would overflow its own height.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class UIFillableContent : MonoBehaviour
{
    [SerializeField] public RectTransform self;
    [SerializeField] private VerticalLayoutGroup layoutGroup;
    [SerializeField] public LayoutElement layoutElement;

    private void Reset()
    {
        self = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Running total that is never reduced, so removing children does not free space for new ones.
    /// </summary>
    private float builtY = 0; // How far down it's built so far within the window

    /// <summary>
    /// Returns false without parenting the item when it would not fit; the height is still added to
    /// builtY, so every later call also fails.
    /// </summary>
    public bool AddItem(RectTransform t)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(self.GetComponent<RectTransform>());
        builtY += t.rect.height + layoutGroup.spacing;
        if (builtY >  self.rect.height)
        {
            return false;
        }

        t.SetParent(this.transform, false);

        return true;
    }

    void Height()
    {
        Debug.Log(self.rect.height);
    }
}
