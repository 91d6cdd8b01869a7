/*
 * Scales the event system's drag threshold to screen width once at start, e.g. 1080 px at 1.5
 * percent gives 16.2, rounded up to 17 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragSensitivity : MonoBehaviour
{
    public float screenPercent = 1.5f;

    void Start()
    {
        EventSystem es = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        es.pixelDragThreshold = Mathf.CeilToInt(Screen.width * (screenPercent / 100f));
    }
}
