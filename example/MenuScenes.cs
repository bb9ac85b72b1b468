/*
 * Builds the character pick and stat screen scenes, and supplies the class names, ability names
 * and hero set that the battle scenes also use. Each builder makes its manager first, then creates
 * the objects it stores in that manager's fields and wires button clicks to the manager's methods.
 * Heroes makes a fresh PlayerEntity for each entry of Classes on every call, so Classes fixes the
 * count and order of heroes wherever they are built.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Classes order is shared: Heroes()[i], row i of AbilityNames and the battle scene's
    /// PSystemList[i] all belong to Classes[i]; adding a class without an AbilityNames row makes
    /// Heroes throw IndexOutOfRangeException.
    /// </summary>
    public static readonly string[] Classes = { "Ronin", "Samurai", "Shinobi", "Kannushi" };
    /// <summary>
    /// Column 0 names the passive ability and column 1 the active one; these strings become the
    /// ability objects' names.
    /// </summary>
    static readonly string[,] AbilityNames = {
        { "Ronin Passive", "Mark of the Berserker" }, { "Samurai Passive", "Master Parry" },
        { "Shinobi Passive", "Shadow Form" }, { "Kannushi Passive", "Purifying Thunder" } };

    static void RegisterMenus()
    {
        Engine.RegisterScene("Characters", Characters);
        Engine.RegisterScene("StatScreen", StatScreen);
    }

    static void Characters()
    {
        var pick = New<CharPickMgt>("CharPickMgt");
        Button("ShowButtons", null, pick.ShowButtons);
        pick.ButtonMother = Obj("ButtonMother", null, false);
        Button("SelectRonin", pick.ButtonMother, pick.SelectRonin);
        Button("SelectSamurai", pick.ButtonMother, pick.SelectSamurai);
        Button("SelectShinobi", pick.ButtonMother, pick.SelectShinobi);
        Button("SelectKyonshi", pick.ButtonMother, pick.SelectKyonshi);
        pick.RoninPop = Popup(pick, "Ronin", "Ronin");
        pick.SamuraiPop = Popup(pick, "Samurai", "Samurai");
        pick.ShinobiPop = Popup(pick, "Shinobi", "Shinobi");
        // Popup(pick, "Kyonshi", "Kannushi") makes KyonshiPop with a ConfirmKyonshi button that
        // calls SelectCharacter("Kannushi"), so the pick screen shows Kyonshi while the selection
        // uses the name in Classes.
        pick.KyonshiPop = Popup(pick, "Kyonshi", "Kannushi");
    }

    static GameObject Popup(CharPickMgt pick, string shown, string selection)
    {
        var pop = Obj(shown + "Pop", null, false);
        Button("Confirm" + shown, pop, () => pick.SelectCharacter(selection));
        return pop;
    }

    /// <summary>The four inactive heroes, each with its Animator and its passive and active Ability children.</summary>
    public static PlayerEntity[] Heroes()
    {
        var heroes = new PlayerEntity[Classes.Length];
        for (int i = 0; i < Classes.Length; i++)
        {
            var hero = heroes[i] = New<PlayerEntity>(Classes[i], null, false);
            hero.ModelReference = hero.gameObject.AddComponent<Animator>();
            hero.PassiveAbl = New<Ability>(AbilityNames[i, 0], hero.gameObject);
            hero.ActiveAbl = New<Ability>(AbilityNames[i, 1], hero.gameObject);
            // Every active ability gets cooldown 30, duration 10 and a particle system on its own
            // object; passive abilities get none of these here.
            hero.ActiveAbl.Cooldown = 30;
            hero.ActiveAbl.Duration = 10;
            hero.ActiveAbl.PSystem = hero.ActiveAbl.gameObject.AddComponent<ParticleSystem>();
        }
        return heroes;
    }

    static void StatScreen()
    {
        var stat = New<StatScreenMgt>("StatScreenMgt");
        Library();
        stat.PlayerEntities = Heroes();
        stat.Class_Lbl = Label("Class_Lbl");
        stat.Gold_Lbl = Label("Gold_Lbl");
        stat.RoninSpr = New<UITexture>("RoninSpr", null, false);
        stat.SamuraiSpr = New<UITexture>("SamuraiSpr", null, false);
        stat.ShinobiSpr = New<UITexture>("ShinobiSpr", null, false);
        stat.KannushiSpr = New<UITexture>("KannushiSpr", null, false);
        stat.RomajiToggle = Label("RomajiToggle");
        Button("ToggleRomaji", null, stat.ToggleRomaji);
        Button("ShowStatDesc", null, stat.ShowStatDesc);
        stat.StatDescBox = Obj("StatDescBox", null, false);
        stat.AbilityDesc = Label("AbilityDesc", stat.StatDescBox);
        Button("CloseStatDesc", stat.StatDescBox, stat.CloseStatDesc);
        // N5 and N4 trophies are plain labels reading 0; N3 to N1 go through Guardian, which also
        // puts their boss sprite into ProOnlyBoss.
        stat.N5BossTrophy = Label("N5BossTrophy", null, "0");
        stat.N4BossTrophy = Label("N4BossTrophy", null, "0");
        stat.N3BossTrophy = Guardian(stat, "N3");
        stat.N2BossTrophy = Guardian(stat, "N2");
        stat.N1BossTrophy = Guardian(stat, "N1");
        stat.EquipBoxes = new[] { Equip("Weapon"), Equip("Armor"), Equip("Accessory") };
        // The same four item names as in the battle scene but in a different order, again with no
        // click handler.
        foreach (var item in new[] { "LifeVial_Btn", "TeleTalism_Btn", "GlideScope_Btn", "JadeStone_Btn" })
            LabelledButton(item, null, null);

        var main = New<Camera>("Main Camera");
        main.tag = "MainCamera";
        var charCamera = New<Camera>("CharCamera");
        var view = charCamera.gameObject.AddComponent<UIViewport>();
        // UIViewport takes main, the camera tagged MainCamera, as its source camera and the
        // TopLeft and BottomRight transforms as its corners.
        view.sourceCamera = main;
        view.topLeft = Obj("TopLeft").transform;
        view.bottomRight = Obj("BottomRight").transform;

        var lbox = stat.lbox = New<LearnedBox>("LearnedBox", null, false);
        lbox.CharCamera = charCamera;
        var lists = new UITextList[5];
        var labels = new UILabel[5];
        var buttons = new UIButton[5];
        // Pass i pairs label KanjiList(i+1), its UITextList and button Btn(i+1) with opens[i]; for
        // i = 2 that is KanjiList3, Btn3 and OpenJLPT3List.
        System.Action[] opens = { lbox.OpenJLPT1List, lbox.OpenJLPT2List, lbox.OpenJLPT3List, lbox.OpenJLPT4List, lbox.OpenJLPT5List };
        for (int i = 0; i < 5; i++)
        {
            labels[i] = Label("KanjiList" + (i + 1), lbox.gameObject);
            lists[i] = labels[i].gameObject.AddComponent<UITextList>();
            lists[i].textLabel = labels[i];
            buttons[i] = Button("Btn" + (i + 1), lbox.gameObject, opens[i]);
        }
        // Index 0 goes to the unnumbered KanjiList and UITextListInstance fields and to Btn1;
        // indices 1 to 4 go to the fields numbered 2 to 5.
        lbox.KanjiList = labels[0]; lbox.KanjiList2 = labels[1]; lbox.KanjiList3 = labels[2]; lbox.KanjiList4 = labels[3]; lbox.KanjiList5 = labels[4];
        lbox.UITextListInstance = lists[0]; lbox.UITextListInstance2 = lists[1]; lbox.UITextListInstance3 = lists[2];
        lbox.UITextListInstance4 = lists[3]; lbox.UITextListInstance5 = lists[4];
        lbox.Btn1 = buttons[0]; lbox.Btn2 = buttons[1]; lbox.Btn3 = buttons[2]; lbox.Btn4 = buttons[3]; lbox.Btn5 = buttons[4];
        Button("CloseList", lbox.gameObject, lbox.HideMe);
        lbox.SliderInstance = New<UISlider>("SliderInstance", lbox.gameObject);
        var thumb = New<UIEventTrigger>("Thumb", lbox.SliderInstance.gameObject);
        EventDelegate.Add(thumb.onPress, lbox.StartDragScroll);
        EventDelegate.Add(thumb.onRelease, lbox.EndDragScroll);
        // The box is opened by KanjiLister on the stat screen and closed by CloseList inside it;
        // the slider thumb's press and release start and end drag scrolling.
        stat.KanjiLister = Button("KanjiLister", null, lbox.ShowMe);

        var ui = New<UI_Stats>("UI_Stats");
        ui.JobClass = Label("JobClass", ui.gameObject);
        ui.EXP = Label("EXP", ui.gameObject);
        ui.REXP = Label("REXP", ui.gameObject);
        ui.HP = Label("HP", ui.gameObject);
        ui.Atk = Label("Atk", ui.gameObject);
        ui.Defense = Label("Defense", ui.gameObject);
        ui.Eva = Label("Eva", ui.gameObject);
        ui.Crit = Label("Crit", ui.gameObject);

        Button("ToStageSelect", null, () => stat.TransitionScreen("StageSelectScreen"));
    }

    /// <summary>A pro-only guardian's sprite with its trophy label as child.</summary>
    static UILabel Guardian(StatScreenMgt stat, string level)
    {
        // For level N3 this makes N3Boss, adds it to ProOnlyBoss and returns its child label
        // N3BossTrophy reading 0.
        var sprite = New<UI2DSprite>(level + "Boss");
        stat.ProOnlyBoss.Add(sprite);
        return Label(level + "BossTrophy", sprite.gameObject, "0");
    }

    static EquipBox Equip(string type)
    {
        var box = New<EquipBox>(type);
        // Each box's object name and BoxType are the same string; its three buttons get no click
        // handler here.
        box.BoxType = type;
        box.BoxLvl = Label("BoxLvl", box.gameObject);
        box.BuyBtn = Button("BuyBtn", box.gameObject, null);
        box.SellBtn = Button("SellBtn", box.gameObject, null);
        box.ConfirmBtn = Button("ConfirmBtn", box.gameObject, null);
        box.RecieptLabel = Label("RecieptLabel", box.gameObject);
        box.EquipLabel = Label("EquipLabel", box.gameObject);
        return box;
    }
}
