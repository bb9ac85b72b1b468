/*
 * Drives the boot, title, character-select and stat screens through the Game command helpers and
 * checks the scenes, labels, buttons and PlayerPrefs keys they leave behind. Most stat-screen
 * tests go through OpenStatScreen, so any prefs written in its setup are read when the class is
 * confirmed. Per-class prefs use the class name as a key prefix, and prices, level caps and item
 * caps are checked through the labels and button states they produce. Each test starts from Boot
 * and ends with Game.NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boot, title, character and stat screens, driven as the example's commands do.</summary>
public class MenuTests
{
    /// <summary>Boots, goes to Characters, then (after setup) confirms a class, as a player would.</summary>
    static void OpenStatScreen(string shown, bool pro = false, Action setup = null)
    {
        // isPro is set only after reaching Characters, and setup runs before the class is
        // confirmed. That way the stat screen reads both of them when it loads.
        Game.Start("Boot");
        Game.Do("click StartGame");
        GlobalData.isPro = pro;
        setup?.Invoke();
        Game.Do("click ShowButtons", "click Select" + shown, "click Confirm" + shown);
        Assert.Equal("StatScreen", Engine.ActiveScene);
    }

    static void Saved(string cls, int gold, int weaponLvl)
    {
        PlayerPrefs.SetString(cls + "Class", cls);
        PlayerPrefs.SetInt(cls + "Gold", gold);
        PlayerPrefs.SetInt(cls + "WeaponLvl", weaponLvl);
    }

    /// <summary>
    /// Button state is read from UIButton.isEnabled, which is how the screens show a purchase is
    /// not allowed.
    /// </summary>
    static bool Enabled(string path) { return Game.Find<UIButton>(path).isEnabled; }

    [Fact]
    public void BootLeadsToTitle()
    {
        Game.Start("Boot");
        Assert.Equal("TitleScreen", Engine.ActiveScene);
        Assert.NotNull(Game.Find("TitleScreenMgt"));
        Game.NoExceptions();
    }

    [Fact]
    public void MusicPlaysOnceTogglesOffAndOnAndTheManagerLivesAcrossScenes()
    {
        Game.Start("Boot");
        Game.Do("wait 0.1");
        var audio = Audio_Mgt.instance;
        Assert.True(audio.BGM_Source.isPlaying);
        Assert.Equal("Main Menu", audio.BGM_Source.clip.name);
        audio.BGM_Source.volume = 0.5f;
        Game.Do("wait 0.1");
        // After a short wait the volume is still 0.5, so nothing resets a playing track's volume
        // on its own.
        Assert.Equal(0.5f, audio.BGM_Source.volume);

        // Toggling sound off saves "false" under SoundState, fades the volume to zero and then
        // stops the track. Toggling it back on restarts the track at 0.7.
        Game.Do("click ToggleSound", "wait 1");
        Assert.Equal("Audio: Off", Game.Text("SoundText"));
        Assert.Equal("false", PlayerPrefs.GetString("SoundState"));
        Assert.False(audio.BGM_Source.isPlaying);
        Assert.True(audio.BGM_Source.volume <= 0);
        Game.Do("click ToggleSound");
        Assert.Equal("Audio: On", Game.Text("SoundText"));
        Assert.True(audio.BGM_Source.isPlaying);
        Assert.Equal(0.7f, audio.BGM_Source.volume);

        Game.Do("click StartGame");
        Assert.Equal("Characters", Engine.ActiveScene);
        // The same Audio_Mgt instance survives the move to Characters, and later back to the
        // title.
        Assert.Same(audio, Audio_Mgt.instance);
        Assert.True(audio != null);
        // A track forced during a fade-out, or asked for again after one, plays at full volume.
        audio.StopBGM();
        audio.ForcePlayBgm("Main Menu");
        Game.Do("wait 1");
        Assert.True(audio.BGM_Source.isPlaying);
        audio.StopBGM();
        Game.Do("wait 1");
        audio.PlayBGM("Main Menu");
        Assert.True(audio.BGM_Source.isPlaying);
        audio.StopBGM();
        Game.Do("wait 0.2");
        audio.PlayBGM("Main Menu");
        Assert.Equal(0.7f, audio.BGM_Source.volume);
        Game.Do("key Escape");
        Assert.Equal("TitleScreen", Engine.ActiveScene);
        Assert.Same(audio, Audio_Mgt.instance);
        // After returning to the title, only one Audio_Mgt exists, so a new copy is not kept
        // alongside the persistent one.
        Assert.Single(Engine.SceneObjects, o => o.GetComponent<Audio_Mgt>() != null);
        Game.NoExceptions();
    }

    [Fact]
    public void TitleTogglesFontOpensLinksStartsAndQuits()
    {
        Game.Start("Boot");
        // FontState alternates between "Arial" and "keifont", and the label shows the capitalised
        // name.
        Game.Do("click ToggleFont");
        Assert.Equal("Arial", PlayerPrefs.GetString("FontState"));
        Assert.Equal("Font: Arial", Game.Text("FontText"));
        Game.Do("click ToggleFont");
        Assert.Equal("keifont", PlayerPrefs.GetString("FontState"));
        Assert.Equal("Font: Keifont", Game.Text("FontText"));

        // The free build labels the upgrade button "Get PRO!". The four link buttons record their
        // opened URLs in click order.
        Assert.Equal("Get PRO!", Game.Text("ButtonModify/Label"));
        Game.Do("click ButtonModify", "click ClickRealSponsor", "click ClickBeltarix", "click ClickAlvefen");
        Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.example.kanjigamepro", "http://www.publisher.example",
            "http://www.studio.example", "http://exampleartist.deviantart.com/" }, Engine.OpenedURLs);

        // Escape on the title asks the engine to quit, and booting again still reaches Characters.
        Game.Do("key Escape");
        Assert.True(Engine.QuitRequested);
        Game.Start("Boot");
        Game.Do("click StartGame");
        Assert.Equal("Characters", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void LanguagePopupListsKnownLanguagesAndPickingSetsTheLanguage()
    {
        Game.Start("Boot");
        Game.Do("wait 0.1");
        var popup = Game.Find<UIPopupList>("Language");
        // Only English is listed, but selecting Japanese still sets Localization.language.
        Assert.Equal(new[] { "English" }, popup.items);
        Assert.Equal("English", popup.value);
        Game.Do("select Language Japanese");
        Assert.Equal("Japanese", Localization.language);
        Game.Do("select Language English");
        Assert.Equal("English", Localization.language);
        Game.NoExceptions();
    }

    [Fact]
    public void CharacterSelectShowsOnePopupSeedsANewClassKeepsASavedOneAndEscapes()
    {
        Game.Start("Boot");
        Game.Do("click StartGame", "click ShowButtons");
        var pops = new[] { "Ronin", "Samurai", "Shinobi", "Kyonshi" };
        foreach (var shown in pops)
        {
            Game.Do("click Select" + shown);
            // Selecting a class shows its own popup and removes the other three, so at most one
            // "Pop" object exists at a time.
            foreach (var other in pops) Assert.Equal(other == shown, Game.Find(other + "Pop") != null);
        }

        // Ronin already has saved prefs, so confirming shows the saved 777 gold and keeps weapon
        // level 3 instead of seeding defaults.
        Saved("Ronin", 777, 3);
        Game.Do("click SelectRonin", "click ConfirmRonin");
        Assert.Equal("StatScreen", Engine.ActiveScene);
        Assert.Equal("777", Game.Text("Gold_Lbl"));
        Assert.Equal(3, PlayerPrefs.GetInt("RoninWeaponLvl"));

        Game.Do("key Escape", "click ShowButtons", "click SelectSamurai", "click ConfirmSamurai");
        // Samurai has no saved class, so confirming seeds it with 15 damage, 100 hitpoints, 0.1
        // block, every item and equipment level at 1, and 1000 gold.
        Assert.Equal("Samurai", GlobalData.SelectedClass);
        Assert.Equal("Samurai", PlayerPrefs.GetString("SamuraiClass"));
        Assert.Equal(15f, PlayerPrefs.GetFloat("SamuraiDamage"));
        Assert.Equal(100f, PlayerPrefs.GetFloat("SamuraiHitpoints"));
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("SamuraiBlock"));
        foreach (var item in new[] { "LifeVial", "JadeStone", "GlidedScope", "TeleTalism", "WeaponLvl", "ArmorLvl", "AccessoryLvl" })
            Assert.Equal(1, PlayerPrefs.GetInt("Samurai" + item));
        Assert.Equal(1000, PlayerPrefs.GetInt("SamuraiGold"));

        // Escape steps back one screen at a time: stat screen to Characters, then Characters to
        // title.
        Game.Do("key Escape");
        Assert.Equal("Characters", Engine.ActiveScene);
        Game.Do("key Escape");
        Assert.Equal("TitleScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void StatScreenShowsClassStatsGoldMasteryAndTrophiesWithProPartsLockedInTheFreeBuild()
    {
        OpenStatScreen("Kyonshi", false, () =>
        {
            // Scores are stored per mode and level as a kanji followed by a five-digit score,
            // comma-separated. N5BD and N4BD are boss-defeat counts.
            PlayerPrefs.SetString("PlayerKanjis5", "日00007,月00002");
            PlayerPrefs.SetString("PlayerKanjisS5", "日00005,火00009");
            PlayerPrefs.SetString("PlayerKanjisR5", "水00003");
            PlayerPrefs.SetString("PlayerKanjisRO5", "日00006");
            PlayerPrefs.SetString("PlayerKanjisRK5", "月00005");
            PlayerPrefs.SetInt("N5BD", 3);
            PlayerPrefs.SetInt("N4BD", 150);
        });
        Assert.Equal("Kyonshi", Game.Text("Class_Lbl"));
        Assert.NotNull(Game.Find("KannushiSpr"));
        // Kyonshi is shown with the KannushiSpr sprite, and the other class sprites are removed.
        Assert.All(new[] { "RoninSpr", "SamuraiSpr", "ShinobiSpr" }, s => Assert.Null(Game.Find(s)));
        Assert.Equal("1000", Game.Text("Gold_Lbl"));
        Assert.Equal("Kyonshi", Game.Text("JobClass"));
        Assert.Equal("60", Game.Text("HP"));
        Assert.Equal("10 (LS 3.0%)", Game.Text("Atk"));
        Assert.Equal("3", Game.Text("EXP"));
        Assert.Equal("2", Game.Text("REXP"));
        Assert.Equal(2, GlobalData.KanjiExpS);
        Assert.Equal("3", Game.Text("N5BossTrophy"));
        // N4BD is 150, but the trophy shows 99, so the displayed count stops at 99.
        Assert.Equal("99", Game.Text("N4BossTrophy"));

        // In the free build the learned-kanji list is disabled. The N3 to N1 boss sprites are
        // dimmed to half red and have no trophy label.
        Assert.False(Enabled("KanjiLister"));
        foreach (var level in new[] { "N3", "N2", "N1" })
        {
            Assert.Equal(0.5f, Game.Find<UI2DSprite>(level + "Boss").color.r);
            Assert.Null(Game.Find(level + "BossTrophy"));
        }
        Game.NoExceptions();
    }

    [Fact]
    public void EquipmentBuySellAndConfirmUpgradeByClassAndSave()
    {
        OpenStatScreen("Samurai");
        // Two weapon buys queue levels 2 and 3 at 100 and 150, which gives a 250 receipt. One sell
        // drops level 3 and leaves 100.
        Game.Do("click Weapon/BuyBtn", "click Weapon/BuyBtn");
        Assert.Equal("250", Game.Text("Weapon/RecieptLabel"));
        Assert.StartsWith("Level 3", Game.Text("Weapon/EquipLabel"));
        Game.Do("click Weapon/SellBtn");
        Assert.Equal("100", Game.Text("Weapon/RecieptLabel"));
        // Confirming the weapon (100) and one armor level (100) takes gold from 1000 to 800. It
        // saves weapon level 2 with damage 17, and armor level 2 with 105 hitpoints and 5 defense.
        Game.Do("click Weapon/ConfirmBtn", "click Armor/BuyBtn", "click Armor/ConfirmBtn");
        Assert.Equal("800", Game.Text("Gold_Lbl"));
        // Once confirmed, nothing is pending, so the weapon box's confirm button is removed.
        Assert.Null(Game.Find("Weapon/ConfirmBtn"));
        Assert.Equal(2, PlayerPrefs.GetInt("SamuraiWeaponLvl"));
        Assert.Equal(17f, PlayerPrefs.GetFloat("SamuraiDamage"));
        Assert.Equal(2, PlayerPrefs.GetInt("SamuraiArmorLvl"));
        Assert.Equal(105f, PlayerPrefs.GetFloat("SamuraiHitpoints"));
        Assert.Equal(5f, PlayerPrefs.GetFloat("SamuraiDefense"));
        Assert.Equal(800, PlayerPrefs.GetInt("SamuraiGold"));
        Assert.Equal("17 (LS 3.0%)", Game.Text("Atk"));
        Assert.Equal("105", Game.Text("HP"));
        Game.NoExceptions();
    }

    [Fact]
    public void ItemButtonsBuyForAHundredUpToFiveAndDisableOnCapOrGold()
    {
        OpenStatScreen("Ronin");
        // Each item costs 100 and starts at 1. Four LifeVial buys reach the cap of 5 and disable
        // that button alone, leaving 1000 - 400 = 600 gold.
        Game.Do("click LifeVial_Btn", "click LifeVial_Btn", "click LifeVial_Btn", "click LifeVial_Btn");
        Assert.Equal("5", Game.Text("LifeVial_Btn_Lbl"));
        Assert.False(Enabled("LifeVial_Btn"));
        Assert.True(Enabled("JadeStone_Btn"));
        Assert.Equal("600", Game.Text("Gold_Lbl"));
        // Two JadeStone, one TeleTalism and two GlideScope buys cost another 500 and leave 100.
        // TeleTalism stays enabled because its count is below 5 and gold still covers one more.
        Game.Do("click JadeStone_Btn", "click JadeStone_Btn", "click TeleTalism_Btn", "click GlideScope_Btn", "click GlideScope_Btn");
        Assert.Equal("100", Game.Text("Gold_Lbl"));
        Assert.True(Enabled("TeleTalism_Btn"));
        Game.Do("click TeleTalism_Btn");
        Assert.Equal("0", Game.Text("Gold_Lbl"));
        Assert.Equal("3", Game.Text("TeleTalism_Btn_Lbl"));
        // At 0 gold every item button is disabled, including those below the cap.
        Assert.All(new[] { "LifeVial_Btn", "JadeStone_Btn", "GlideScope_Btn", "TeleTalism_Btn" }, b => Assert.False(Enabled(b)));
        Game.NoExceptions();
    }

    [Fact]
    public void RomajiToggleDescriptionAndEscapeClosingPanelsInOrder()
    {
        OpenStatScreen("Samurai", pro: true);
        Game.Do("click ToggleRomaji");
        Assert.Equal("Romaji:Off", Game.Text("RomajiToggle"));
        // Romaji off is saved per class as SamuraiisBlind = 1 and mirrored in GlobalData.isBlind.
        // Turning it on sets both back to 0.
        Assert.Equal(1, PlayerPrefs.GetInt("SamuraiisBlind"));
        Assert.Equal(1, GlobalData.isBlind);
        Game.Do("click ToggleRomaji");
        Assert.Equal("Romaji:On", Game.Text("RomajiToggle"));
        Assert.Equal(0, GlobalData.isBlind);

        Game.Do("click ShowStatDesc");
        // Opening the ability description removes the class model and closes it back. Escape
        // closes open panels first: the description, then the learned list, and only then the stat
        // screen itself.
        Assert.Null(Game.Find("Samurai"));
        Assert.Contains("Samurai Abilities", Game.Text("AbilityDesc"));
        Game.Do("click CloseStatDesc");
        Assert.NotNull(Game.Find("Samurai"));
        Assert.Null(Game.Find("StatDescBox"));

        Game.Do("click ShowStatDesc", "key Escape");
        Assert.Null(Game.Find("StatDescBox"));
        Assert.NotNull(Game.Find("Samurai"));
        Game.Do("click KanjiLister", "key Escape");
        Assert.Null(Game.Find("LearnedBox"));
        Assert.Equal("StatScreen", Engine.ActiveScene);
        // Leaving by Escape saves the unconfirmed item purchase: LifeVial becomes 2 and gold
        // becomes 900.
        Game.Do("click LifeVial_Btn", "key Escape");
        Assert.Equal("Characters", Engine.ActiveScene);
        Assert.Equal(2, PlayerPrefs.GetInt("SamuraiLifeVial"));
        Assert.Equal(900, PlayerPrefs.GetInt("SamuraiGold"));
        Game.NoExceptions();
    }

    [Fact]
    public void RomajiOffOnANewClassHoldsInItsFirstBattle()
    {
        OpenStatScreen("Shinobi");
        // Turns romaji off on a freshly seeded Shinobi, then plays the first stage in onyomi mode.
        Game.Do("click ToggleRomaji", "click ToStageSelect", "wait 0.1", "click stage1", "click LearnKanji", "click KanjiUseOnyomi");
        Game.Do("click StartGame", "wait 1.1", "click hideThis", "click EnemyHolder1");
        var holder = BattleTests.Holder(1);
        // With romaji off, the correct answer label must be one of the kanji's onyomi readings
        // exactly as listed, split on ・. The blind flag saved before the battle is still 1
        // afterwards.
        Assert.Contains(holder.CorrectLabel.text, holder.ThisEnemyKanji.OnyomiReading.Split('・'));
        Assert.Equal(1, PlayerPrefs.GetInt("ShinobiisBlind"));
        Game.NoExceptions();
    }

    [Fact]
    public void LearnedListShowsScoresByLevelSwitchesTabsScrollsAndRemembersTheTab()
    {
        OpenStatScreen("Samurai", pro: true, setup: () =>
        {
            PlayerPrefs.SetString("PlayerKanjisS5", "日00001,学00005,大00002");
            PlayerPrefs.SetString("PlayerKanjisS4", "会00003");
        });
        Game.Do("click KanjiLister");
        // The character camera is removed while the learned list is open and restored when the
        // list closes.
        Assert.Null(Game.Find("CharCamera"));
        var n5 = Game.Text("KanjiList5");
        // Each entry is numbered and shows Simple and Multiple meaning scores, with colour tags on
        // the score and on the meaning. Kanji saved under level 4 appear only in the N4 list.
        Assert.Contains("1. 日\n[sub]Meaning Scores - (Simple) : 1 point / (Multiple) : 0 points", n5);
        Assert.Contains("(Simple) : [00ff00]5 points[-]", n5);
        Assert.Contains("[ffffaa]day[-]", n5);
        Assert.Contains("[ffaaaa]study[-]", n5);
        Assert.Contains("[aaffff]big[-]", n5);
        Assert.Contains("Readings: nichi, jitsu, hi", n5);
        Assert.DoesNotContain("会", n5);
        Assert.Contains("1. 会", Game.Text("KanjiList4"));

        // Switching tabs removes the other level's list and disables the button for the tab that
        // is now shown.
        Game.Do("click Btn4");
        Assert.Null(Game.Find("KanjiList5"));
        Assert.NotNull(Game.Find("KanjiList4"));
        Assert.False(Enabled("Btn4"));
        Assert.True(Enabled("Btn5"));
        Game.Do("drag Thumb -3");
        // Dragging the thumb by -3 leaves the slider at 0.1.
        Assert.Equal(0.1f, Game.Find<UISlider>("SliderInstance").value, 3);
        Game.Do("click CloseList");
        Assert.Null(Game.Find("LearnedBox"));
        Assert.NotNull(Game.Find("CharCamera"));

        // Reopening the list after leaving and reconfirming Samurai shows the N4 tab again, so the
        // last tab is remembered.
        Game.Do("click ToggleRomaji", "key Escape", "click ShowButtons", "click SelectSamurai", "click ConfirmSamurai", "click KanjiLister");
        Assert.NotNull(Game.Find("KanjiList4"));
        Assert.Null(Game.Find("KanjiList5"));
        Game.Do("click Btn5");
        // With romaji now off, readings appear as kana joined by commas, not as romaji.
        Assert.Contains("Readings: ニチ,ジツ,ひ", Game.Text("KanjiList5"));
        Game.NoExceptions();
    }

    [Fact]
    public void CharacterCameraFollowsMarkersAndTurnsOffWithoutTopLeft()
    {
        OpenStatScreen("Shinobi");
        // The camera rect and orthographic size are computed from the TopLeft and BottomRight
        // marker positions after a frame. Deactivating TopLeft disables the camera instead of
        // leaving a stale rect.
        Game.Find("TopLeft").transform.position = new Vector3(-4, 3);
        Game.Find("BottomRight").transform.position = new Vector3(0, -2);
        Game.Do("wait 0.1");
        var camera = Game.Find<Camera>("CharCamera");
        Assert.Equal(0.275f, camera.rect.x, 3);
        Assert.Equal(0.3f, camera.rect.y, 3);
        Assert.Equal(0.225f, camera.rect.width, 3);
        Assert.Equal(0.5f, camera.rect.height, 3);
        Assert.Equal(0.5f, camera.orthographicSize, 3);
        Assert.True(camera.enabled);
        Game.Find("TopLeft").SetActive(false);
        Game.Do("wait 0.1");
        Assert.False(camera.enabled);
        Game.NoExceptions();
    }

    [Fact]
    public void StageButtonSavesAndLoadsStageSelect()
    {
        OpenStatScreen("Samurai");
        // Going to stage select saves the pending JadeStone purchase: count 2 and gold 900.
        Game.Do("click JadeStone_Btn", "click ToStageSelect");
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Assert.Equal(2, PlayerPrefs.GetInt("SamuraiJadeStone"));
        Assert.Equal(900, PlayerPrefs.GetInt("SamuraiGold"));
        Game.NoExceptions();
    }

    [Fact]
    public void TransferDataMovesEveryOldKeyToTheClassAndTheClassKeepsThem()
    {
        string[] ints = { "LifeVial", "JadeStone", "GlidedScope", "TeleTalism", "WeaponLvl", "ArmorLvl", "AccessoryLvl", "Gold" };
        string[] floats = { "Damage", "Defense", "Evasion", "Recovery", "Block", "CritChance", "CritDamage", "Hitpoints" };
        Game.Start("Boot");
        // Old-style prefs without a class prefix: each int gets i + 2 and each float gets i + 0.5,
        // so Gold (index 7) is 9 and WeaponLvl (index 4) is 6.
        PlayerPrefs.SetString("Class", "Shinobi");
        PlayerPrefs.SetInt("isBlind", 1);
        for (int i = 0; i < ints.Length; i++) PlayerPrefs.SetInt(ints[i], i + 2);
        for (int i = 0; i < floats.Length; i++) PlayerPrefs.SetFloat(floats[i], i + 0.5f);
        // Reaching Characters copies every old key under the "Shinobi" prefix and deletes the
        // unprefixed keys, including Class and isBlind.
        Game.Do("click StartGame");

        for (int i = 0; i < ints.Length; i++) Assert.Equal(i + 2, PlayerPrefs.GetInt("Shinobi" + ints[i]));
        for (int i = 0; i < floats.Length; i++) Assert.Equal(i + 0.5f, PlayerPrefs.GetFloat("Shinobi" + floats[i]));
        Assert.Equal(1, PlayerPrefs.GetInt("ShinobiisBlind"));
        Assert.All(ints.Concat(floats).Concat(new[] { "Class", "isBlind" }), k => Assert.False(PlayerPrefs.HasKey(k)));

        Game.Do("click ShowButtons", "click SelectShinobi", "click ConfirmShinobi");
        // Confirming Shinobi then uses the moved values rather than seeding defaults, so gold
        // shows 9.
        Assert.Equal("9", Game.Text("Gold_Lbl"));
        Assert.Equal(6, PlayerPrefs.GetInt("ShinobiWeaponLvl"));
        Game.NoExceptions();
    }

    [Fact]
    public void ScoresRoundTripThroughEveryModeKey()
    {
        Game.Start("Boot");
        StageConfig.KanjiMode = true;
        // Each tuple is the key suffix and the reading, ReadingOpt and multi settings that select
        // it: "" for multi meaning, "S" for single meaning, and "R", "RO", "RK" for ReadingOpt 3,
        // 1 and 2.
        var modes = new[] { ("", false, 1, true), ("S", false, 1, false), ("R", true, 3, false), ("RO", true, 1, false), ("RK", true, 2, false) };
        for (int i = 0; i < modes.Length; i++)
        {
            var (suffix, reading, opt, multi) = modes[i];
            StageConfig.KanjiReading = reading;
            StageConfig.ReadingOpt = opt;
            StageConfig.multi = multi;
            // Saving 日 and then 月 with no score stores each as 00001. Saving 日 again with n
            // overwrites its entry in place, so 日 keeps first position and 月 keeps 1.
            new KanjiScore { Kanji = "日", KLevel = 4 }.SaveToPlayerPrefs();
            new KanjiScore { Kanji = "月", KLevel = 4 }.SaveToPlayerPrefs();
            int n = 10 + i;
            new KanjiScore { Kanji = "日", KLevel = 4, Score = n, SScore = n, RScore = n, ROScore = n, RKScore = n }.SaveToPlayerPrefs();
            Assert.Equal("日000" + n + ",月00001", PlayerPrefs.GetString("PlayerKanjis" + suffix + "4"));
        }

        KanjiLibrary.LoadUpScores();
        var day = GlobalData.KanjiScores.Single(k => k.Kanji == "日");
        Assert.Equal(4, day.KLevel);
        // Loading merges all five mode keys into one entry per kanji, so 日 gets 10 to 14 in mode
        // order.
        Assert.Equal(new[] { 10, 11, 12, 13, 14 }, new[] { day.Score, day.SScore, day.RScore, day.ROScore, day.RKScore });
        var month = GlobalData.KanjiScores.Single(k => k.Kanji == "月");
        Assert.Equal((1, 1), (month.Score, month.SScore));
    }

    [Fact]
    public void EquipBoxPendingCostFollowsBuysAndSellsAndConfirmNeedsTheGold()
    {
        // Ronin starts with 250 gold at weapon level 1, so confirming is allowed only while the
        // pending cost is at most 250.
        OpenStatScreen("Ronin", setup: () => Saved("Ronin", 250, 1));
        Game.Do("click Weapon/BuyBtn");
        Assert.Equal("100", Game.Text("Weapon/RecieptLabel"));
        Game.Do("click Weapon/BuyBtn");
        Assert.Equal("250", Game.Text("Weapon/RecieptLabel"));
        Assert.True(Enabled("Weapon/ConfirmBtn"));
        // A third buy makes the cost 100 + 150 + 200 = 450, which is more than 250, so confirm is
        // disabled but the queue is kept.
        Game.Do("click Weapon/BuyBtn");
        Assert.Equal("450", Game.Text("Weapon/RecieptLabel"));
        Assert.False(Enabled("Weapon/ConfirmBtn"));
        Game.Do("click Weapon/SellBtn", "click Weapon/SellBtn");
        Assert.Equal("100", Game.Text("Weapon/RecieptLabel"));
        // Selling the last queued level removes the receipt and the confirm button. Sell is
        // disabled because the saved level cannot be sold.
        Game.Do("click Weapon/SellBtn");
        Assert.Null(Game.Find("Weapon/RecieptLabel"));
        Assert.Null(Game.Find("Weapon/ConfirmBtn"));
        Assert.False(Enabled("Weapon/SellBtn"));
        // Buying two levels again costs exactly 250, so confirming leaves 0 gold and weapon level
        // 3, and the 100-gold item buttons are disabled.
        Game.Do("click Weapon/BuyBtn", "click Weapon/BuyBtn", "click Weapon/ConfirmBtn");
        Assert.Equal("0", Game.Text("Gold_Lbl"));
        Assert.Equal(3, PlayerPrefs.GetInt("RoninWeaponLvl"));
        Assert.False(Enabled("LifeVial_Btn"));
        Game.NoExceptions();
    }

    [Fact]
    public void LevelLimitIs50Then100AfterN5ToN2GuardiansThen200AfterAllFiveNineTimes()
    {
        // Each tier pairs boss-defeat counts with the expected cap. Index i writes N(5 - i)BD, so
        // the four-entry arrays cover N5 to N2. A single N1 count of 8 keeps the cap at 100, and
        // only all five at 9 lift it to 200.
        var tiers = new[] { (new int[0], 50), (new[] { 1, 1, 1, 1 }, 100), (new[] { 9, 9, 9, 9, 8 }, 100), (new[] { 9, 9, 9, 9, 9 }, 200) };
        foreach (var (defeats, limit) in tiers)
        {
            OpenStatScreen("Ronin", setup: () =>
            {
                // Saving the weapon two below the limit leaves room for one queued buy. The second
                // buy reaches the limit and disables the buy button.
                Saved("Ronin", 100000, limit - 2);
                for (int i = 0; i < defeats.Length; i++) PlayerPrefs.SetInt("N" + (5 - i) + "BD", defeats[i]);
            });
            Assert.Equal(limit, GlobalData.limitx);
            Game.Do("click Weapon/BuyBtn");
            Assert.True(Enabled("Weapon/BuyBtn"));
            Game.Do("click Weapon/BuyBtn");
            Assert.False(Enabled("Weapon/BuyBtn"));
            Game.NoExceptions();
        }
        // A box saved at the limit queues and charges nothing.
        OpenStatScreen("Ronin", setup: () => Saved("Ronin", 100000, 50));
        // With no defeats the limit is 50. At level 50 a buy queues nothing, shows no receipt and
        // leaves the button disabled.
        Game.Do("click Weapon/BuyBtn");
        Assert.Null(Game.Find("Weapon/RecieptLabel"));
        Assert.False(Enabled("Weapon/BuyBtn"));
    }
}
