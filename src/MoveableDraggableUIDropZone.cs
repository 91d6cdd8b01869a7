/*
 * Publishes the most recently awakened instance as a static, so draggable items can find their
 * drag-time parent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MoveableDraggableUIDropZone : MonoBehaviour
{
    public RectTransform self;
    public static MoveableDraggableUIDropZone instance;

    public void Awake()
    {
        instance = this;
    }
}
