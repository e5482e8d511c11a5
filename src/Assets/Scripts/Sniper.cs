/*
 * Handles aiming and firing. Each frame while play runs, it casts from sniperCam through the mouse
 * to the ground plane and checks what lies in between. A click kills a citizen and applies a
 * penalty or reward, starts a one-second cooldown and raises OnShoot so subscribed citizens panic.
 * The crosshair is updated from the same ray.
 */
using UnityEngine;

public class Sniper : MonoBehaviour
{
    public event System.Action OnShoot;

    bool canShoot = true;

    GameObject bloodParticlePrefab;
    public Camera sniperCam;
    Transform prevRayHit;
    public Crosshair crosshair;
    public AudioSource gunshotSFX;

    void Start ()
    {
        bloodParticlePrefab = Resources.Load<GameObject>("Prefabs/DeathBloodParticle");
    }

    void EnableShooting ()
    {
        canShoot = true;
    }

    void Update()
    {
        if (!GameManager.instance.gameover && !GameManager.instance.paused)
        {
            var ray = sniperCam.ScreenPointToRay(Input.mousePosition);
            var groundPlane = new Plane(Vector3.up, Vector3.zero);
            float rayDistance;

            if (groundPlane.Raycast(ray, out rayDistance))
            {
                var lookToward = ray.GetPoint(rayDistance);
                Debug.DrawLine(ray.origin, lookToward, Color.red);


                RaycastHit hit;
                // Limiting the physics ray to the ground distance means only objects above the
                // ground point count. With no hit, nothing below runs, including the crosshair
                // update.
                if (Physics.Raycast(ray, out hit, rayDistance))
                {
                    if (canShoot && Input.GetMouseButtonDown(0))
                    {
                        if (hit.transform.tag == "NormalCitizen" || hit.transform.tag == "ShapeShifter")
                        {
                            hit.transform.GetComponent<Citizen>().KillThis();
                            GameObject blood = Instantiate(bloodParticlePrefab, hit.point, Quaternion.FromToRotation(Vector3.forward, transform.forward * -1)) as GameObject;
                            Destroy(blood, 2);

                            // A wrong kill shakes the camera, flashes the hurt overlay and costs
                            // 10 seconds. The shape shifter instead adds the remaining time as
                            // score and starts the next level.
                            if (hit.transform.tag == "NormalCitizen")
                            {
                                Camera.main.GetComponent<CameraShake>().Shake(0.02f, 0.005f);
                                UIManager.instance.Hurt();
                                GameManager.instance.timeLeft -= 10f;
                            }
                            else
                            {
                                GameManager.instance.AddScore();
                                GameManager.instance.NextLevelTransition();
                            }
                        }

                        // The shot sound, cooldown and panic event happen whether or not a citizen
                        // was hit; Invoke re-enables shooting after 1 s.
                        gunshotSFX.Play();
                        canShoot = false;
                        Invoke("EnableShooting", 1f);

                        if (OnShoot != null)
                            OnShoot();
                    }

                    crosshair.DetectTargets(ray);
                    prevRayHit = hit.transform;
                }   
            }    
        }
    }
}
