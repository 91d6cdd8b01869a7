using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Draws black strokes on a texture sized to drawingArea; the result can be exported as PNG or
/// replaced from encoded image bytes.
/// </summary>
public class SignaturePad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public float penSize = 2.0f; // Size of the pen stroke
    public float penSizeIncreaseSpeed = 1.0f;

    [SerializeField]
    private Button resetSignature;
    [SerializeField] private bool disableObjectOverDisablingInteractivtyOnReset = true;

    public RectTransform drawingArea; // Area where signature can be drawn
    public RawImage signatureImage; // Image component to display the signature
    public bool signaturePadInteractable = true;
    private Texture2D signatureTexture;
    private Color32[] clearColorsArray;
    private Vector2? lastPosition; // Use nullable type for lastPosition
    public bool isDrawing = false; // Track if the user is currently drawing

    void Start()
    {
        resetSignature.onClick.AddListener(ClearSignature);
        // The texture is one pixel per rect unit, with fractions dropped, read once here; later
        // rect changes do not resize it.
        signatureTexture = new Texture2D((int)drawingArea.rect.width, (int)drawingArea.rect.height);
        clearColorsArray = new Color32[signatureTexture.width * signatureTexture.height];
        for (int i = 0; i < clearColorsArray.Length; i++)
        {
            clearColorsArray[i] = Color.white;
        }
        // A new texture's pixels are undefined, so the pad starts white as a clear leaves it.
        signatureTexture.SetPixels32(clearColorsArray);
        signatureTexture.Apply();
    }

    // Called when pointer down event is triggered
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!signaturePadInteractable)
        {
            return;
        }
        isDrawing = true;
        Draw(eventData.position);
        // Width restarts at penSize/100; penSize 2 gives 0.02, which is drawn as one pixel.
        currentPenSize = (float)penSize / 100;
        
    }

    // Called when pointer up event is triggered
    public void OnPointerUp(PointerEventData eventData)
    {
        isDrawing = false;
        // The next press then starts with a dot, not a line from the previous stroke.
        lastPosition = null;

        currentPenSize = (float)penSize / 100;
    }


    private void Update()
    {
        
        if (isDrawing)
        {
            // Width grows by penSizeIncreaseSpeed per second up to penSize; speed 1 and penSize 2
            // reach full width in about two seconds.
            if (currentPenSize < penSize)
            {
                currentPenSize += penSizeIncreaseSpeed * Time.deltaTime;

                // Ensure currentPenSize does not exceed penSize
                if (currentPenSize > penSize)
                {
                    currentPenSize = penSize;
                }
            }
        }
    }

    // Called when dragging
    public void OnDrag(PointerEventData eventData)
    {
        if (!signaturePadInteractable)
        {
            return;
        }
        // Measured before Draw moves lastPosition to this point.
        if (lastPosition.HasValue)
        {
            totalStrokeLength += Vector2.Distance(lastPosition.Value, eventData.position);
        }
        Draw(eventData.position);
    }

    private float totalStrokeLength = 0f;
    private float currentPenSize;

    public bool HasSignature
    {
        get
        {
            // This needs over 30 units of accumulated drag; ClearSignature resets the length, and
            // a signature loaded by SetSignature counts as drawn.
            return totalStrokeLength > 30.0f;
        }
    }

    // Draw on texture
    void Draw(Vector2 position)
    {
        Vector2 localPos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(drawingArea, position, null, out localPos))
        {
            // Check if the localPos is within the drawing area bounds
            if (localPos.x < drawingArea.rect.xMin || localPos.x > drawingArea.rect.xMax ||
                localPos.y < drawingArea.rect.yMin || localPos.y > drawingArea.rect.yMax)
            {
                // Leaving lastPosition untouched means the next inside point is joined to the last
                // inside point.
                return;
            }

            // Offset from the rect's lower-left corner, scaled by texture size over rect size;
            // with equal sizes, local x = rect.x + 10 maps to pixel 10.
            int x = (int)((localPos.x - drawingArea.rect.x) * signatureTexture.width / drawingArea.rect.width);
            int y = (int)((localPos.y - drawingArea.rect.y) * signatureTexture.height / drawingArea.rect.height);

            // Draw a smooth line from the last position to the current position if lastPosition is not null
            if (lastPosition.HasValue)
            {
                Vector2 lastLocalPos = lastPosition.Value;
                int lastX = (int)((lastLocalPos.x - drawingArea.rect.x) * signatureTexture.width / drawingArea.rect.width);
                int lastY = (int)((lastLocalPos.y - drawingArea.rect.y) * signatureTexture.height / drawingArea.rect.height);
                DrawLine(lastX, lastY, x, y);
            }
            else
            {
                DrawDot(x, y);
            }

            // Update last position
            lastPosition = localPos;
        }

        // Update the texture and display it
        SetResetSignatureButton(true);
        // SetPixel only changes the CPU copy; Apply uploads it so the RawImage shows the new
        // pixels.
        signatureTexture.Apply();
        signatureImage.texture = signatureTexture;
    }

    void SetResetSignatureButton(bool showResetButton)
    {
        if (disableObjectOverDisablingInteractivtyOnReset)
        {
            resetSignature.gameObject.SetActive(showResetButton);
            return;
        }

        resetSignature.interactable = showResetButton;
    }

    void DrawDot(int x, int y)
    {
        // Stamps a filled disc of radius (int)(currentPenSize / 2); widths below 2 give a single
        // pixel.
        int halfSize = (int)(currentPenSize / 2);

        for (int dx = -halfSize; dx <= halfSize; dx++)
        {
            for (int dy = -halfSize; dy <= halfSize; dy++)
            {
                if (dx * dx + dy * dy <= halfSize * halfSize)
                {
                    signatureTexture.SetPixel(x + dx, y + dy, Color.black);
                }
            }
        }        
    }

    void DrawLine(int x1, int y1, int x2, int y2)
    {
        // Bresenham's line algorithm with variable pen size
        int dx = Mathf.Abs(x2 - x1);
        int dy = Mathf.Abs(y2 - y1);
        int sx = (x1 < x2) ? 1 : -1;
        int sy = (y1 < y2) ? 1 : -1;
        int err = dx - dy;

        while (true)
        {
            DrawDot(x1, y1);

            if (x1 == x2 && y1 == y2)
                break;

            int e2 = 2 * err;
            if (e2 > -dy)
            {
                err -= dy;
                x1 += sx;
            }
            if (e2 < dx)
            {
                err += dx;
                y1 += sy;
            }
        }
    }

    // Function to retrieve signature texture
    public byte[] GetSignature()
    {
        return signatureTexture.EncodeToPNG();
    }

    public void ClearSignature()
    {
        SetResetSignatureButton(false);
        totalStrokeLength = 0;

        if (signatureTexture)
        {
            signatureTexture.SetPixels32(clearColorsArray);
            signatureTexture.Apply();
            signatureImage.texture = signatureTexture;
        }
        Debug.Log("Singuatre cleared");
        
    }

    public void SetSignature(byte[] signatureBytes)
    {
        Debug.Log("Signature set " + (signatureBytes == null ? 0 : signatureBytes.Length));
        // Null or empty input keeps the current texture on screen.
        if(signatureBytes != null && signatureBytes.Length > 0)
        {
            // LoadImage resizes this 1x1 placeholder to the decoded image, which then replaces the
            // drawing texture.
            Texture2D tmpTex = new Texture2D(1, 1);
            tmpTex.LoadImage(signatureBytes);
            tmpTex.Apply();
            signatureTexture = tmpTex;
            totalStrokeLength = float.MaxValue;
            signatureImage.texture = signatureTexture;
            SetResetSignatureButton(true);

            return;
        }
        Debug.Log("Signature not set");

    }
}
