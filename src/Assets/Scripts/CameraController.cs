/*
 * Turns the camera in 90-degree yaw steps on A/D or the arrow keys, and zooms it with the scroll
 * wheel. Update runs in two phases that share yAngle, toLeft and canChangeAngle. While
 * canChangeAngle is set and the game is running, it reads a key and records the new target.
 * Otherwise it eases the rotation toward that target and reopens input once within a degree of it.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private const int UP = 1;
    private const int DOWN = 2;
    private const int LEFT = 3;
    private const int RIGHT = 4;

    int dir;
    /// <summary>
    /// Target yaw in degrees. It is kept non-negative but can grow past 360 when turning with A, so
    /// readers take it modulo 360.
    /// </summary>
    private float yAngle;
    private float y;
    private bool canChangeAngle = true;
    private bool toLeft;

    private void Update()
    {
        if (canChangeAngle && !GameManager.instance.gameover)
        {
            if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                yAngle -= 90.0f;
                canChangeAngle = false;
                toLeft = true;
            }
            else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                yAngle += 90.0f;
                canChangeAngle = false;
                toLeft = false;
            }

            // Turning right from 0 gives -90, which is stored as 270.
            if (yAngle < 0)
            {
                yAngle += 360;
            }

            // MoveTowards interpolates each Euler component linearly, so going from 0 to 270 would
            // sweep the long way; snapping to 359 first makes it an 89-degree turn. The opposite
            // snap sets yaw to 1 degree.
            if (toLeft && transform.eulerAngles.y % 360 < 2)
            {
                transform.eulerAngles = Vector3.up * 359;
            }
            else if (!toLeft && transform.eulerAngles.y % 360 > 358)
            {
                transform.eulerAngles = Vector3.up;
            }
        }
        else
        {
            float target = yAngle % 360;

            // Pressing A at 270 gives yAngle 360, so target 0, and MoveTowards would run downward
            // through 180. Aiming at 359 keeps the yaw rising, and the under-1-degree check then
            // ends the turn there.
            if (target == 0 && !toLeft) target = 359;

            Debug.Log(target);

            transform.eulerAngles = Vector3.MoveTowards(transform.eulerAngles, Vector3.up * target, 180 * Time.deltaTime);

            if (Mathf.Abs(target - transform.eulerAngles.y) < 1.0f)
            {
                canChangeAngle = true;
            }
        }

        // Scrolling back widens field of view and orthographic size within their caps and
        // recentres the camera at the origin; scrolling forward narrows both.
        if (Input.GetAxis("Mouse ScrollWheel") < 0) // back
        {
            if (Camera.main.fieldOfView <= 125)
                Camera.main.fieldOfView += 2;
            if (Camera.main.orthographicSize <= 1.15f)
                Camera.main.orthographicSize += 0.05f;

            transform.position = Vector3.zero;
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0) // forwards
        {
            if (Camera.main.fieldOfView > 2)
                Camera.main.fieldOfView -= 2;
            if (Camera.main.orthographicSize >= 0.3f)
                Camera.main.orthographicSize -= 0.05f;
        }
    }
}
