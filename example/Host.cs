// The host's part of the engine for this console program: it boots the first scene, runs the
// frame loop, turns typed commands into input and prints what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
    public const float Step = 1f / 30f;
    const string Usage = "commands: click NAME, key NAME, axis NAME VALUE, drag NAME DY, select NAME ITEM, wait SECONDS, quit";
    static int exceptionsShown;

    static void Main()
    {
        PlayerPrefs.Path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";
        Boot();
        Console.WriteLine(Screen());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(Execute(line) ?? Screen());
        }
        // As Unity does when the application ends, the preferences are written.
        PlayerPrefs.Save();
    }

    /// <summary>Registers every scene and loads the boot scene, then runs its first frame (and the title's, which it loads).</summary>
    public static void Boot()
    {
        Scenes.RegisterAll();
        Engine.LoadSceneNow("Boot");
        Execute("wait 0");
    }

    /// <summary>Runs one command; returns an error text when it cannot be run, else null. When the
    /// command loads a scene, that scene's first frame runs too, so it has started (Start) before
    /// the next input, as in Unity.</summary>
    public static string Execute(string command)
    {
        int loads = Engine.SceneLoads;
        string result = Run(command);
        if (Engine.SceneLoads != loads && !Engine.QuitRequested) Engine.Frame(Step);
        return result;
    }

    static string Run(string command)
    {
        try { return Deliver(command.Trim().Split(' ')); }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { return Usage; }
        catch (Exception e)
        {
            // A handler's exception is logged, as Unity's console would, and the game goes on.
            Engine.Exceptions.Add(e);
            Console.Error.WriteLine(e);
            Engine.Frame(Step);
            return null;
        }
    }

    static string Deliver(string[] p)
    {
        string arg = p.Length > 1 ? p[1] : "";
        switch (p[0])
        {
            case "click":
                var target = FindObject(arg);
                if (target == null) return "no active object " + arg;
                UIButton.Click(target);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                Engine.Frame(Step);
                break;
            case "axis":
                Input.SetAxis(arg, Number(p[2]));
                break;
            case "drag":
                var trigger = FindObject(arg)?.GetComponent<UIEventTrigger>();
                if (trigger == null) return "nothing to drag at " + arg;
                EventDelegate.Execute(trigger.onPress);
                Input.SetAxis("Mouse Y", Number(p[2]));
                Engine.Frame(Step);
                EventDelegate.Execute(trigger.onRelease);
                break;
            case "select":
                var popup = FindObject(arg)?.GetComponent<UIPopupList>();
                if (popup == null) return "no popup list " + arg;
                popup.value = string.Join(" ", p.Skip(2));
                break;
            case "wait":
                Wait(Number(arg));
                return null;
            default:
                return Usage;
        }
        Engine.Frame(Step);
        return null;
    }

    public static void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Ceiling(seconds / Step - 1e-3));
        for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Frame(Step);
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>The active object of that name; a path Parent/Child picks among objects of one name.</summary>
    public static GameObject FindObject(string path)
    {
        var names = path.Split('/');
        return Engine.SceneObjects.FirstOrDefault(o => o.activeInHierarchy && Matches(o, names, names.Length - 1));
    }

    static bool Matches(GameObject o, string[] names, int i)
    {
        if (o.name != names[i]) return false;
        if (i == 0) return true;
        return o.transform.parent != null && Matches(o.transform.parent.gameObject, names, i - 1);
    }

    /// <summary>The scene's name, its labels, its clickable objects, the music and sounds, addresses opened and exceptions.</summary>
    public static string Screen()
    {
        var lines = new List<string> { "== " + Engine.ActiveScene + " ==" };
        var objects = Engine.SceneObjects.Where(o => o.activeInHierarchy).ToList();
        foreach (var label in objects.Select(o => o.GetComponent<UILabel>()).Where(l => l != null))
            if (!string.IsNullOrEmpty(label.text)) lines.Add(label.name + ": " + label.text.Replace("\r", "").Replace("\n", " / "));
        var buttons = objects.Where(o => o.GetComponent<UIButton>() != null).Select(o => o.name + (UIButton.Clickable(o) ? "" : " (disabled)"));
        lines.Add("buttons: " + string.Join(", ", buttons));
        var audio = Audio_Mgt.instance;
        if (audio != null)
        {
            if (audio.BGM_Source.isPlaying && audio.BGM_Source.clip != null) lines.Add("music: " + audio.BGM_Source.clip.name);
            if (audio.SFX_Source.oneShots.Count > 0) lines.Add("sounds: " + string.Join(", ", audio.SFX_Source.oneShots.Select(c => c == null ? "?" : c.name)));
            audio.SFX_Source.oneShots.Clear();
        }
        foreach (var url in Engine.OpenedURLs) lines.Add("opened: " + url);
        Engine.OpenedURLs.Clear();
        foreach (var e in Engine.Exceptions.Skip(exceptionsShown)) lines.Add("exception: " + e.GetType().Name + ": " + e.Message);
        exceptionsShown = Engine.Exceptions.Count;
        return string.Join(Environment.NewLine, lines);
    }
}
