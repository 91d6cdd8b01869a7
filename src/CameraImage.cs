using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the device camera feed on a UI Image and corrects its aspect ratio, mirroring and rotation
/// each frame.
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(AspectRatioFitter))]
public class CameraImage : MonoBehaviour
{

    private WebCamTexture cameraTexture;
    [SerializeField]
    private Image image;
    [SerializeField]
    private AspectRatioFitter fit;

    // Start is called before the first frame update
    void Start()
    {
        cameraTexture = new WebCamTexture();
        // Assigning the texture to the shared material affects every Image that uses the same
        // material.
        image.material.mainTexture = cameraTexture;
        cameraTexture.Play();
        image.color = Color.white;

        StartCoroutine(PollToQueue());
    }

    private IEnumerator PollToQueue()
    {
        // Flipping maskable for five frames makes the Image rebuild its material repeatedly while
        // the camera starts.
        for (int i = 0; i < 5; ++i)
        {
            // This is poll to queue
            image.maskable = !image.maskable;
            yield return new WaitForEndOfFrame();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Before the camera delivers frames, the reported size can be a small placeholder, so the
        // ratio is recomputed every frame.
        float ratio = (1f * cameraTexture.width) / cameraTexture.height;
        fit.aspectRatio = ratio;

        // A negative Y scale flips the image back when the feed arrives upside down.
        float scaleY = cameraTexture.videoVerticallyMirrored ? -1f : 1f;
        image.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

        // The angle is negated so the image turns the opposite way and undoes the feed's rotation.
        int orient = -cameraTexture.videoRotationAngle;
        image.rectTransform.localEulerAngles = new Vector3(0, 0, orient);

    }
}
