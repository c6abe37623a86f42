// The start: a console program in the Unity player's place. It starts the house-ad server stand-in,
// loads the "Loading" scene and turns typed commands into what the touch screen and the UI's event
// bindings would deliver. Settings: HOUSEADS_PORT (the ad server's port, 0 or unset for any free
// one) and PLAYERPREFS_FILE (where progress is kept).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    const string Help = "commands: Type.Method [args] | frames N | drag X Y DX DY [N] | key NAME [N] | block N | ui | scene | help";

    static HouseAdServer server;

    /// <summary>Starts the ad server, points WWW at it and registers the scenes, once.</summary>
    public static HouseAdServer StartHost(int port)
    {
        if (server != null) return server;
        server = new HouseAdServer(port);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.port);
        Scenes.Register();
        return server;
    }

    public static void Main()
    {
        StartHost(int.Parse(Environment.GetEnvironmentVariable("HOUSEADS_PORT") ?? "0"));
        Engine.LoadScene("Loading");
        Engine.Step();
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error: " + e.GetBaseException().Message); }
        }
    }

    public static void Run(string[] words)
    {
        if (words.Length == 0) return;
        int count = words.Length > 1 && words[0] != "block" && int.TryParse(words.Last(), out int n) ? n : 1;
        switch (words[0])
        {
            case "help": Console.WriteLine(Help); break;
            case "ui": PrintUI(); break;
            case "scene": PrintScene(); break;
            case "frames": Engine.Step(count); break;
            case "block":
                Race race = (Race)UnityEngine.Object.FindObjectOfType(typeof(Race));
                race.SwitchActiveBlock(race.Blocks[int.Parse(words[1])]);
                break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                Input.heldKeys.Add(key);
                Engine.Step(words.Length > 2 ? count : 1);
                Input.heldKeys.Remove(key);
                break;
            case "drag":
                float[] v = words.Skip(1).Take(4).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                Input.touches.Add(new Touch { position = new Vector2(v[0], v[1]), deltaPosition = new Vector2(v[2], v[3]), phase = TouchPhase.Moved });
                Engine.Step(words.Length > 5 ? count : 1);
                Input.touches.Clear();
                break;
            default: Call(words); break;
        }
    }

    /// <summary>Calls a public method of the scene's component of that type; arguments the command
    /// does not give (the UI's event parameters) are passed as null.</summary>
    static void Call(string[] words)
    {
        string[] name = words[0].Split('.');
        Type type = typeof(Garage).Assembly.GetType(name[0]) ?? typeof(dfControl).Assembly.GetType(name[0]);
        if (type == null || name.Length != 2) throw new ArgumentException("unknown command or type: " + words[0]);
        UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
        if (target == null) throw new ArgumentException("no " + name[0] + " in scene " + Engine.loadedScene);
        MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == name[1] && m.GetParameters().Length >= words.Length - 1);
        if (method == null) throw new ArgumentException("no public method " + words[0]);
        object[] args = method.GetParameters().Select((p, i) => i + 1 >= words.Length ? null
            : p.ParameterType == typeof(int) ? (object)int.Parse(words[i + 1]) : words[i + 1]).ToArray();
        method.Invoke(target, args);
    }

    /// <summary>The screen: each control shown (itself and its parents visible), with its text or value.</summary>
    public static void PrintUI() { PrintRoots(PrintControls); }

    /// <summary>What the camera would show: each active object that is not a control, with its position and angles.</summary>
    public static void PrintScene() { PrintRoots(PrintObjects); }

    static void PrintRoots(Action<Transform, int> print)
    {
        Console.WriteLine("scene " + Engine.loadedScene + ", time scale " + Time.timeScale);
        foreach (GameObject go in Engine.sceneObjects)
            if (go.transform.parent == null) print(go.transform, 0);
    }

    static void PrintObjects(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf || t.GetComponent<dfControl>() != null) return;
        Console.WriteLine(new string(' ', depth * 2) + t.gameObject.name + " " + t.position + " " + t.eulerAngles);
        for (int i = 0; i < t.childCount; i++) PrintObjects(t.GetChild(i), depth + 1);
    }

    static void PrintControls(Transform t, int depth)
    {
        dfControl control = t.GetComponent<dfControl>();
        if (!t.gameObject.activeSelf || control != null && !control.IsVisible) return;
        if (control != null)
        {
            string value = control is dfLabel ? " \"" + ((dfLabel)control).Text.Replace("\n", " ") + "\""
                : control is dfButton ? " [" + ((dfButton)control).Text + "]"
                : control is dfProgressBar ? " " + ((dfProgressBar)control).Value.ToString("0.00", CultureInfo.InvariantCulture) : "";
            Console.WriteLine(new string(' ', depth * 2) + t.gameObject.name + value + (control.Opacity < 1 ? " opacity " + control.Opacity.ToString("0.00", CultureInfo.InvariantCulture) : "")
                + (control.IsEnabled ? "" : " (disabled)"));
        }
        for (int i = 0; i < t.childCount; i++) PrintControls(t.GetChild(i), control != null ? depth + 1 : depth);
    }
}
