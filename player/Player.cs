// The start of the game, doing the host's part of Unity and no more: it sets up the engine stand-in with the
// settings (server address, data folder), builds the scene to start in, runs frames and takes typed commands:
//   dotnet run --project player -- [--server URL] [--data DIR] [--scene NAME]
// Commands, one a line; one frame runs after each: click NAME, tap NAME, touch X Y, slide NAME VALUE,
// type NAME TEXT, wait SECONDS, decline, show, quit. Debug.Log goes to standard error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Rennerio;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
    public const float Step = 1f / 30;

    private readonly TextWriter output;

    public Player(string server, string data, TextWriter output)
    {
        this.output = output;
        EngineHost.Reset();
        Application.persistentDataPath = Path.GetFullPath(data);
        Directory.CreateDirectory(Application.persistentDataPath);
        Scenes.Register();
        EngineHost.SceneLoaded += name =>
        {
            Scene = name;
            output.WriteLine("scene: " + name);
        };
        Singleton<GameManager>.Instance.SeverURL = server;
        Singleton<GameConnect>.Instance.SetUp(server);
    }

    public string Scene { get; private set; }

    public static void Main(string[] args)
    {
        string server = "http://127.0.0.1:5080/PictureHunt/index.php", data = "playerdata", scene = "CompanyLogo";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--scene") scene = args[i + 1];
        }
        Player player = new Player(server, data, Console.Out);
        EngineHost.LoadScene(scene);
        string line;
        while ((line = Console.ReadLine()) != null && player.Command(line))
        {
        }
    }

    // One command, then one frame; a click, slide or typing is given in that frame, after Start as in Unity.
    // False for quit.
    public bool Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string name = words.Length > 1 ? words[1] : string.Empty;
        string rest = words.Length > 2 ? words[2] : string.Empty;
        int frames = 1;
        Action input = null;
        switch (words[0])
        {
            case "quit":
                return false;
            case "show":
                Show();
                break;
            case "decline":
                FB.CancelNext = true;
                break;
            case "wait":
                frames = Math.Max(1, (int)Math.Round(Number(name) / Step));
                break;
            case "touch":
                EngineHost.Touch(new Vector2(Number(name), Number(rest)));
                break;
            case "tap":
                GameObject target = Find(name);
                if (target != null) EngineHost.Touch(target.transform.position);
                break;
            case "click":
                input = () =>
                {
                    Button button = Find<Button>(name);
                    if (button != null && !button.interactable) output.WriteLine(name + " is off");
                    else if (button != null) button.onClick.Invoke();
                };
                break;
            case "slide":
                input = () =>
                {
                    Slider slider = Find<Slider>(name);
                    if (slider != null) slider.value = Number(rest);
                };
                break;
            case "type":
                input = () =>
                {
                    InputField field = Find<InputField>(name);
                    if (field != null) field.text = rest;
                };
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        EngineHost.Frame(Step, input);
        for (int i = 1; i < frames; i++) EngineHost.Frame(Step);
        return true;
    }

    // scene, then every active Text and InputField, Button and Slider in hierarchy order.
    public void Show()
    {
        output.WriteLine("scene: " + Scene);
        foreach (Transform t in Active())
        {
            string path = Scenes.Path(t);
            Text text = t.GetComponent<Text>();
            InputField field = t.GetComponent<InputField>();
            Button button = t.GetComponent<Button>();
            Slider slider = t.GetComponent<Slider>();
            if (text != null) output.WriteLine("text " + path + ": " + text.text.Replace("\n", "\\n"));
            if (field != null) output.WriteLine("text " + path + ": " + field.text.Replace("\n", "\\n"));
            if (button != null) output.WriteLine("button " + path + (button.interactable ? string.Empty : " (off)"));
            if (slider != null) output.WriteLine("slider " + path + ": " + Format(slider.value) + "/" + Format(slider.maxValue));
        }
    }

    private static float Number(string text)
    {
        float value;
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    private static string Format(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    // Every object active in the hierarchy, in hierarchy order.
    private static IEnumerable<Transform> Active()
    {
        return EngineHost.Scene.SelectMany(go => Scenes.Below(go.transform, true));
    }

    private GameObject Find(string name)
    {
        Transform[] found = Active().Where(t => Scenes.Named(t, name)).ToArray();
        if (found.Length == 1) return found[0].gameObject;
        output.WriteLine(found.Length == 0 ? "no active object " + name : name + " is ambiguous: " + string.Join(", ", found.Select(Scenes.Path)));
        return null;
    }

    private T Find<T>(string name) where T : Component
    {
        GameObject go = Find(name);
        T found = go == null ? null : go.GetComponent<T>();
        if (go != null && found == null) output.WriteLine(name + " is not a " + typeof(T).Name);
        return found;
    }
}
