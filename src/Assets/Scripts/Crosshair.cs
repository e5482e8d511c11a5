/*
 * Draws a crosshair that follows the mouse and reacts when the Sniper's ray crosses targetMask.
 * DetectTargets only sets target values; Update eases the scale toward them with Slerp and spins
 * at the chosen speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    public LayerMask targetMask;
    public Image dot;
    public Color dotHighlightColor;
    Color originalDotColor;

    float crosshairScale;
    float dotScale;
    float rotateSpeed;

    void Start ()
    {
        Cursor.visible = false;
        originalDotColor = dot.color;
    }

    void Update ()
    {
        transform.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
        transform.localScale = Vector3.Slerp(transform.localScale, Vector3.one * crosshairScale, Time.deltaTime * 15);
        dot.transform.localScale = Vector3.Slerp(dot.transform.localScale, Vector3.one * dotScale, Time.deltaTime * 15);

        transform.position = Input.mousePosition;
    }

    public void DetectTargets (Ray ray)
    {
        // Raycasts up to 1000 units against targetMask only. On a hit the ring doubles, the dot
        // halves and the spin reverses to 80 degrees per second.
        if (Physics.Raycast(ray, 1000, targetMask))
        {
            dot.color = dotHighlightColor;
            crosshairScale = 2;
            dotScale = 0.5f;
            rotateSpeed = 80;
        }
        else
        {
            dot.color = originalDotColor;
            crosshairScale = 1;
            dotScale = 1;
            rotateSpeed = -40;
        }
    }
}
