using UnityEngine;

public class GetScreenDimensions : MonoBehaviour
{
    /// <summary>
    /// Logs height then width; meant to be called from a UI event.
    /// </summary>
    public void ScreenDimensions()
    {
        Debug.Log(Screen.height + " " + Screen.width);
    }
}
