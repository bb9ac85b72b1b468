// The host's scenes: each builder makes the objects a scene file would hold, with the names the
// scripts look up, sets the fields the scene would set and wires each button as the scene's
// onClick list would. Art is left out; nothing here plays the game.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    public static readonly string[] ClipNames = {
        "Main Menu", "Accursed Dojo", "Cliffside of Treants", "Temple of Heavenly Spears", "Underwater Shrine of Heroes",
        "The Lunar Abyss", "Boss Fight 1", "Boss Fight 2", "se_abilitykyonshi", "se_abilityronin", "se_abilitysamurai",
        "se_abilityshinobi", "se_attackkyonshi", "se_attackmonster", "se_attackronin", "se_attacksamurai", "se_attackshinobi",
        "se_deathmonster", "se_deathplayer" };

    public static void RegisterAll()
    {
        Resources.Register("Audio_Mgt", AudioPrefab());
        Engine.RegisterScene("Boot", () => New<startup>("startup"));
        Engine.RegisterScene("TitleScreen", TitleScreen);
        RegisterMenus();
        RegisterBattle();
    }

    /// <summary>The Audio_Mgt prefab: a BGM and an SFX source and one blank clip for each name the scripts play.</summary>
    static GameObject AudioPrefab()
    {
        var prefab = new GameObject("Audio_Mgt") { isAsset = true };
        var mgr = prefab.AddComponent<Audio_Mgt>();
        mgr.BGM_Source = New<AudioSource>("BGM", prefab);
        mgr.SFX_Source = New<AudioSource>("SFX", prefab);
        foreach (var clip in ClipNames) mgr.Clip_Database.Add(new AudioClip { name = clip });
        return prefab;
    }

    static void TitleScreen()
    {
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Audio_Mgt")).name = "Audio_Mgt";
        var title = New<TitleScreenMgt>("TitleScreenMgt");
        title.isPro = false;
        title.ButtonModify = Button("ButtonModify", null, null);
        Label("Label", title.ButtonModify.gameObject);
        title.SoundText = Label("SoundText");
        title.FontText = Label("FontText", null, "Font: Keifont");
        title.KeiFont = new Font { name = "KeiFont" };
        Button("StartGame", null, title.StartGame);
        Button("ToggleSound", null, title.ToggleSound);
        Button("ToggleFont", null, title.ToggleFont);
        Button("ClickRealSponsor", null, title.ClickRealSponsor);
        Button("ClickBeltarix", null, title.ClickBeltarix);
        Button("ClickAlvefen", null, title.ClickAlvefen);
        Localization.knownLanguages = new[] { "English" };
        Localization.language = "English";
        var language = Obj("Language");
        language.AddComponent<UIPopupList>();
        language.AddComponent<LanguageSelection>();
    }

    // Helpers the builders share.

    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static T New<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static UILabel Label(string name, GameObject parent = null, string text = "", bool active = true)
    {
        var label = New<UILabel>(name, parent, active);
        label.text = text;
        return label;
    }

    /// <summary>A button with a collider; onClick null leaves it for the scripts to wire.</summary>
    public static UIButton Button(string name, GameObject parent, Action onClick, bool active = true)
    {
        var button = New<UIButton>(name, parent, active);
        button.gameObject.AddComponent<BoxCollider>();
        if (onClick != null) EventDelegate.Add(button.onClick, new EventDelegate.Callback(onClick));
        return button;
    }

    /// <summary>A button with a child label, as the item and spoil buttons have.</summary>
    public static UIButton LabelledButton(string name, GameObject parent, Action onClick, bool active = true)
    {
        var button = Button(name, parent, onClick, active);
        Label(name + "_Lbl", button.gameObject);
        return button;
    }

    public static T Tween<T>(GameObject go, float duration) where T : UITweener
    {
        var tween = go.AddComponent<T>();
        tween.duration = duration;
        return tween;
    }

    /// <summary>A KanjiLibrary holding the data/ lists.</summary>
    public static KanjiLibrary Library(GameObject parent = null)
    {
        var lib = New<KanjiLibrary>("KanjiLibrary", parent);
        lib.JLPT5DB = Data("JLPT5.txt");
        lib.JLPT4DB = Data("JLPT4.txt");
        lib.JLPT3DB = Data("JLPT3.txt");
        lib.JLPT2DB = Data("JLPT2.txt");
        lib.JLPT1DB = Data("JLPT1.txt");
        lib.JINMEIYOUDB = Data("Jinmeiyou.txt");
        lib.ROMAJIDB = Data("Romaji.txt");
        lib.WORDSDB = Data("Words.txt");
        return lib;
    }

    public static TextAsset Data(string file)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(DataFolder(), file))) { name = Path.GetFileNameWithoutExtension(file) };
    }

    static string DataFolder()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "data", "JLPT5.txt"))) return Path.Combine(dir.FullName, "data");
        throw new DirectoryNotFoundException("data/ not found");
    }
}
