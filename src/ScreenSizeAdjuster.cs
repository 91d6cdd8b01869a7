using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Also runs in edit mode, so buffers update in the editor.
/// </summary>
[ExecuteInEditMode, RequireComponent(typeof(HorizontalLayoutGroup))]
public class ScreenSizeAdjuster : MonoBehaviour
{
    public LayoutElement leftBuffer; 
    public LayoutElement rightBuffer;
    public float landscapeBufferFlex;
    public float portraitBufferFlex;

    void Update()
    {
        if(leftBuffer && rightBuffer)
            Adjust();
    }

    void Adjust()
    {

        float ratio = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
        
        Debug.Log(ratio);
        // Only ratios above 1 use the landscape value; a square view uses portrait.
        float bufferWidth = ratio > 1 ? landscapeBufferFlex : portraitBufferFlex;
        Debug.Log("!"+ratio.ToString());
        leftBuffer.flexibleWidth = bufferWidth;
        rightBuffer.flexibleWidth = bufferWidth;
    }    
}
