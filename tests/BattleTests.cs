/*
 * Drives the battle and stage-select scenes end to end and checks the battle rules directly.
 * Helpers build each case: Hero resets the game through Game.Start and saves a Ronin, and Stage
 * then sets the level and mode, runs an optional config callback and loads the stage scene. Spawn
 * and Wrong work on an enemy holder of that running battle. The tests share static state
 * (GlobalData, StageConfig, KanjiLibrary, PlayerPrefs), so each one starts from Hero or Stage,
 * which reset it. Most end with Game.NoExceptions, which fails on any exception the engine logged.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>A new Ronin saved by the class screen, with sound on.</summary>
    internal static void Hero()
    {
        // The engine and all globals are reset first, so the sound preference and the saved class
        // below land on a clean state.
        Game.Start("Boot");
        PlayerPrefs.SetString("SoundState", "true");
        // A bare picker is built outside any scene only to run SelectCharacter, the class screen's
        // own saving step.
        new GameObject("CharPickMgt").AddComponent<CharPickMgt>().SelectCharacter("Ronin");
    }

    internal static void Load(string scene)
    {
        // Loads at once, then steps one frame through Host.Step, so the caller sees the scene
        // after its first frame.
        Engine.LoadSceneNow(scene);
        Engine.Frame(Host.Step);
    }

    /// <summary>The saved hero on stage n in kanji mode (simple meanings unless the caller sets otherwise), running.</summary>
    internal static BattleScreenMgt Stage(int n = 1, Action config = null)
    {
        Hero();
        StageConfig.KanjiMode = true;
        // Stage and level run opposite ways: stage 1 gives level 5, which matches the JLPT5 labels
        // asserted below, and stage 5 gives level 1.
        GlobalData.SelectedLevel = 6 - n;
        // Runs after the defaults above and before loading, so the callback can override any of
        // them for the scene's start.
        config?.Invoke();
        Load("stage" + n);
        return BattleScreenMgt.instance;
    }

    internal static void StageSelect()
    {
        Hero();
        Load("StageSelectScreen");
    }

    internal static EnemyHolder Holder(int n) { return Game.Find<EnemyHolder>("EnemyHolder" + n); }

    /// <summary>Puts a fresh monster with that much HP into the holder with a kanji of the batch.</summary>
    internal static EnemyEntity Spawn(EnemyHolder holder, float hp, string kanji = null)
    {
        // Clones the stage's first enemy prefab, and the holder takes it over before its HP is
        // set.
        var enemy = UnityEngine.Object.Instantiate(BattleScreenMgt.instance.StageData.EnemyToSpawn[0]);
        holder.LoadEnemyEntity(enemy);
        // Both the base and the current HP are set, so the bar starts full; the gold test relies
        // on a 1 HP enemy dying to one correct answer.
        enemy.Hitpoints = enemy.ComputedHitpoints = hp;
        // Without a kanji argument, the first kanji of the current batch is used.
        holder.AssignKanji(kanji ?? KanjiLibrary.instance.CurrentKanjiGroup[0].Kanji);
        return enemy;
    }

    /// <summary>
    /// Returns the object name rather than the text, because Game.Do clicks by name; First throws
    /// if every meaning label is the correct one.
    /// </summary>
    internal static string Wrong(EnemyHolder holder) { return holder.MeaningLabels.First(l => l != holder.CorrectLabel).name; }

    // Jobs, through the example's scenes.

    [Fact]
    public void StageSelectShowsModePanelGoesBackAndLoadsStageAfterFade()
    {
        StageSelect();
        // The mode panel stays hidden until a stage is clicked.
        Assert.Null(Game.Find("SelectMode"));
        Game.Do("click stage2");
        Assert.Equal("Cliffside of Treants", Game.Text("StageLabel"));
        Assert.Equal("JLPT Level 4", Game.Text("JLPTLabel"));
        Game.Do("wait 1.1");
        // Once the list has faded out, its TweenColor factor is expected at 0.
        Assert.Equal(0f, Game.Find<TweenColor>("StageList").factor);
        Game.Do("click ReturnToPicking");
        Assert.Null(Game.Find("SelectMode"));
        // Escape closes the panel the same way ReturnToPicking does, and the screen stays on stage
        // select.
        Game.Do("click stage1", "key Escape");
        Assert.Null(Game.Find("SelectMode"));
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);

        // Half a second in, the loading label is up and the music is fading, yet the scene has not
        // switched; after 1.1 s in total, stage1 is active with its own track.
        Game.Do("click stage1", "click StartGame", "wait 0.5");
        Assert.StartsWith("Loading...", Game.Text("Loaden"));
        Assert.True(Audio_Mgt.instance.BGM_Source.volume < 0.7f);
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Game.Do("wait 0.6");
        Assert.Equal("stage1", Engine.ActiveScene);
        Assert.Equal("Accursed Dojo", Audio_Mgt.instance.BGM_Source.clip.name);

        Load("StageSelectScreen");
        Game.Do("click StatScreen");
        Assert.StartsWith("Loading...", Game.Text("Loaden"));
        Game.Do("wait 1.1");
        Assert.Equal("StatScreen", Engine.ActiveScene);
        // 0.1 s after going back is clicked, Escape has still not moved the scene away from
        // StatScreen.
        Game.Do("click ToStageSelect", "wait 0.1", "key Escape");
        Assert.Equal("StatScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void ModeButtonsSetStageConfigAndMarksAndTheBattleQuizzesInThatMode()
    {
        StageSelect();
        // Katakana sets KanaOpt to 2 and Both sets it to 3, and each lights only its own marker.
        Game.Do("click stage1", "click KanaUseKatakana");
        Assert.Equal(2, StageConfig.KanaOpt);
        Assert.NotNull(Game.Find("KatakanaSelect"));
        Assert.Null(Game.Find("HiraganaSelect"));
        Game.Do("click KanaUseBoth");
        Assert.Equal(3, StageConfig.KanaOpt);
        Assert.NotNull(Game.Find("BothSelect"));

        Game.Do("click LearnKanji");
        Assert.True(StageConfig.KanjiMode);
        Assert.Null(Game.Find("KanaObjects"));
        Assert.NotNull(Game.Find("KanaDim"));
        Game.Do("click KanjiUseMulti");
        Assert.True(StageConfig.multi);
        Assert.NotNull(Game.Find("MultiMeaningSelect"));
        Assert.Null(Game.Find("MeaningSelect"));
        Game.Do("click KanjiUseReading");
        // One click on reading mode turns multi off and sets reading option 3 and review option 1.
        Assert.Equal((true, false, 3, 1), (StageConfig.KanjiReading, StageConfig.multi, StageConfig.ReadingOpt, StageConfig.ReviewOpt));
        Assert.NotNull(Game.Find("ReadingCheck"));
        Assert.Null(Game.Find("MeaningCheck"));
        Game.Do("click KanjiUseOnyomi");
        Assert.Equal((1, 1), (StageConfig.ReadingOpt, StageConfig.ReviewOpt));
        Game.Do("click KanjiUseMeaning");
        // Switching back to meanings turns reading off and sets review option 2.
        Assert.Equal((false, 2), (StageConfig.KanjiReading, StageConfig.ReviewOpt));
        Assert.Null(Game.Find("ReadingCheck"));
        Assert.NotNull(Game.Find("MeaningCheck"));
        Game.Do("click KanjiCheckWordGem");
        Assert.False(StageConfig.ShowGems);
        Assert.Null(Game.Find("WordGemCheck"));
        Game.Do("click KanjiUseKunyomi");
        Assert.Equal((true, 2, 1), (StageConfig.KanjiReading, StageConfig.ReadingOpt, StageConfig.ReviewOpt));
        Assert.NotNull(Game.Find("KunyomiSelect"));

        // After the fade into the battle, the first holder is opened in kunyomi mode.
        Game.Do("click StartGame", "wait 1.1", "click hideThis", "click EnemyHolder1");
        Assert.StartsWith("JLPT5 - Kunyomi Readings", Game.Text("JLPTScorer"));
        var holder = Holder(1);
        var lib = KanjiLibrary.instance;
        // The right answer is one kunyomi reading converted to romaji, and the reading line under
        // the enemy shows one of its meanings.
        Assert.Contains(holder.CorrectLabel.text, holder.ThisEnemyKanji.KunyomiReading.Split('・').Select(lib.ConvertToRomaji));
        Assert.Contains(Game.Text("EnemyHolder1/FXHandler_Ref/Reading_Text"), holder.ThisEnemyKanji.Meaning.Split(';'));
        Game.NoExceptions();
    }

    [Fact]
    public void RunningCountsDownShowsReviewRegeneratesLoopsCameraAndStartsEncounterAtZero()
    {
        // With review option 3 and blind mode set before load, the sheet is expected to list the
        // batch's five kanji, separated by blank lines.
        var battle = Stage(1, () => { StageConfig.ReviewOpt = 3; GlobalData.isBlind = 1; });
        Assert.Equal("60", Game.Text("Timer_Indicator"));
        var entries = Game.Text("ReviewLabel").Split("\r\n\r\n");
        Assert.Equal(5, entries.Length);
        var batch = KanjiLibrary.instance.CurrentKanjiGroup;
        for (int i = 0; i < 5; i++)
        {
            // Each entry opens with the kanji, its concise meaning in a [sub] tag and a newline,
            // and names the kanji's first onyomi reading.
            Assert.StartsWith(batch[i].Kanji + " : [sub]" + batch[i].Concise + "[-]\n", entries[i]);
            Assert.Contains(batch[i].OnyomiReading.Split('・')[0], entries[i]);
        }
        // In multi mode a kanji none of whose meanings is in a word list still gets its entry.
        StageConfig.multi = true;
        foreach (var k in KanjiLibrary.instance.ActiveJLPT) k.Nouns = k.Verbs = k.Adjectives = k.Extras = "";
        battle.ReviewSheetMgt.PopulateNewBatch();
        Assert.Equal(5, Game.Text("ReviewLabel").Split("\r\n\r\n").Length);
        // Multi is turned back off so the rest of the case runs in single-meaning mode.
        StageConfig.multi = false;

        var camera = Game.Find("Main Camera").transform;
        // Two seconds take the timer from 60 to 58 and the camera to about x = -2; by 5.2 s the
        // camera has wrapped back to between -0.5 and 0.
        Game.Do("wait 2");
        Assert.Equal("58", Game.Text("Timer_Indicator"));
        Assert.InRange(camera.position.x, -2.1f, -1.9f);
        Game.Do("wait 3.2");
        Assert.InRange(camera.position.x, -0.5f, 0f);
        Game.NoExceptions();

        // Without the review sheet, HP regenerates while running and the countdown starts the encounter.
        battle = Stage(1, () => StageConfig.ReviewOpt = 0);
        // One second of running at 10 HP adds about 0.3 HP, which is checked as the range 10.25 to
        // 10.35.
        battle.PlayerCharacter.ComputedHitpoints = 10;
        Game.Do("wait 1");
        Assert.InRange(battle.PlayerCharacter.ComputedHitpoints, 10.25f, 10.35f);
        Assert.Empty(battle.EnemyCharacters);
        // Without the sheet the countdown is 2 to 4 s, as the countdown case shows, so 4.5 s in
        // total is enough for enemies to appear.
        Game.Do("wait 3.5");
        Assert.NotEmpty(battle.EnemyCharacters);
        Game.NoExceptions();
    }

    [Fact]
    public void EncounterScoresRightChoicesPunishesWrongOnesAndReturnsToRunning()
    {
        var battle = Stage(1, () => StageConfig.ShowGems = false);
        Game.Do("click hideThis");
        // An encounter holds one to three enemies, which fill the first holders in order, each
        // labelled with the matching KanjiUsed entry.
        int count = battle.EnemyCharacters.Count;
        Assert.InRange(count, 1, 3);
        var holders = battle.EnemyHolders.Take(count).ToList();
        Assert.All(holders, h => Assert.Equal(battle.KanjiUsed[holders.IndexOf(h)], h.KanjiLabel.text));
        var player = battle.PlayerCharacter;
        var first = holders[0];

        // Clicking a holder opens its answer panel, with four non-empty meaning labels and the
        // first reading, in romaji, under the enemy.
        Game.Do("click EnemyHolder1");
        Assert.NotNull(Game.Find("EnemyHolder1/UIComponent"));
        Assert.All(first.MeaningLabels, l => Assert.NotEmpty(l.text));
        Assert.Equal(KanjiLibrary.instance.ConvertToRomaji(first.ThisEnemyKanji.Reading.Split('・')[0]), Game.Text("EnemyHolder1/FXHandler_Ref/Reading_Text"));

        string kanji = first.KanjiLabel.text;
        // The kanji is added twice, yet Single below expects the score list to keep one entry for
        // it.
        KanjiLibrary.AddKanji(kanji);
        KanjiLibrary.AddKanji(kanji);
        float hp = player.ComputedHitpoints;
        // A wrong pick resets the combo, sets the kanji's score to 1, costs the player HP, and
        // shows a negative number over the player, with ! when the hit is a crit.
        Game.Do("click " + Wrong(first), "wait 0.2");
        Assert.Equal(0, battle.Combo);
        Assert.Equal(1, GlobalData.KanjiScores.Single(k => k.Kanji == kanji).SScore);
        Assert.True(player.ComputedHitpoints < hp);
        Assert.Matches("^-\\d+!?$", Game.Text("PEntity_Handler/Reading_Text"));

        // With block at 1, a correct pick is blocked: there is no damage and no reading line, but
        // the kanji's score still rises to 2.
        first.EnemyEntity.ComputedBlock = 1;
        Game.Do("click EnemyHolder1", "click " + first.CorrectLabel.name);
        Assert.Equal("-Blocked", Game.Text("EnemyHolder1/FXHandler_Ref/DamageLabel"));
        Assert.Empty(Game.Text("EnemyHolder1/FXHandler_Ref/Reading_Text"));
        Assert.Equal(2, GlobalData.KanjiScores.Single(k => k.Kanji == kanji).SScore);
        first.EnemyEntity.ComputedBlock = 0;

        hp = player.ComputedHitpoints;
        Game.Find<FX_Handler>("PEntity_Handler").alpaca = null; // as Start leaves it on a label with no fade
        // Every enemy's action timer is pushed to 5 except the first one's, which is set to 0, so
        // only the first enemy attacks in the next 0.1 s.
        foreach (var holder in holders) holder.EnemyEntity.CurrentAction_Time = 5;
        first.EnemyEntity.CurrentAction_Time = 0;
        Game.Do("wait 0.1");
        Assert.True(player.ComputedHitpoints < hp);
        Game.Do("wait 1");
        // A second later, the player's damage number has been cleared.
        Assert.Empty(Game.Text("PEntity_Handler/Reading_Text"));

        int gold = player.Gold, combo = battle.Combo, kills = 0;
        // Answers each holder correctly until its enemy dies, pushing its timer back to 5 before
        // every answer so it cannot strike in between.
        foreach (var holder in holders)
            while (holder.EnemyEntity != null)
            {
                holder.EnemyEntity.CurrentAction_Time = 5;
                string answered = holder.KanjiLabel.text;
                Game.Do("click " + holder.name, "click " + holder.CorrectLabel.name);
                Assert.Equal(++combo, battle.Combo);
                // Each correct answer is saved under PlayerKanjisS5 as the kanji followed by 0000.
                Assert.Contains(answered + "0000", PlayerPrefs.GetString("PlayerKanjisS5"));
                if (holder.EnemyEntity == null) kills++;
                else Assert.True(holder.EnemyEntity.ComputedHitpoints < holder.EnemyEntity.Hitpoints);
            }
        // Each kill pays 10 gold in simple-meaning mode, and the new total is already saved under
        // RoninGold.
        Assert.Equal(gold + 10 * kills, player.Gold);
        Assert.Equal(player.Gold, PlayerPrefs.GetInt("RoninGold"));
        // 2.2 s after the last kill, the encounter is gone and running resumes with the review
        // sheet and a fresh 60 s timer.
        Game.Do("wait 2.2");
        Assert.Empty(battle.EnemyCharacters);
        Assert.NotNull(Game.Find("ReviewSheet"));
        Assert.Equal("60", Game.Text("Timer_Indicator"));
        Game.NoExceptions();
    }

    [Fact]
    public void HudShowsHitPointsAndProgressLine()
    {
        var battle = Stage();
        Assert.Equal("80/80", Game.Text("PlayerHPVal"));
        // At stage 1 the player starts with 80 HP and 1000 gold, the level counts 17 kanji, and
        // the guardian is 15 wins away.
        Assert.Equal("JLPT5 - Meanings (simple) | Score : 0% (0/17)\nGold : [ffff00]1000[-] | Combo : [00ff00]0[-] | Boss : 15 turns", Game.Text("JLPTScorer"));
        Game.Do("click hideThis", "wait 0.1");
        Assert.Equal("40/40", Game.Text("HPVal1"));
        Assert.Equal(1f, Game.Find<UISprite>("HPBar1").fillAmount);
        // The bars show current HP over base HP: 10 of 40 and 20 of 80 both fill 0.25.
        battle.EnemyHolders[0].EnemyEntity.ComputedHitpoints = 10;
        battle.PlayerCharacter.ComputedHitpoints = 20;
        Game.Do("wait 0.1");
        Assert.Equal("10/40", Game.Text("HPVal1"));
        Assert.Equal(0.25f, Game.Find<UISprite>("HPBar1").fillAmount);
        Assert.Equal("20/80", Game.Text("PlayerHPVal"));
        Assert.Equal(0.25f, Game.Find<UISprite>("PlayerHPBar").fillAmount);

        // Scoring every level-5 kanji at 5 makes the score 100% and highlights it; Tenacity 14 of
        // the 15 needed leaves 1 turn, written in the singular and highlighted.
        foreach (var k in KanjiLibrary.instance.DB5) GlobalData.KanjiScores.Add(new KanjiScore { Kanji = k.Kanji, SScore = 5 });
        battle.Tenacity = 14;
        BattleUI.instance.UpdateJLPTProgress();
        Assert.Equal("JLPT5 - Meanings (simple) | Score : [00ff99]100% (17/17)[-]\nGold : [ffff00]1000[-] | Combo : [00ff00]0[-] | Boss : [ffff00]1 turn[-]", Game.Text("JLPTScorer"));
        Game.NoExceptions();
    }

    [Fact]
    public void EscapeInBattleReturnsToStageSelect()
    {
        // Pro mode at stage 3 plays that stage's track, and Escape goes straight back to stage
        // select.
        Stage(3, () => GlobalData.isPro = true);
        Assert.Equal("Temple of Heavenly Spears", Audio_Mgt.instance.BGM_Source.clip.name);
        Game.Do("key Escape");
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    // Rules.

    static string Plain(string text) { return Regex.Replace(text, "\\[[0-9a-f]{6}\\]|\\[-\\]", "").Trim(); }

    [Fact]
    public async Task AssignKanjiGivesExactlyOneRightAnswerInEveryModeAndEnds()
    {
        Stage();
        var holder = Holder(1);
        var lib = KanjiLibrary.instance;
        holder.EnemyEntity = UnityEngine.Object.Instantiate(BattleScreenMgt.instance.StageData.EnemyToSpawn[0]);
        // Each tuple holds kanji mode, reading mode, multi and reading option; the last tuple is
        // kana mode.
        var modes = new (bool kanji, bool reading, bool multi, int opt)[] {
            (true, false, false, 1), (true, false, true, 1), (true, true, false, 1), (true, true, false, 2), (true, true, false, 3), (false, false, false, 1) };
        // Kanji modes run at levels 5 and 4, and kana mode uses level 0.
        foreach (var mode in modes)
            foreach (int level in mode.kanji ? new[] { 5, 4 } : new[] { 0 })
            {
                (StageConfig.KanjiMode, StageConfig.KanjiReading, StageConfig.multi, StageConfig.ReadingOpt, StageConfig.KanaOpt) = (mode.kanji, mode.reading, mode.multi, mode.opt, 3);
                if (mode.kanji) lib.InitKanjiGroup(); else lib.InitKanaGroup();
                lib.CurrentJLPT = level;
                lib.CurrentKanjiGroup = lib.ActiveJLPT.ToList();
                // Every kanji of the level is assigned ten times, so the random choice of the
                // other answers gets many tries.
                foreach (var k in Enumerable.Repeat(lib.ActiveJLPT, 10).SelectMany(l => l))
                {
                    // Reading answers match once dashes and dots are removed, multi answers match
                    // once Plain strips their tags, and kana and simple meaning answers must match
                    // exactly.
                    Func<string, bool> right = !mode.kanji ? t => t == k.Reading
                        : mode.reading ? t => k.ConvertedReadingForComparison.Contains(t.Replace("-", "").Replace(".", ""))
                        : mode.multi ? t => k.ConvertedMeaning.Contains(Plain(t))
                        : t => t == k.Concise;
                    // AssignKanji runs on a worker task that must finish within 5 s, so an
                    // assignment that never returns fails the case instead of hanging it.
                    var assign = Task.Run(() => holder.AssignKanji(k.Kanji));
                    Assert.Same(assign, await Task.WhenAny(assign, Task.Delay(5000)));
                    await assign;
                    // Exactly one of the four labels is right, all four texts differ, and the
                    // right one is CorrectLabel.
                    Assert.Single(holder.MeaningLabels, l => right(l.text));
                    Assert.Equal(4, holder.MeaningLabels.Select(l => l.text).Distinct().Count());
                    Assert.True(right(holder.CorrectLabel.text), mode + " " + k.Kanji + ": " + holder.CorrectLabel.text);
                }
            }
        Game.NoExceptions();
    }

    [Fact]
    public void PlayerAttackBlockEvasionCritDefenceFloorAndLifesteal()
    {
        var player = Stage().PlayerCharacter;
        var enemy = new GameObject("Target").AddComponent<EnemyEntity>();
        player.WeaponLvl = 1;
        player.Hitpoints = 100;
        player.ComputedHitpoints = 50;
        player.ComputedDamage = 20;
        // With crit chance -1 the hit is not critical, as the plain 15 below shows.
        player.ComputedCritChance = -1;
        player.ComputedCritDamage = 0.5f;
        player.ComputedRecovery = 0.5f;
        enemy.ComputedHitpoints = 100;
        enemy.ComputedDefense = 5;

        // Block 1 and evasion 1.05 each make the hit miss outright.
        enemy.ComputedBlock = 1;
        Assert.Equal("Blocked", player.Attack(enemy.gameObject));
        enemy.ComputedBlock = 0;
        enemy.ComputedEvasion = 1.05f;
        Assert.Equal("Evaded", player.Attack(enemy.gameObject));
        enemy.ComputedEvasion = 0;
        // 20 damage less 5 defence deals 15, and lifesteal at recovery 0.5 heals 7.5, taking the
        // player from 50 to 57.5.
        Assert.Equal("15", player.Attack(enemy.gameObject));
        Assert.Equal(85, enemy.ComputedHitpoints);
        Assert.Equal(57.5f, player.ComputedHitpoints);
        player.ComputedCritChance = 1;
        // The crit deals 45, marked with !, and heals 22.5, taking the player from 57.5 to 80 and
        // the enemy from 85 to 40.
        Assert.Equal("45!", player.Attack(enemy.gameObject));
        Assert.Equal(80, player.ComputedHitpoints);
        player.ComputedHitpoints = 99;
        player.ComputedCritChance = -1;
        player.ComputedDamage = 1;
        // 1 damage against 5 defence still deals the floor of 1, so the enemy goes from 40 to 39
        // and the player heals 0.5.
        Assert.Equal("1", player.Attack(enemy.gameObject));
        Assert.Equal(39, enemy.ComputedHitpoints);
        Assert.Equal(99.5f, player.ComputedHitpoints);
        player.ComputedDamage = 50;
        // This hit deals 45, and its 22.5 of lifesteal is capped at the player's 100 base HP.
        player.Attack(enemy.gameObject);
        Assert.Equal(100, player.ComputedHitpoints);
        Game.NoExceptions();
    }

    [Fact]
    public void EnemyAttackBlockEvasionCritDefenceFloorAndGuardianHealing()
    {
        var player = Stage().PlayerCharacter;
        var enemy = new GameObject("Striker").AddComponent<EnemyEntity>();
        enemy.ComputedDamage = 8;
        enemy.ComputedCritChance = -1;
        enemy.ComputedCritDamage = 0.5f;
        player.ComputedDefense = 3;
        player.ComputedHitpoints = 50;

        player.ComputedBlock = 1;
        // Block and evasion at 1 each stop the hit.
        Assert.Equal("Blocked", enemy.Attack(player.gameObject));
        player.ComputedBlock = 0;
        player.ComputedEvasion = 1;
        Assert.Equal("Evaded", enemy.Attack(player.gameObject, true));
        player.ComputedEvasion = 0;
        // With the second argument true, all 8 damage lands; without it, defence 3 cuts the hit to
        // 5, so the player goes 50 - 8 - 5 = 37.
        Assert.Equal("8", enemy.Attack(player.gameObject, true));
        Assert.Equal("5", enemy.Attack(player.gameObject));
        Assert.Equal(37, player.ComputedHitpoints);
        enemy.ComputedCritChance = 1;
        // A crit with the flag set deals 20, marked with !.
        Assert.Equal("20!", enemy.Attack(player.gameObject, true));

        enemy.ComputedCritChance = -1;
        enemy.Action_Time = 8;
        enemy.ComputedDamage = 0;
        // Even with no damage and Action_Time 8, the hit is expected to deal 1 to 4.
        Assert.InRange(int.Parse(enemy.Attack(player.gameObject)), 1, 4);
        player.ComputedHitpoints = 5;
        enemy.ComputedDamage = 8;
        // 8 damage against 5 HP leaves exactly 0, not a negative value.
        enemy.Attack(player.gameObject, true);
        Assert.Equal(0, player.ComputedHitpoints);

        player.ComputedHitpoints = 50;
        enemy.isBoss = true;
        enemy.Hitpoints = 200;
        enemy.ComputedHitpoints = 100;
        enemy.ComputedRecovery = 0.1f;
        enemy.ComputedDamage = 20;
        // The boss regains 2 HP, 0.1 of the 20 it dealt, so 100 becomes 102.
        enemy.Attack(player.gameObject, true);
        Assert.Equal(102, enemy.ComputedHitpoints, 3);
        enemy.ComputedHitpoints = 199;
        // From 199, the same heal is capped at the 200 base HP.
        enemy.Attack(player.gameObject, true);
        Assert.Equal(200, enemy.ComputedHitpoints);
        Game.NoExceptions();
    }

    [Fact]
    public void GoldRewardFollowsTheQuizMode()
    {
        var battle = Stage();
        var holder = Holder(1);
        // Each tuple ends with the gold a kill pays in that mode: 10 for simple meanings and
        // reading option 1, 15 for multi and reading option 3, and 3 for kana.
        var modes = new (bool kanji, bool reading, bool multi, int opt, int gold)[] {
            (true, false, false, 1, 10), (true, false, true, 1, 15), (true, true, false, 3, 15), (true, true, false, 1, 10), (false, false, false, 1, 3) };
        foreach (var mode in modes)
        {
            (StageConfig.KanjiMode, StageConfig.KanjiReading, StageConfig.multi, StageConfig.ReadingOpt) = (mode.kanji, mode.reading, mode.multi, mode.opt);
            // The 1 HP enemy dies to the correct answer, so each pass is exactly one kill.
            Spawn(holder, 1);
            int gold = battle.PlayerCharacter.Gold;
            holder.TriggerPlayerAttack(holder.CorrectLabel.gameObject);
            Assert.Null(holder.EnemyEntity);
            Assert.Equal(gold + mode.gold, battle.PlayerCharacter.Gold);
        }
        // The one kana kill leaves the kana score pool, which Game.Start sets to 0, at 1.
        Assert.Equal(1, GlobalData.KanaScorePool);
        Game.NoExceptions();
    }

    [Fact]
    public void EndEncounterCountdownFollowsJlptLevelAndReviewOption()
    {
        // Stage n is level 6 - n, and the countdown drops by 5 s per stage: stage 1 (level 5)
        // gives 60 and stage 5 (level 1) gives 40.
        foreach (var (stage, seconds) in new[] { (1, "60"), (2, "55"), (3, "50"), (4, "45"), (5, "40") })
        {
            Stage(stage, () => GlobalData.isPro = true);
            Assert.Equal(seconds, Game.Text("Timer_Indicator"));
        }
        // Kana mode at stage 1 also gets 60; with review off, no sheet shows and the countdown is
        // 2 to 4.
        Stage(1, () => StageConfig.KanjiMode = false);
        Assert.Equal("60", Game.Text("Timer_Indicator"));
        Stage(1, () => StageConfig.ReviewOpt = 0);
        Assert.Null(Game.Find("ReviewSheet"));
        Assert.Contains(Game.Text("Timer_Indicator"), new[] { "2", "3", "4" });
        Game.NoExceptions();
    }

    [Fact]
    public void GuardianComesAfterTheLevelsThresholdOfWins()
    {
        // Wins needed for the guardian: 15 on stages 1 and 2, 20 on stages 3 and 4, and 25 on
        // stage 5.
        foreach (var (stage, threshold) in new[] { (1, 15), (2, 15), (3, 20), (4, 20), (5, 25) })
        {
            var battle = Stage(stage, () => GlobalData.isPro = true);
            battle.Tenacity = threshold - 1;
            battle.InitiateEncounter();
            Assert.False(battle.isBoss);
            battle.ClearEncounter();
            battle.Tenacity = threshold;
            // Reaching the threshold exactly makes the encounter a boss encounter, with the
            // guardian in the first holder.
            battle.InitiateEncounter();
            Assert.True(battle.isBoss);
            Assert.True(battle.EnemyHolders[0].EnemyEntity.isBoss);
        }
        Game.NoExceptions();
    }

    [Fact]
    public void ReviewSheetForcesTwoUnmasteredKanjiPastNinetyPercentMastery()
    {
        var review = Stage().ReviewSheetMgt;
        var lib = KanjiLibrary.instance;
        // The active pool becomes levels 5 and 4, with every kanji mastered except the first three
        // of level 4.
        lib.ActiveJLPT = lib.DB5.Concat(lib.DB4).ToArray();
        foreach (var k in lib.ActiveJLPT.Except(lib.DB4.Take(3))) GlobalData.KanjiScores.Add(new KanjiScore { Kanji = k.Kanji, SScore = 5 });
        // With three kanji unmastered, none of them is forced into the batch.
        review.PopulateNewBatch();
        Assert.DoesNotContain(lib.CurrentKanjiGroup, k => lib.DB4.Contains(k));
        // Mastering the third leaves two, which must then open the batch in order, with five
        // distinct kanji in all.
        GlobalData.KanjiScores.Add(new KanjiScore { Kanji = lib.DB4[2].Kanji, SScore = 5 });
        review.PopulateNewBatch();
        Assert.Equal(new[] { lib.DB4[0], lib.DB4[1] }, lib.CurrentKanjiGroup.Take(2));
        Assert.Equal(5, lib.CurrentKanjiGroup.Distinct().Count());
        Game.NoExceptions();
    }
}
