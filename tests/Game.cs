/*
 * Holds the shared start-up and the short helpers used to drive scenes. Start wipes the engine,
 * the preferences file and the static game state before loading a scene, Do runs Host commands,
 * and Find and Text read objects by path.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes on a fresh engine, with preferences in a temporary file, and drives them as its commands do.</summary>
public static class Game
{
    public static void Start(string scene = "Boot")
    {
        // Each start deletes the previous preferences file, takes a new temporary one, and resets
        // every static that a case changes.
        Engine.Reset();
        File.Delete(PlayerPrefs.Path);
        PlayerPrefs.Path = Path.GetTempFileName();
        GlobalData.ResetAll();
        GlobalData.KanjiScores.Clear();
        GlobalData.SelectedClass = null;
        GlobalData.isPro = false;
        GlobalData.isBlind = 0;
        GlobalData.KanaScorePool = 0;
        StageConfig.Reset();
        WarSpoils.spoilmode = false;
        Scenes.RegisterAll();
        Engine.LoadSceneNow(scene);
        Engine.Frame(Host.Step);
    }

    public static void Do(params string[] commands)
    {
        // Any non-null result from Host.Execute fails the case at that command.
        foreach (var command in commands) Assert.Null(Host.Execute(command));
    }

    public static GameObject Find(string path) { return Host.FindObject(path); }

    public static T Find<T>(string path) { return Host.FindObject(path).GetComponent<T>(); }

    public static string Text(string path) { return Find<UILabel>(path).text; }

    public static void NoExceptions() { Assert.Empty(Engine.Exceptions); }
}
