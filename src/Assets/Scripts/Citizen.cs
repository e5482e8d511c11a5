/*
 * Drives a wandering townsperson, human or dog, on a NavMeshAgent through an Idle, Walk and Panic
 * state machine run in FixedUpdate. Start hooks Panic to the Sniper's shot event, tags the object
 * as a normal citizen and swaps in a random body model for its type. Walking picks reachable
 * random points, idling waits a random time, and a shot sends each subscriber into short fast hops
 * for three seconds. KillThis freezes the state machine and plays the death animation. SetHuman
 * and SetDog rebuild the model and must refresh the animator, because the old one is destroyed
 * along with it.
 */
using UnityEngine;

public class Citizen : MonoBehaviour
{
    public enum CitizenState { Idle, Walk, Panic };
    public enum CitizenType { Human, Dog };

    /// <summary>
    /// Set only by KillThis. Once true, FixedUpdate stops right after updating the indicator.
    /// </summary>
    private bool dead;

    protected float minIdleTime = 2f, maxIdleTime = 10f;
    /// <summary>
    /// idleTime is the random wait in seconds chosen on arrival; idleStartTime is when that wait
    /// began.
    /// </summary>
    protected float idleTime, idleStartTime;
    protected Vector3 targetPos;
    /// <summary>
    /// False forces the Walk and Panic branches to choose and send a new destination on their next
    /// tick.
    /// </summary>
    protected bool hasTargetPos;

    public CitizenType curCitizenType;
    public CitizenState curCitizenState;

    public GameObject model;
    protected Animator animator;

    private NavMeshAgent navMeshAgent;

    /// <summary>
    /// Time.time of the last shot. Panic lasts 3 seconds from this moment.
    /// </summary>
    private float panicTime;
    public GameObject panicIndicator;

    protected virtual void Start()
    {
        // Subscribing here lets one Sniper.OnShoot raise panic in every citizen.
        // GameManager.SetLevel removes the handler before it destroys the citizen.
        FindObjectOfType<Sniper>().OnShoot += Panic;

        navMeshAgent = GetComponent<NavMeshAgent>();

        transform.tag = "NormalCitizen";

        if (curCitizenType == CitizenType.Human)
        {
            SetHuman();
        }
        else
        {
            SetDog();
        }

        curCitizenState = CitizenState.Walk;

        animator = model.GetComponent<Animator>();
    }

    public void Panic()
    {
        curCitizenState = CitizenState.Panic;
        panicTime = Time.time;

        // Dropping the target makes the Panic branch pick a nearby point at once, instead of
        // finishing the current walk.
        hasTargetPos = false;

        if (panicIndicator) panicIndicator.SetActive(true);
    }

    public void KillThis()
    {
        dead = true;
        // Destroying the indicator makes the FixedUpdate check on it false from then on.
        Destroy(panicIndicator);
        curCitizenState = CitizenState.Idle;
        animator.speed = 1;
        animator.Play("Death");
        // With the collider off, later raycasts pass through the body.
        GetComponent<BoxCollider>().enabled = false;
        navMeshAgent.Stop();
    }

    private void FixedUpdate()
    {
        // Runs before the dead check, so it still applies to dead citizens. The indicator sits
        // higher over humans than over dogs and turns to face the camera.
        if (panicIndicator)
        {
            panicIndicator.transform.localPosition = curCitizenType == CitizenType.Dog ? new Vector3(0, 0.1f, 0) : new Vector3(0, 0.17f, 0);
            panicIndicator.transform.LookAt(Camera.main.transform);
        }

        if (dead)
        {
            return;
        }

        switch (curCitizenState)
        {
            case CitizenState.Idle:
                animator.SetInteger("AnimIndex", 0);
                if (Time.time - idleStartTime > idleTime)
                {
                    curCitizenState = CitizenState.Walk;
                }
                break;

            case CitizenState.Walk:
                animator.SetInteger("AnimIndex", 1);

                if (!hasTargetPos)
                {
                    // Keeps drawing points in the 4 by 4 square around the origin until
                    // CalculatePath accepts a path from here.
                    var path = new NavMeshPath();
                    do
                    {
                        targetPos = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
                    } while (!NavMesh.CalculatePath(transform.position, targetPos, NavMesh.AllAreas, path));

                    hasTargetPos = true;
                    navMeshAgent.SetDestination(targetPos);
                }

                // Being within 0.2 units counts as arrival; the citizen then idles for 2 to 10
                // seconds.
                if (Vector3.Distance(transform.position, targetPos) < 0.2f)
                {
                    hasTargetPos = false;
                    curCitizenState = CitizenState.Idle;

                    idleTime = Random.Range(minIdleTime, maxIdleTime);
                    idleStartTime = Time.time;
                }
                break;

            case CitizenState.Panic:
                // Panic runs the agent at 0.5 and the animation at five times speed. After 3
                // seconds both drop back to walking values, and the citizen randomly idles or
                // walks.
                navMeshAgent.speed = 0.5f;
                animator.speed = 5;

                if (Time.time - panicTime > 3f)
                {
                    navMeshAgent.speed = 0.2f;
                    animator.speed = 1;
                    hasTargetPos = false;
                    curCitizenState = Random.Range(0, 2) == 0 ? CitizenState.Idle : CitizenState.Walk;
                    panicIndicator.SetActive(false);
                }
                animator.SetInteger("AnimIndex", 1);

                if (!hasTargetPos)
                {
                    // Hops to a point up to 0.4 units away in x and z, taken from two components
                    // of a random unit vector.
                    targetPos = new Vector3(transform.position.x + Random.onUnitSphere.x * 0.4f, 0,
                                            transform.position.z + Random.onUnitSphere.z * 0.4f);
                    hasTargetPos = true;
                    navMeshAgent.SetDestination(targetPos);
                }

                if (Vector3.Distance(transform.position, targetPos) < 0.2f)
                {
                    hasTargetPos = false;
                }
                break;
        }
    }

    protected void SetHuman()
    {
        // The new body spawns where the old one stood.
        Vector3 curModelPos = model.transform.position;

        if (model != null)
        {
            Destroy(model);
        }

        // Picks a random body prefab and body material, then a head-top material from the array
        // that matches the model's hairstyle type.
        model = Instantiate(GameManager.instance.humanBodyPrefab[Random.Range(0, GameManager.instance.humanBodyPrefab.Length)], curModelPos, Quaternion.identity) as GameObject;
        model.transform.SetParent(transform);
        var setter = model.GetComponent<ModelSetter>();
        setter.body.GetComponent<Renderer>().material = GameManager.instance.humanBodyVar[Random.Range(0, GameManager.instance.humanBodyVar.Length)];

        switch (setter.modelType)
        {
            case ModelSetter.ModelType.Afro:
                setter.headTop.GetComponent<Renderer>().material = GameManager.instance.afroVar[Random.Range(0, GameManager.instance.afroVar.Length)];
                break;
            case ModelSetter.ModelType.Brushup:
                setter.headTop.GetComponent<Renderer>().material = GameManager.instance.brushupVar[Random.Range(0, GameManager.instance.brushupVar.Length)];
                break;
            case ModelSetter.ModelType.Standard:
                setter.headTop.GetComponent<Renderer>().material = GameManager.instance.standardVar[Random.Range(0, GameManager.instance.standardVar.Length)];
                break;
            case ModelSetter.ModelType.Hat:
                setter.headTop.GetComponent<Renderer>().material = GameManager.instance.hatVar[Random.Range(0, GameManager.instance.hatVar.Length)];
                break;
        }

        // The animator must come from the new model, since the old one went with Destroy.
        animator = model.GetComponent<Animator>();
    }

    protected void SetDog()
    {
        // Same swap as SetHuman, but with a dog body and no material changes.
        Vector3 curModelPos = model.transform.position;

        if (model != null)
        {
            Destroy(model);
        }

        model = Instantiate(GameManager.instance.dogBodyPrefab[Random.Range(0, GameManager.instance.dogBodyPrefab.Length)], curModelPos, Quaternion.identity) as GameObject;
        model.transform.SetParent(transform);

        animator = model.GetComponent<Animator>();
    }
}
