// The start: does Unity's part and no more. It makes the main scene, runs its frames, and passes on what a player taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Maps a type name to a component sitting directly on an object added from MainScene.json. Tap
    /// looks targets up here, so if two objects hold the same type, only the later one is kept.
    /// </summary>
    static readonly Dictionary<string, Component> components = new Dictionary<string, Component>();

    /// <summary>Makes the main scene from MainScene.json (its objects and what the scene file holds) and runs frames until nothing is waiting.</summary>
    public static void Load()
    {
        // Cleared so a second Load finds no components left from an earlier scene.
        components.Clear();
        foreach (GameObject go in SceneHelper.Add(System.IO.Path.Combine(AppContext.BaseDirectory, "MainScene.json")))
            foreach (Component component in go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go))
                components[component.GetType().Name] = component;
        // Components are indexed before SceneHelper.Load runs and before the first frames.
        SceneHelper.Load();
        Frames.RunUntilIdle();
    }

    /// <summary>Runs one command, as a finger on the screen would, and returns what it printed.</summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so "tap  A.B   3" gives three words. A blank line returns ""
        // with no frames run and no logs read.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        // The rest of the trimmed line after the first word, with its inner spaces kept. "type
        // Name hello world" gives "Name hello world".
        string arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
        string said;
        try
        {
            said = Command(words, arg);
        }
        catch (Exception e)
        {
            // Exceptions thrown by reflection calls arrive wrapped in TargetInvocationException,
            // so the inner one is shown. Joining the exception to the string includes its type,
            // message and stack trace.
            said = "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }
        // Every command except wait and show, failed and unknown ones included, is followed by
        // Frames.RunUntilIdle(1f). wait runs its own frames, and show leaves the game untouched.
        if (words[0] != "wait" && words[0] != "show")
            Frames.RunUntilIdle(1f);
        // Logs also empties its buffer, so each log line is printed once, after the command's own
        // output.
        return said + Logs();
    }

    /// <summary>
    /// A missing word or an unparsable number throws, and Run turns that into an error line.
    /// </summary>
    static string Command(string[] words, string arg)
    {
        switch (words[0])
        {
            case "tap": return Tap(words);
            case "click":
                // Uses the whole argument, so a button named with spaces or as Parent/Name can be
                // clicked.
                Find<Button>(arg).onClick.Invoke();
                return "";
            case "type":
                InputField field = Find<InputField>(words[1]);
                // words[1] names the field, and the rest of the argument becomes its text. Setting
                // text does not fire onEndEdit, so it is invoked by hand.
                field.text = arg.Substring(words[1].Length).Trim();
                field.onEndEdit.Invoke(field.text);
                return "";
            case "slide":
                // Numbers are parsed with the invariant culture, so "0.5" reads the same in every
                // locale.
                Find<Slider>(words[1]).value = float.Parse(words[2], CultureInfo.InvariantCulture);
                return "";
            case "axis":
                Input.SetAxis("Horizontal", float.Parse(words[1], CultureInfo.InvariantCulture));
                Input.SetAxis("Vertical", float.Parse(words[2], CultureInfo.InvariantCulture));
                return "";
            case "key":
                // The key name must match a KeyCode member exactly, as in "key Escape".
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                return "";
            case "wait":
                Frames.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return "";
            case "show": return Show();
            case "quit":
                // FindObjectsOfType returns only active behaviours. The ?. skips those with no
                // OnApplicationQuit, and private methods are found too.
                foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                    behaviour.GetType().GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
                PlayerPrefs.Save();
                return "";
            default: return "unknown command: " + words[0] + "\n";
        }
    }

    static string Tap(string[] words)
    {
        // The name must have the form Type.Method. The part before the dot is looked up in
        // components.
        string[] name = words[1].Split('.');
        // !target also catches a component Unity has destroyed since Load.
        if (!components.TryGetValue(name[0], out Component target) || !target)
            return "not in the scene: " + name[0] + "\n";
        object[] args = words.Skip(2).Cast<object>().ToArray();
        MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == name[1] && m.GetParameters().Length == args.Length);
        if (method == null)
            return "no such method: " + words[1] + "\n";
        ParameterInfo[] parameters = method.GetParameters();
        for (int i = 0; i < args.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            // Enum parameters take member names. Other types go through Convert.ChangeType with
            // the invariant culture, so "2.5" for a float parameter gives 2.5f. A type Convert
            // cannot handle throws.
            args[i] = type.IsEnum ? Enum.Parse(type, (string)args[i]) : Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
        }
        method.Invoke(method.IsStatic ? null : target, args);
        return "";
    }

    /// <summary>An active object of the scene named Name or Parent/Name, holding T.</summary>
    static T Find<T>(string path) where T : Component
    {
        // Only active objects are searched. With duplicate names, the first one returned is used.
        T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == path || (c.transform.parent && c.transform.parent.name + "/" + c.name == path));
        if (!found)
            throw new ArgumentException("no " + typeof(T).Name + " named " + path + " is on the screen");
        return found;
    }

    /// <summary>What the screen shows: the current page, the open popup, each active Text.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        // Shows HUD while in a level. Otherwise it shows the current page's type name, or none.
        screen.AppendLine("page: " + (UIManager.InGame ? "HUD" : UIManager.Instance.CurrentPage ? UIManager.Instance.CurrentPage.GetType().Name : "none"));
        if (PopUpController.Instance && PopUpController.isOpen)
            screen.AppendLine("popup: " + ((Text)typeof(PopUpController).GetField("txt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PopUpController.Instance)).text);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text) && OnScreen(t)))
            screen.AppendLine(Path(text.transform) + ": " + text.text);
        return screen.ToString();
    }

    /// <summary>A text of a page shows while its page is shown in the menu, one of the HUD while in a level.</summary>
    static bool OnScreen(Text text)
    {
        MonoBehaviourUI page = text.GetComponentInParent<MonoBehaviourUI>();
        // A text with no MonoBehaviourUI ancestor passes the first test. One inside a page passes
        // only in the menu, and only when the page is shown or is Menu_Header. A text under a HUD
        // shows only in a level.
        return (!page || !UIManager.InGame && (page.show || page is Menu_Header)) && (!text.GetComponentInParent<HUD>() || UIManager.InGame);
    }

    /// <summary>
    /// Builds the full hierarchy path, for example Canvas/Panel/Label.
    /// </summary>
    static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;

    /// <summary>What Debug.Log said since the last call.</summary>
    public static string Logs()
    {
        // Each line gets a newline. The Clear means the next call returns only lines logged after
        // this one.
        string said = string.Concat(Debug.Logs.Select(l => l + "\n"));
        Debug.Logs.Clear();
        return said;
    }
}
