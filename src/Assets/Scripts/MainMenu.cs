/*
 * Loads scene 1 on any key, with normal time scale forced.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    void Update ()
    {
        Time.timeScale = 1;
        if (Input.anyKeyDown)
        {
            Application.LoadLevel(1);
        }
    }
}
