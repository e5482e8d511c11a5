// A plain stand-in for the Unity engine, written for this game's scripts: the frame loop, time, input, scenes and resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public static class Application
{
    class Timer { public Object owner; public double at; public Action run; }

    public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
    public static int loadedLevel { get; private set; } = -1;
    static int levelToLoad = -1;
    static readonly List<Timer> timers = new List<Timer>();
    internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();

    public static void LoadLevel(int index) { levelToLoad = index; }

    internal static void Schedule(Object owner, double at, Action run) { timers.Add(new Timer { owner = owner, at = at, run = run }); }

    // One frame of 0.02 s of game time, scaled by Time.timeScale, with one fixed step unless the time stands still.
    public static void RunFrame()
    {
        // Every frame here lasts exactly 0.02 s of game time before scaling, while Unity measures
        // the real time since the last frame.
        Time.deltaTime = 0.02f * Time.timeScale;
        Time.now += Time.deltaTime;
        var behaviours = GameObject.all.ToArray().SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
        foreach (var b in behaviours.Where(b => b.running && !b.started))
        {
            b.started = true;
            b.Send("Start");
        }
        if (Time.timeScale > 0) foreach (var b in behaviours.Where(b => b.running && b.started)) b.Send("FixedUpdate");
        foreach (var b in behaviours.Where(b => b.running && b.started)) b.Send("Update");
        foreach (var t in timers.Where(t => t.at <= Time.now).ToArray())
        {
            timers.Remove(t);
            if (t.owner) t.run();
        }
        foreach (var d in destroys.Where(d => d.Value <= Time.now).ToArray())
        {
            destroys.Remove(d);
            d.Key.Kill();
        }
        if (levelToLoad >= 0)
        {
            foreach (var g in GameObject.all.ToArray()) g.Kill();
            timers.Clear();
            destroys.Clear();
            loadedLevel = levelToLoad;
            levelToLoad = -1;
            scenes[loadedLevel]();
        }
        Input.Clear();
    }
}

public static class Time
{
    internal static double now;
    public static float time => (float)now;
    public static float deltaTime { get; internal set; }
    public static float timeScale = 1;
}

public enum KeyCode { None, Space, Return, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

// The host sets the input of the next frame; keys, clicks and the wheel hold for that one frame.
public static class Input
{
    public static Vector3 mousePosition;
    public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    public static bool leftButtonDown;
    public static float scrollWheel;

    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    /// <summary>
    /// Only button 0 is tracked, so buttons 1 and 2 always give false here, unlike Unity.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && leftButtonDown;
    public static bool anyKeyDown => keysDown.Count > 0 || leftButtonDown;
    /// <summary>
    /// Any other axis name gives 0 here, while Unity returns input for configured axes such as
    /// Horizontal.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scrollWheel : 0;

    internal static void Clear()
    {
        keysDown.Clear();
        leftButtonDown = false;
        scrollWheel = 0;
    }
}

public static class Resources
{
    static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static void Add(string path, Object asset)
    {
        assets[path] = asset;
        (asset as GameObject)?.MakeAsset();
    }

    public static T Load<T>(string path) where T : Object { return assets.TryGetValue(path, out Object asset) ? asset as T : null; }
    public static T[] LoadAll<T>(string path) where T : Object { return assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => a.Value).OfType<T>().ToArray(); }
}

// Kept in memory for the run of the program.
public static class PlayerPrefs
{
    static readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";
    public static void SetString(string key, string value) { values[key] = value; }
    public static void DeleteAll() { values.Clear(); }
}

public static class Debug
{
    public static void Log(object message) { Console.Error.WriteLine(message); }
    /// <summary>
    /// Draws nothing here; Unity draws the line in the Scene view.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
}

public static class Cursor
{
    public static bool visible = true;
}
