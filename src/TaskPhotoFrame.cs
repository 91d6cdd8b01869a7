using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TaskPhotoFrame : MonoBehaviour
{
    [SerializeField] Image backing;

    [SerializeField] Image photo;

    /// <summary>
    /// Only the photo image changes; backing keeps whatever sprite it already has.
    /// </summary>
    public void Set(Sprite s)
    {
        photo.sprite = s;
    }
}
