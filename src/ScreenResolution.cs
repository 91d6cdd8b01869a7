using UnityEngine;

public class ScreenResolution : MonoBehaviour 
{
    public void GetResolution()
    {
        // Logs height before width, at error level.
        Debug.LogError(Screen.height.ToString()+" "+Screen.width.ToString());
    }
}
