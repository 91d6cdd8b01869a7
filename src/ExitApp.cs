/*
 * Checks every frame and quits the application when Escape is pressed.
 */
using UnityEngine;

public class ExitApp : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            print("Quit app");
        }
    }
}
