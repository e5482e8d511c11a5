// A plain stand-in for the Unity engine, written for this game's scripts: the UI components.

namespace UnityEngine.UI;

public class Text : Component
{
    public string text = "";
}

public class Image : Component
{
    public Color color = new Color(1, 1, 1, 1);
}

public class InputField : Component
{
    public string text = "";
}
