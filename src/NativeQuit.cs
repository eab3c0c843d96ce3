using UnityEngine;

public class NativeQuit : MonoBehaviour
{
    /// <summary>
    /// Polled every frame; Application.Quit has no effect inside the Editor.
    /// </summary>
    void Update()
    {
        // Check if the Escape key is pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Quit the application
            Application.Quit();
        }
    }
}
