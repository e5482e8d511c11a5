/*
 * Runs the game loop: it loads citizen and model assets from Resources, builds each level, counts
 * down the timer and switches between the pause, play and game-over screens. Other scripts reach
 * it through the lazily found instance. A level change runs NextLevelTransition, then SetLevel a
 * second later, then ShowLevelTransition and DisableCurtain, chained through Invoke. At game over,
 * newBest and once decide whether the score is saved automatically or waits for a name before the
 * scene reloads; once is also set by Highscores.AddNewHighscore.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    /// <summary>
    /// Looks the object up on first use and caches it, so later calls return the cached reference.
    /// </summary>
    public static GameManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameManager>();
            }

            return _instance;
        }
    }

    public int level;
    public int population = 10;

    [HideInInspector]
    public GameObject dogPrefab;
    [HideInInspector]
    public GameObject humanPrefab;
    [HideInInspector]
    public GameObject shapeShifterPrefab;

    [HideInInspector]
    public GameObject[] dogBodyPrefab;
    [HideInInspector]
    public GameObject[] humanBodyPrefab;

    [HideInInspector]
    public Material[] humanBodyVar;
    [HideInInspector]
    public Material[] afroVar;
    [HideInInspector]
    public Material[] standardVar;
    [HideInInspector]
    public Material[] brushupVar;
    [HideInInspector]
    public Material[] hatVar;

    [HideInInspector]
    public float timeLeft = 60;
    [HideInInspector]
    public float score;
    public bool gameover;
    public bool paused;
    public bool once;

    public bool newBest;

    public Light[] lights;

    void Start()
    {
        // Paths are relative to a Resources folder. The LoadAll arrays supply the random choices
        // Citizen makes.
        dogPrefab = Resources.Load<GameObject>("Prefabs/Citizens/Dog");
        humanPrefab = Resources.Load<GameObject>("Prefabs/Citizens/Human");
        shapeShifterPrefab = Resources.Load<GameObject>("Prefabs/Citizens/ShapeShifter");

        dogBodyPrefab = Resources.LoadAll<GameObject>("Prefabs/Models/DogBodies");
        humanBodyPrefab = Resources.LoadAll<GameObject>("Prefabs/Models/HumanBodies");

        humanBodyVar = Resources.LoadAll<Material>("Materials/HumanBodyVar");
        afroVar = Resources.LoadAll<Material>("Materials/AfroVar");
        standardVar = Resources.LoadAll<Material>("Materials/StandardVar");
        brushupVar = Resources.LoadAll<Material>("Materials/BrushupVar");
        hatVar = Resources.LoadAll<Material>("Materials/HatVar");

        // Starts level 1 behind the closing curtain.
        NextLevelTransition();
    }

    void Update()
    {
        // Pausing sets timeScale to 0, which also freezes the timer below because deltaTime
        // becomes 0.
        if (paused) 
        {
            UIManager.instance.gameUI.SetActive(false); 
            UIManager.instance.gameoverUI.SetActive(false); 
            UIManager.instance.pauseUI.SetActive(true);
            Time.timeScale = 0;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape only clears the flag; the play branch restores timeScale on the next
                // frame.
                paused = false;
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                paused = false;
                Time.timeScale = 1;
                // Space leaves for scene 0 with time restored, so the next scene does not start
                // frozen.
                Application.LoadLevel(0);
            }
        }
        else if (!gameover)
        {
            UIManager.instance.gameUI.SetActive(true);
            UIManager.instance.gameoverUI.SetActive(false);
            UIManager.instance.pauseUI.SetActive(false);
            Time.timeScale = 1;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                paused = true;
            }
        }

        if (gameover)
        {
            // newBest is set when the loaded list is empty or the score beats entry 0, the highest
            // because entries are saved sorted. A null list sets once, which skips both saves.
            if (Highscores.instance.highscoresList != null)
            {
                if (Highscores.instance.highscoresList.Length == 0 || score > Highscores.instance.highscoresList[0].score) newBest = true;
            }
            else once = true;

            UIManager.instance.newBestGameoverUI.SetActive(newBest);
            UIManager.instance.normalGameoverUI.SetActive(!newBest);

            // Without a new best, the score is saved under a fixed name with no entry limit.
            // AddNewHighscore then sets once, so this runs a single time.
            if (!once && !newBest) Highscores.instance.AddNewHighscore ("Mr Loser", (int)score, int.MaxValue);

            // With a new best, the scene reloads only after NewBestUsername has saved and set
            // once; otherwise any key reloads it.
            if (newBest)
            {
                if (once) Application.LoadLevel(1);
            }
            else if (Input.anyKeyDown)
            {
                Application.LoadLevel(1);    
            }

            UIManager.instance.gameUI.SetActive(false);
            UIManager.instance.gameoverUI.SetActive(true);
            UIManager.instance.pauseUI.SetActive(false);
        }

        // Counts down in every state, then clamps at zero and flags game over.
        timeLeft -= Time.deltaTime;

        if (timeLeft <= 0.0f)
        {
            timeLeft = 0.0f;
            gameover = true;
        }
    }

    public void NewBestUsername ()
    {
        // An empty name plays a prompt animation instead of saving.
        if (UIManager.instance.usernameUI.text == string.Empty)
        {
            UIManager.instance.usernameUI.GetComponent<Animator>().Play("namehere");
        }
        else
        {     
            // Keeps at most 5000 entries; the once flag this sets triggers the reload in Update.
            Highscores.instance.AddNewHighscore (UIManager.instance.usernameUI.text, (int)score, 5000);
        }
    }

    public void AddScore()
    {
        // Remaining seconds become points, so 23.5 s left adds 23.5.
        score += timeLeft;
    }

    public void NextLevelTransition()
    {
        UIManager.instance.blackCurtain.SetActive(true);
        UIManager.instance.blackCurtain.GetComponent<Animator>().Play("Close");
        // Invoke uses scaled time, so SetLevel waits one second while the curtain closes.
        Invoke("SetLevel", 1);
    }

    private void ShowLevelTransition()
    {
        UIManager.instance.blackCurtain.GetComponent<Animator>().Play("Open");
        Invoke("DisableCurtain", 1);
    }

    private void DisableCurtain()
    {
        UIManager.instance.blackCurtain.SetActive(false);
    }

    public void SetLevel()
    {
        // Removes each handler before destroying the citizen, so the Sniper event stops calling
        // it.
        Citizen[] lastCitizens = FindObjectsOfType<Citizen>();
        foreach (Citizen lastCitizen in lastCitizens)
        {
            FindObjectOfType<Sniper>().OnShoot -= lastCitizen.Panic;
            Destroy(lastCitizen.gameObject);
        }

        // Time is based on the level before the increment: level 0 gives 60 s and becomes level 1,
        // and level 4 gives 80 s.
        timeLeft = 60 + level * 5;
        level++;

        // Population resets to 10 every tenth level; otherwise it grows by integer math. Level 1
        // turns 10 into 10*10/8 = 12, level 2 gives 15, and level 11 turns 10 into 11*10/8 = 13.
        if (level % 10 == 0)
        {
            population = 10;
        }
        else
        {
            population = (10 + level / 10) * population / 8;
        }
            

        var createdCitizens = new GameObject[population];

        // Slot 0 always holds the single shape shifter. Its shift timing scales with level, and
        // its starting form is a coin flip.
        createdCitizens[0] = Instantiate(shapeShifterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        var shiftScript = createdCitizens[0].GetComponent<ShapeShifter>();
        shiftScript.intelligence = level;
        shiftScript.curCitizenType = Random.Range(0, 2) == 0 ? Citizen.CitizenType.Dog : Citizen.CitizenType.Human;

        // Humans are capped at four fifths of the population, for example 9 of 12. After that,
        // every remaining slot becomes a dog.
        int humansCreated = 0;
        for (int i = 1; i < population; i++)
        {
            int r = Random.Range(0, 2);
            if (humansCreated < population * 4 / 5)
            {
                if (r == 1)
                {
                    humansCreated++;
                }
            }
            else
            {
                r = 0;
            }

            createdCitizens[i] = Instantiate(r == 0 ? dogPrefab : humanPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        }

        foreach (GameObject citizen in createdCitizens)
        {
            // Each citizen, shape shifter included, moves to the navmesh point nearest a random
            // spot in the 4 by 4 area, searched within radius 2 on area mask 1.
            Vector3 tempSpawnPosition = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));
            NavMeshHit nearestPoint;
            NavMesh.SamplePosition(tempSpawnPosition, out nearestPoint, 2, 1);
            citizen.transform.position = nearestPoint.position;
        }

        // Each level turns off the next pair of lights: level 1 dims indices 0 and 1, level 3 dims
        // 4 and 5. Once level*2 exceeds the array length, nothing more changes.
        if (level * 2 <= lights.Length)
        {
            lights[level * 2 - 2].intensity = 0;
            lights[level * 2 - 1].intensity = 0;
        }

        ShowLevelTransition();
    }
}
