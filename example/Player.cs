// The stand-in for the Unity player: it builds what the editor's scenes and Resources folder would hold
// (empty placeholders for the art), feeds typed input to the game and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Player
{
    /// <summary>
    /// Every citizen prefab is put on this layer, and the crosshair's mask is 1 &lt;&lt; 8 = 256,
    /// so the two must stay in step.
    /// </summary>
    public const int CitizenLayer = 8;
    /// <summary>
    /// Returned as help for an unknown command word or for arguments that fail to parse.
    /// </summary>
    const string Commands = "commands: key NAME, move X Y, click X Y, scroll D, type TEXT, submit, wait S";

    public static void Main(string[] args)
    {
        // Fixes the decimal separator to '.', so parsing "wait 0.5" and the numbers printed by
        // Screen do not depend on the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // A seed given as the first argument makes a run repeatable; without one the tick count is
        // used. A non-numeric argument makes int.Parse throw here.
        Boot(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Console.WriteLine(Screen());
        // Reads until end of input. Each line is echoed with "> " so the transcript pairs every
        // command with the screen that follows it.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Play(line));
        }
    }

    // Registers the scenes and the Resources, then opens scene 0.
    public static void Boot(int seed)
    {
        // Seeding comes before the Resources and the first scene, so any random draw made while
        // they are built comes from the seeded sequence.
        Random.InitState(seed);
        AddResources();
        Application.scenes[0] = MainMenuScene;
        Application.scenes[1] = TownScene;
        Application.LoadLevel(0);
        Application.RunFrame();
    }

    // Plays one command and returns what the screen shows after it.
    public static string Play(string command)
    {
        // Splits at the first space only, so "type Ann Lee" keeps "Ann Lee" whole as rest.
        string[] words = command.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        // Empty entries are dropped, so "move  10   20" still gives ["10", "20"].
        string[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var ui = UIManager.instance;
        // Read before the command runs. When UIManager.instance is null or destroyed, the
        // Object-to-bool conversion gives false and the field is never touched.
        bool nameFieldUp = ui && ui.usernameUI.gameObject.activeInHierarchy;
        // Every accepted command advances at least one frame, so its input is seen by the game.
        int frames = 1;
        try
        {
            switch (words[0])
            {
                case "key":
                    // Case is ignored, so "key space" gives KeyCode.Space. An unknown or empty
                    // name throws ArgumentException before anything is added.
                    Input.keysDown.Add(Enum.Parse<KeyCode>(rest, true));
                    break;
                case "move":
                case "click":
                    Input.mousePosition = new Vector3(float.Parse(numbers[0]), float.Parse(numbers[1]), 0);
                    // Only "click" presses the button, so a "move" also clears a press left over
                    // from an earlier command.
                    Input.leftButtonDown = words[0] == "click";
                    break;
                case "scroll":
                    Input.scrollWheel = float.Parse(numbers[0]);
                    break;
                case "type":
                    // Replaces the whole field text; there is no appending.
                    if (nameFieldUp) ui.usernameUI.text = rest;
                    break;
                case "submit":
                    if (nameFieldUp) GameManager.instance.NewBestUsername();
                    break;
                case "wait":
                    // Frames last 0.02 s each, so "wait 1" runs 50 frames. "wait 0.01" gives 0.5,
                    // which Math.Round takes to even, 0, so no frame runs; a negative wait also
                    // runs none.
                    frames = (int)Math.Round(float.Parse(numbers[0]) / 0.02f);
                    break;
                default:
                    // An empty line lands here too, since its first word is "".
                    return Commands;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            // Covers a bad number, a bad key name or a missing argument. Every throw comes before
            // any Input field or frames is assigned, and no frame runs, so the game is left as it
            // was.
            return Commands;
        }
        for (int i = 0; i < frames; i++) Application.RunFrame();
        return Screen();
    }

    public static string Screen()
    {
        // Scene 0 gets fixed text, because the town's UI objects are only built by TownScene.
        if (Application.loadedLevel == 0) return "main menu: press any key to start";
        var ui = UIManager.instance;
        // Panels are checked by their own active flag, not the hierarchy, and are listed in this
        // fixed order. The curtain is shown with its Animator state instead of its name.
        var panels = new[] { ui.gameUI, ui.pauseUI, ui.gameoverUI, ui.blackCurtain, ui.hurtIndicator }.Where(p => p.activeSelf)
            .Select(p => p == ui.blackCurtain ? "curtain " + p.GetComponent<Animator>().state : p.name);
        var s = new StringBuilder("town, panels: " + string.Join(", ", panels) + "\n");
        // The HUD labels are printed whether or not the game panel is active.
        s.AppendLine($"time {ui.timeUI.text}  score {ui.scoreUI.text}  {ui.levelUI.text}  best {ui.hiscoreUI.text}  {ui.tipUI.text}");
        if (ui.gameoverUI.activeSelf)
        {
            s.AppendLine($"game over: score {ui.gameoverScoreUI.text}  {ui.gameoverLevelUI.text}  best {ui.gameoverHiscoreUI.text}  "
                + (ui.newBestGameoverUI.activeSelf ? $"new best! your name: [{ui.usernameUI.text}] {ui.usernameUI.GetComponent<Animator>().state}" : "press any key"));
        }
        var crosshair = Object.FindObjectOfType<Crosshair>();
        // The crosshair's transform position is printed as it stands, while citizens below go
        // through WorldToScreenPoint. It counts as highlighted only when the dot colour equals
        // dotHighlightColor exactly.
        s.AppendLine($"crosshair at {Pixel(crosshair.transform.position)}{(crosshair.dot.color.Equals(crosshair.dotHighlightColor) ? ", highlighted" : "")}");
        s.Append($"view {Object.FindObjectOfType<CameraController>().transform.eulerAngles.y:0} degrees, zoom {Camera.main.orthographicSize:0.00}");
        foreach (var c in Object.FindObjectsOfType<Citizen>())
        {
            // A disabled collider is checked before panic, so a dead citizen in the panic state
            // shows only " dead".
            string state = !c.GetComponent<BoxCollider>().enabled ? " dead" : c.curCitizenState == Citizen.CitizenState.Panic ? " panicking" : "";
            s.Append($"\n  {(c.curCitizenType == Citizen.CitizenType.Dog ? "dog" : "human")} at {Pixel(Camera.main.WorldToScreenPoint(c.transform.position))}{state}");
        }
        return s.ToString();
    }

    /// <summary>
    /// Rounds each coordinate to a whole number: (12.6, -3.4, 5) prints as "(13, -3)", and z is
    /// dropped.
    /// </summary>
    static string Pixel(Vector3 p) { return $"({p.x:0}, {p.y:0})"; }

    /// <summary>
    /// The parent is set before the active flag, and objects start active unless told otherwise.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component, new() { return Make(name, parent).AddComponent<T>(); }

    /// <summary>
    /// Labels start empty unless given text; the high-score labels are given "-".
    /// </summary>
    static Text Label(GameObject panel, string text = "")
    {
        var label = Make<Text>("Text", panel.transform);
        label.text = text;
        return label;
    }

    static void MainMenuScene()
    {
        // The tag is what lets Camera.main find this camera.
        Make<Camera>("Main Camera").tag = "MainCamera";
        Make<MainMenu>("Main Menu");
    }

    static void TownScene()
    {
        var rig = Make<CameraController>("Camera Rig");
        // As a child of the rig, the camera follows the rig's turns. From y = 10 it looks straight
        // down through its 90° pitch.
        var camera = Make<Camera>("Main Camera", rig.transform);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 10, 0);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);
        camera.orthographicSize = 1.2f;
        camera.gameObject.AddComponent<CameraShake>();

        // The walkable bounds of -2 to 2 on x and z match the 4 × 4 ground box centred on the
        // origin, whose top lies at y = -0.04 + 0.05 = 0.01.
        NavMesh.xMin = NavMesh.zMin = -2;
        NavMesh.xMax = NavMesh.zMax = 2;
        var ground = Make<BoxCollider>("Ground");
        ground.center = new Vector3(0, -0.04f, 0);
        ground.size = new Vector3(4, 0.1f, 4);

        Make<Highscores>("Highscores");
        // The game manager gets six lights, named "Light 1" to "Light 6".
        Make<GameManager>("Game Manager").lights = Enumerable.Range(1, 6).Select(i => Make<Light>("Light " + i)).ToArray();

        var ui = Make<UIManager>("UI Manager");
        ui.gameUI = Make("game");
        ui.timeUI = Label(ui.gameUI);
        ui.scoreUI = Label(ui.gameUI);
        ui.levelUI = Label(ui.gameUI);
        ui.hiscoreUI = Label(ui.gameUI, "-");
        ui.tipUI = Label(ui.gameUI);
        ui.tips = new[]
        {
            "The shapeshifter changes shape when nobody is watching.",
            "Every innocent shot costs 10 seconds.",
            "A shot makes the whole town panic.",
            "A and D turn the view, the wheel zooms.",
        };
        // Pause, game over, curtain and hurt start hidden. "new best" and "normal" are children of
        // the game-over panel, so neither is active in the hierarchy until that panel is.
        ui.pauseUI = Make("pause", null, false);
        ui.gameoverUI = Make("game over", null, false);
        ui.gameoverScoreUI = Label(ui.gameoverUI);
        ui.gameoverLevelUI = Label(ui.gameoverUI);
        ui.gameoverHiscoreUI = Label(ui.gameoverUI, "-");
        ui.newBestGameoverUI = Make("new best", ui.gameoverUI.transform);
        ui.usernameUI = Make<InputField>("Name", ui.newBestGameoverUI.transform);
        // This Animator's state is printed beside the typed name on the game-over line.
        ui.usernameUI.gameObject.AddComponent<Animator>();
        ui.normalGameoverUI = Make("normal", ui.gameoverUI.transform);
        ui.blackCurtain = Make("curtain", null, false);
        ui.blackCurtain.AddComponent<Animator>();
        ui.hurtIndicator = Make("hurt", null, false);

        var sniper = Make<Sniper>("Sniper");
        sniper.sniperCam = camera;
        sniper.gunshotSFX = sniper.gameObject.AddComponent<AudioSource>();
        sniper.crosshair = Make<Crosshair>("Crosshair");
        sniper.crosshair.dot = Make<Image>("Dot", sniper.crosshair.transform);
        // 1 << 8 = 256 selects only the citizen layer.
        sniper.crosshair.targetMask = 1 << CitizenLayer;
        sniper.crosshair.dotHighlightColor = Color.red;
    }

    static void AddResources()
    {
        // Registers the citizen prefabs under Prefabs/Citizens/Human, Dog and ShapeShifter.
        AddCitizen<Citizen>("Human").curCitizenType = Citizen.CitizenType.Human;
        AddCitizen<Citizen>("Dog").curCitizenType = Citizen.CitizenType.Dog;
        AddCitizen<ShapeShifter>("ShapeShifter");
        // Registers one human body per ModelType value, each with a Body and a Head Top renderer.
        foreach (var type in Enum.GetValues<ModelSetter.ModelType>())
        {
            var setter = Make<ModelSetter>("Human " + type);
            setter.gameObject.AddComponent<Animator>();
            setter.modelType = type;
            setter.body = Make<Renderer>("Body", setter.transform).gameObject;
            setter.headTop = Make<Renderer>("Head Top", setter.transform).gameObject;
            Resources.Add("Prefabs/Models/HumanBodies/" + type, setter.gameObject);
        }
        for (int i = 1; i <= 2; i++) Resources.Add("Prefabs/Models/DogBodies/Dog" + i, Make<Animator>("Dog " + i).gameObject);
        // Five sets of three give 15 materials, such as Materials/AfroVar/AfroVar2.
        foreach (string set in new[] { "HumanBodyVar", "AfroVar", "StandardVar", "BrushupVar", "HatVar" })
        {
            for (int i = 1; i <= 3; i++) Resources.Add("Materials/" + set + "/" + set + i, new Material(set + i));
        }
        Resources.Add("Prefabs/DeathBloodParticle", Make("Death Blood Particle"));
    }

    static T AddCitizen<T>(string name) where T : Citizen, new()
    {
        var citizen = Make<T>(name);
        citizen.gameObject.layer = CitizenLayer;
        citizen.gameObject.AddComponent<NavMeshAgent>().speed = 0.2f;
        var box = citizen.gameObject.AddComponent<BoxCollider>();
        // A centre of 0.08 with a height of 0.16 puts the bottom of the box at y = 0.
        box.center = new Vector3(0, 0.08f, 0);
        box.size = new Vector3(0.15f, 0.16f, 0.15f);
        citizen.model = Make("Model", citizen.transform);
        // The panic indicator starts hidden.
        citizen.panicIndicator = Make("Panic Indicator", citizen.transform, false);
        Resources.Add("Prefabs/Citizens/" + name, citizen.gameObject);
        return citizen;
    }
}
