/*
 * Drives the battle screen through scripted play and checks its results: each test builds a stage
 * with Fight or BattleTests.Stage, passing a callback that sets PlayerPrefs, StageConfig or
 * GlobalData, then steps the game with Game.Do commands (clicks, waits, keys, axes) and asserts on
 * entities, labels, sounds, scenes and saved preferences. Fight dismisses the opening sheet by
 * clicking hideThis, so tests start in the first encounter. Win answers every monster correctly
 * and then waits out the encounter's end. Each test ends with Game.NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleRestTests
{
    /// <summary>A saved hero of that class on stage n in kanji mode (gems off unless config turns them on), in its first encounter.</summary>
    static BattleScreenMgt Fight(string cls = "Ronin", int n = 1, Action config = null)
    {
        var battle = BattleTests.Stage(n, () =>
        {
            // Gems are turned off before config runs, so a test that wants them sets ShowGems back
            // to true in its own callback.
            StageConfig.ShowGems = false;
            // Ronin is the default hero, so only other classes go through
            // CharPickMgt.SelectCharacter on a fresh object.
            if (cls != "Ronin") new GameObject("CharPickMgt").AddComponent<CharPickMgt>().SelectCharacter(cls);
            config?.Invoke();
        });
        Game.Do("click hideThis");
        return battle;
    }

    /// <summary>Answers every monster right until all are beaten, then lets the last stand and the encounter's end pass.</summary>
    static void Win(BattleScreenMgt battle, float wait = 2.2f)
    {
        foreach (var holder in battle.EnemyHolders)
            while (holder.EnemyEntity != null)
            {
                // Reset before every answer, and the loop repeats until the holder's EnemyEntity
                // is null, so a monster that survives one hit simply gets answered again.
                holder.EnemyEntity.CurrentAction_Time = 5;
                Game.Do("click " + holder.name, "click " + holder.CorrectLabel.name);
            }
        Game.Do("wait " + wait);
    }

    static bool Enabled(string button) { return Game.Find<UIButton>(button).isEnabled; }

    /// <summary>
    /// The stub's oneShots list is never cleared, so this counts every play of the clip since the
    /// SFX source was created, not just in the current step.
    /// </summary>
    static int Sounds(string clip) { return Audio_Mgt.instance.SFX_Source.oneShots.Count(c => c.name == clip); }

    // Jobs, through the example's scenes.

    [Fact]
    public void ItemsInBattleHealRehintFleeAndRevealCountingDownAndSaving()
    {
        // All four items are set to one in the hero's saved prefs before the stage loads, giving
        // one use of each.
        var battle = Fight(config: () => { foreach (var item in new[] { "LifeVial", "JadeStone", "GlidedScope", "TeleTalism" }) PlayerPrefs.SetInt("Ronin" + item, 1); });
        var player = battle.PlayerCharacter;
        var holder = BattleTests.Holder(1);
        var batch = KanjiLibrary.instance.CurrentKanjiGroup;
        battle.EnemyCharacters.ForEach(e => e.CurrentAction_Time = 100);
        int gold = player.Gold;

        // With no monster selected, jade stone and glide scope are not spent: both counts stay at
        // 1.
        Game.Do("click JadeStone_Btn", "click GlideScope_Btn");
        Assert.Equal((1, 1), (player.JadeStone, player.GlidedScope));

        player.Hitpoints = 500;
        player.ComputedHitpoints = 100;
        // Worked numbers: from 100 of 500 the vial brings current hitpoints to about 120 after one
        // second and about 200 after 5.2 seconds, then they stay put; the gold count is unchanged
        // because the vial comes from stock.
        Game.Do("click LifeVial_Btn", "wait 1");
        Assert.InRange(player.ComputedHitpoints, 118, 122);
        Game.Do("wait 4.2");
        float healed = player.ComputedHitpoints;
        Assert.InRange(healed, 198, 202);
        Game.Do("wait 1");
        Assert.Equal(healed, player.ComputedHitpoints);
        Assert.Equal((0, "0", false, gold), (player.LifeVial, Game.Text("LifeVial_Btn_Lbl"), Enabled("LifeVial_Btn"), player.Gold));

        // The holder is forced to show batch[3]; the glide scope then puts batch[0] back on it and
        // removes the UIComponent child.
        holder.AssignKanji(batch[3].Kanji);
        Game.Do("click EnemyHolder1", "click GlideScope_Btn");
        Assert.Equal(batch[0].Kanji, holder.KanjiLabel.text);
        Assert.Equal(batch[0], holder.ThisEnemyKanji);
        Assert.Null(Game.Find("EnemyHolder1/UIComponent"));
        Assert.Equal((0, "0", false), (player.GlidedScope, Game.Text("GlideScope_Btn_Lbl"), Enabled("GlideScope_Btn")));

        Game.Do("click TeleTalism_Btn", "wait 0.2");
        // The talisman takes a quarter of current hitpoints (about 200 becomes 150), empties the
        // encounter and brings up the review sheet.
        Assert.Equal(healed * 0.75f, player.ComputedHitpoints, 3);
        Assert.Empty(battle.EnemyCharacters);
        Assert.NotNull(Game.Find("ReviewSheet"));
        Assert.Equal((0, false), (player.TeleTalism, Enabled("TeleTalism_Btn")));
        // Only the unused jade stone is still 1 in PlayerPrefs, so spent items are written back as
        // zero.
        Assert.Equal(new[] { 0, 1, 0, 0 }, new[] { "LifeVial", "JadeStone", "GlidedScope", "TeleTalism" }.Select(i => PlayerPrefs.GetInt("Ronin" + i)));

        Game.Do("click hideThis", "click EnemyHolder1");
        string answer = holder.CorrectLabel.text;
        Assert.NotEmpty(answer);
        Game.Do("click JadeStone_Btn");
        // A jade stone on a selected monster shows its answer prefixed with a minus and removes
        // the monster at once.
        Assert.Equal("-" + answer, Game.Text("EnemyHolder1/FXHandler_Ref/Reading_Text"));
        Assert.Null(holder.EnemyEntity);
        Assert.Equal((0, "0", false), (player.JadeStone, Game.Text("JadeStone_Btn_Lbl"), Enabled("JadeStone_Btn")));
        Game.NoExceptions();
    }

    [Fact]
    public void ActiveAbilitiesChangeStatsForTheirDurationWithSoundAndParticles()
    {
        var checks = new (string cls, string sound, Action<PlayerEntity> active)[] {
            ("Ronin", "se_abilityronin", p => Assert.Equal((p.Damage * 1.5f, 0f, 0f), (p.ComputedDamage, p.ComputedDefense, p.ComputedEvasion))),
            ("Samurai", "se_abilitysamurai", p => Assert.Equal(p.Defense * 3f, p.ComputedDefense)),
            ("Shinobi", "se_abilityshinobi", p => Assert.Equal((1f, p.CritChance * 2f), (p.ComputedEvasion, p.ComputedCritChance))),
            ("Kannushi", "se_abilitykyonshi", p => Assert.Equal(p.Damage * 5f, p.ComputedDamage)) };
        foreach (var (cls, sound, active) in checks)
        {
            var player = Fight(cls).PlayerCharacter;
            // The chained assignment sets both maximum and current hitpoints, then current is
            // halved so the Samurai's heal can be seen rising above 50000.
            player.Hitpoints = player.ComputedHitpoints = 100000;
            player.ComputedHitpoints = 50000;
            Game.Do("click Abl_Btn");
            Assert.Equal(1, Sounds(sound));
            Assert.True(player.ActiveAbl.PSystem.isPlaying);
            Assert.False(Enabled("Abl_Btn"));
            active(player);
            if (cls == "Samurai") Assert.True(player.ComputedHitpoints > 50000);
            // The Kannushi ability ends on its next attack, so its test attacks once instead of
            // waiting ten seconds like the others.
            if (cls == "Kannushi")
            {
                var holder = BattleScreenMgt.instance.EnemyHolders[0];
                holder.EnemyEntity.ComputedHitpoints = 100000;
                Game.Do("click EnemyHolder1", "click " + holder.CorrectLabel.name, "wait 0.1");
            }
            else Game.Do("wait 10");
            // Once the ability ends stats return to their base values, but the button stays off
            // because the cooldown is still running.
            Assert.Equal((player.Damage, player.Defense, player.Evasion), (player.ComputedDamage, player.ComputedDefense, player.ComputedEvasion));
            Assert.False(player.ActiveAbl.PSystem.isPlaying);
            Assert.False(Enabled("Abl_Btn"));
        }
        Game.NoExceptions();
    }

    [Fact]
    public void PassivesFollowHitPointsComboAndClass()
    {
        var player = Fight().PlayerCharacter;
        Game.Do("wait 0.1");
        Assert.Equal((player.CritChance, player.Recovery), (player.ComputedCritChance, player.ComputedRecovery));
        // At half hitpoints crit chance and recovery both become 1.5 times their base.
        player.ComputedHitpoints = player.Hitpoints / 2;
        Game.Do("wait 0.1");
        Assert.Equal((player.CritChance * 1.5f, player.Recovery * 1.5f), (player.ComputedCritChance, player.ComputedRecovery));

        player = Fight("Samurai").PlayerCharacter;
        Assert.Equal(player.Block + 0.1f, player.ComputedBlock);

        var battle = Fight("Shinobi", config: () => PlayerPrefs.SetInt("ShinobiWeaponLvl", 2));
        player = battle.PlayerCharacter;
        // With weapon level 2 a combo of 3 adds 3 damage while a combo of 9 adds only 4.
        battle.Combo = 3;
        Game.Do("wait 0.1");
        Assert.Equal(player.Damage + 3, player.ComputedDamage);
        battle.Combo = 9;
        Game.Do("wait 0.1");
        Assert.Equal(player.Damage + 4, player.ComputedDamage);

        battle = Fight("Kannushi");
        player = battle.PlayerCharacter;
        var holder = battle.EnemyHolders[0];
        Game.Do("click EnemyHolder1", "wait 0.1");
        Assert.All(holder.MeaningLabels, l => Assert.NotEmpty(l.text));
        // Below half hitpoints the Kannushi passive blanks one wrong meaning and disables its
        // collider, while the correct label keeps its text.
        player.ComputedHitpoints = player.Hitpoints / 2;
        Game.Do("wait 0.1");
        Assert.NotEmpty(holder.CorrectLabel.text);
        Assert.Contains(holder.MeaningLabels, l => l.text == "" && !l.GetComponent<BoxCollider>().enabled);
        Game.NoExceptions();
    }

    [Fact]
    public void WordGemOffersBeatenKanjiShowsAWordAndSubmitGoesOn()
    {
        var battle = Fight(config: () => StageConfig.ShowGems = true);
        battle.PlayerCharacter.CritChance = 0;
        Win(battle, 0.1f);
        Game.Do("wait 2.1");
        Assert.True(WarSpoils.spoilmode);
        Assert.Equal("Choose from these secret treasures", Game.Text("MainSpoilText"));
        // Takes the first of the three spoil slots that exists, since empty slots are not shown.
        var spoil = new[] { "Spoil1", "Spoil2", "Spoil3" }.Select(Game.Find).First(s => s != null);
        string kanji = spoil.GetComponentInChildren<UILabel>().text;
        Assert.Contains(kanji, battle.KanjiUsed);

        Game.Do("click " + spoil.name, "wait 0.4");
        var word = WarSpoils.instance.SelectedWord;
        Assert.Contains(kanji, word.TheWord);
        Assert.StartsWith("Word Gem\n[sub]", Game.Text("MainSpoilText"));
        Assert.Contains("[ffdd99]" + kanji + "[-]", Game.Text("SpoilReward"));
        Assert.StartsWith("Reading(s): " + KanjiLibrary.instance.ConvertToRomaji(word.WordReading) + "\nMeaning(s): " + word.WordMeaning, Game.Text("SpoilBody"));
        if (word.Kanjis.Length > 1) Assert.Contains("\n\nKanji Components:", Game.Text("SpoilBody"));
        Assert.Null(Game.Find("ReviewSheet"));

        // Submit is held at 1 for one frame and then 0; the stub clears axes after every frame, so
        // both steps are needed to press and release.
        Game.Do("axis Submit 1", "axis Submit 0", "wait 0.5");
        Assert.False(WarSpoils.spoilmode);
        Assert.Null(Game.Find("TheUI"));
        Assert.NotNull(Game.Find("ReviewSheet"));
        Assert.Equal("60", Game.Text("Timer_Indicator"));
        Game.NoExceptions();
    }

    [Fact]
    public void AGemPanelLeftByEscapeDoesNotHoldTheNextStage()
    {
        Win(Fight(config: () => StageConfig.ShowGems = true), 0.1f);
        // Escape leaves spoil mode on; the rest checks that this leftover state does not stop a
        // retry on the next stage from reaching the review sheet.
        Game.Do("wait 2.1", "key Escape");
        Assert.True(WarSpoils.spoilmode);
        Game.Do("wait 1", "click stage1", "click LearnKanji", "click StartGame", "wait 1.5", "click hideThis");
        BattleScreenMgt.instance.PlayerCharacter.ComputedHitpoints = 0;
        Game.Do("wait 4.1", "click RetryStage", "wait 0.1");
        Assert.NotNull(Game.Find("ReviewSheet"));
        Game.NoExceptions();
    }

    [Fact]
    public void GameOverStopsMonstersShowsFaintLineThenRetryOrStageSelect()
    {
        var battle = Fight();
        var player = battle.PlayerCharacter;
        var holder = battle.EnemyHolders[0];
        battle.Tenacity = 5;
        battle.Combo = 3;
        // A monster about to act at time 1 must still read 1 after game over, showing monsters
        // stop counting down.
        holder.EnemyEntity.CurrentAction_Time = 1;
        player.ComputedHitpoints = 0;
        Game.Do("wait 1.5");
        Assert.True(battle.isGameOver);
        Assert.Equal(1f, holder.EnemyEntity.CurrentAction_Time, 3);
        Assert.All(holder.MeaningLabels, l => Assert.Empty(l.text));
        Assert.False(holder.Collider.enabled);
        Assert.Equal((0, 0), (battle.Tenacity, battle.Combo));
        Assert.Equal(1, Sounds("se_deathplayer"));
        // The faint line appears only after about two seconds, and the retry button later still.
        Assert.Null(Game.Find("RetryLabel"));
        Game.Do("wait 0.6");
        Assert.Equal("Kaoru\nAuu... I think I've drank too much sake... *faints*", Game.Text("RetryLabel"));
        Assert.Null(Game.Find("RetryStage"));
        Game.Do("wait 2");
        Assert.True(player.ModelReference.GetBool("isDead"));

        Game.Do("click RetryStage");
        // A retry restores the hero to 80 hitpoints, clears the death flag and restarts the stage
        // music.
        Assert.Equal(80, player.ComputedHitpoints);
        Assert.False(player.ModelReference.GetBool("isDead"));
        Assert.Null(Game.Find("RetryLabel"));
        Assert.Null(Game.Find("GameOver"));
        Assert.True(Audio_Mgt.instance.BGM_Source.isPlaying);
        Assert.Equal("Accursed Dojo", Audio_Mgt.instance.BGM_Source.clip.name);
        Game.Do("wait 0.1");
        Assert.False(battle.isGameOver);
        Assert.NotNull(Game.Find("ReviewSheet"));

        Game.Do("click hideThis");
        player.ComputedHitpoints = 0;
        Game.Do("wait 4.1", "click GotoStageSelect");
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void GuardianComesAfterTheThresholdWithBossMusicAndItsDefeatTellsTheStory()
    {
        var battle = Fight(config: () => PlayerPrefs.SetInt("RoninJadeStone", 2));
        battle.PlayerCharacter.CritChance = 0;
        // At 14, winning this encounter brings tenacity to 15, which summons the guardian.
        battle.Tenacity = 14;
        Win(battle);
        Assert.Equal(15, battle.Tenacity);
        Game.Do("click hideThis");
        Assert.True(battle.isBoss);
        var holder = battle.EnemyHolders[0];
        Assert.True(holder.EnemyEntity.isBoss);
        Assert.Equal(holder.ThisEnemyKanji.Kanji, holder.KanjiLabel.text);
        Assert.Equal("Boss Fight 1", Audio_Mgt.instance.BGM_Source.clip.name);
        // Two jade stones are in stock, yet the button is off in the guardian fight.
        Assert.False(Enabled("JadeStone_Btn"));

        // A jade stone (its button is off in this fight) only takes the guardian's kanji.
        var pool = battle.KanjiRemaining.Concat(KanjiLibrary.instance.CurrentKanjiGroup.Select(k => k.Kanji)).ToList();
        // Called directly because the button is disabled; the guardian keeps its 200 hitpoints and
        // only its kanji changes, to one drawn from the stage's pool.
        holder.TriggerPlayerAttackJade();
        Assert.Equal(200, holder.EnemyEntity.ComputedHitpoints);
        Assert.Contains(holder.KanjiLabel.text, pool);
        Assert.Equal(holder.ThisEnemyKanji.Kanji, holder.KanjiLabel.text);

        holder.EnemyEntity.ComputedHitpoints = 1;
        Game.Do("click EnemyHolder1", "click " + holder.CorrectLabel.name, "wait 2.1");
        // N5BD counts guardian defeats for this stage; the first defeat sets it to 1 and starts
        // the story dialogue.
        Assert.Equal(1, PlayerPrefs.GetInt("N5BD"));
        Assert.StartsWith("Kaoru\nIt's been awhile", Game.Text("RetryLabel"));
        Assert.NotNull(Game.Find("DiaCharas/Ronin"));
        Game.Do("wait 5");
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void TheLastGuardiansStoryEndsWithTheHerosOwnLines()
    {
        var battle = Fight(n: 5, config: () => GlobalData.isPro = true);
        battle.PlayerCharacter.Hitpoints = battle.PlayerCharacter.ComputedHitpoints = 100000;
        // Stage 5 uses 24 here, one win below the guardian; the long wait lets the final dialogue
        // run to the hero's lines.
        battle.Tenacity = 24;
        Win(battle);
        Game.Do("click hideThis");
        var holder = battle.EnemyHolders[0];
        holder.EnemyEntity.ComputedHitpoints = 1;
        Game.Do("click EnemyHolder1", "click " + holder.CorrectLabel.name, "wait 62.1");
        Assert.StartsWith("Tsunade\nIt won't hurt", Game.Text("RetryLabel"));
        Game.Do("wait 5");
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void AnEncounterWonWithOneHitKillsCountsTowardTheGuardian()
    {
        var battle = Fight();
        // Hitpoints 1 with no block or evasion make every answer a one-hit kill; the encounter
        // still adds one to tenacity.
        foreach (var enemy in battle.EnemyCharacters) (enemy.ComputedHitpoints, enemy.ComputedBlock, enemy.ComputedEvasion) = (1, 0, 0);
        Win(battle);
        Assert.Equal(1, battle.Tenacity);
        Game.NoExceptions();
    }

    [Fact]
    public void KanaStageOnLevelsOneToThreeEndsWithStrongerRunes()
    {
        var battle = BattleTests.Stage(3, () => { GlobalData.isPro = true; StageConfig.KanjiMode = false; });
        // On stage 3 in kana mode, tenacity 20 gives no guardian: the stage is cleared with no
        // enemies and ends in the runes dialogue.
        battle.Tenacity = 20;
        Game.Do("click hideThis");
        Assert.False(battle.isBoss);
        Assert.Empty(battle.EnemyCharacters);
        Assert.True(battle.ClearStage);
        Game.Do("wait 2.1");
        Assert.StartsWith("Kaoru\nHmm... The runes I'm using aren't attracting any spirits", Game.Text("RetryLabel"));
        Game.Do("wait 5");
        Assert.Equal("StageSelectScreen", Engine.ActiveScene);
        Game.NoExceptions();
    }

    [Fact]
    public void KanaModeQuizzesTheChosenKanaInRomajiAndScoresThePool()
    {
        // Standard Unicode blocks: U+3040 to U+309F is hiragana and U+30A0 to U+30FF is katakana.
        Func<char, bool> hiragana = c => c >= '\u3040' && c <= '\u309f', katakana = c => c >= '\u30a0' && c <= '\u30ff';
        // KanaOpt 1 quizzes hiragana only, 2 katakana only, and 3 both, with meanings shown as
        // lowercase romaji readings.
        foreach (var (opt, hira, kata) in new[] { (1, true, false), (2, false, true), (3, true, true) })
        {
            var battle = Fight(config: () => { StageConfig.KanjiMode = false; StageConfig.KanaOpt = opt; });
            var kana = KanjiLibrary.instance.ActiveJLPT.Select(k => k.Kanji[0]).ToList();
            Assert.Equal((hira, kata), (kana.Any(hiragana), kana.Any(katakana)));
            var holder = battle.EnemyHolders[0];
            Assert.Contains(holder.KanjiLabel.text[0], kana);
            Game.Do("click EnemyHolder1");
            Assert.All(holder.MeaningLabels, l => Assert.Matches("^[a-z]+$", l.text));
            Assert.Equal(holder.ThisEnemyKanji.Reading, holder.CorrectLabel.text);
        }

        var h = BattleTests.Holder(1);
        // Worked scores: a pool of 0 becomes 1 on a right answer and -1 on a wrong one, 59 becomes
        // 60 and 99 becomes 100, each wrapped in a color tag chosen by the new score.
        foreach (var (pool, right, shown) in new[] { (0, true, "[ffffff]1 points[-]"), (0, false, "[ff9999]-1 points[-]"), (59, true, "[ffff99]60 points[-]"), (99, true, "[aaffaa]100 points[-]") })
        {
            GlobalData.KanaScorePool = pool;
            h.EnemyEntity.ComputedHitpoints = 1000;
            Game.Do("click EnemyHolder1", "click " + (right ? h.CorrectLabel.name : BattleTests.Wrong(h)), "wait 0.2");
            Assert.StartsWith("Kana Practice!| Score : " + shown + "\n", Game.Text("JLPTScorer"));
        }
        Game.NoExceptions();
    }

    [Fact]
    public void AnimatorBehavioursClearOrSetTheirFlags()
    {
        var battle = Fight();
        var model = battle.PlayerCharacter.ModelReference;
        var holder = battle.EnemyHolders[0];
        holder.EnemyEntity.ComputedHitpoints = 1000;
        Game.Do("click EnemyHolder1", "click " + holder.CorrectLabel.name);
        Assert.True(model.GetBool("isRonin"));
        // The behaviours are called by hand since no state machine runs in the stub; each exit or
        // enter call must clear its flag.
        new roninCheck().OnStateExit(model, default, 0);
        Assert.False(model.GetBool("isRonin"));
        Game.Do("click EnemyHolder1", "click " + BattleTests.Wrong(holder), "wait 0.2");
        Assert.True(model.GetBool("isHit"));
        new isHitCheck().OnStateExit(model, default, 0);
        Assert.False(model.GetBool("isHit"));
        battle.PlayerCharacter.ComputedHitpoints = 0;
        Game.Do("wait 0.1");
        Assert.True(model.GetBool("isDead"));
        new DeathFlagCancel().OnStateEnter(model, default, 0);
        Assert.False(model.GetBool("isDead"));

        var animator = new GameObject("Model").AddComponent<Animator>();
        // TriggerRun is the one behaviour that sets a flag rather than clearing it.
        new TriggerRun().OnStateEnter(animator, default, 0);
        Assert.True(animator.GetBool("isRunning"));
        var checks = new (StateMachineBehaviour check, string flag)[] { (new kannushiCheck(), "isKannushi"), (new samuraiCheck(), "isSamurai"), (new shinobiCheck(), "isShinobi") };
        foreach (var (check, flag) in checks)
        {
            animator.SetBool(flag, true);
            check.OnStateExit(animator, default, 0);
            Assert.False(animator.GetBool(flag));
        }
        Game.NoExceptions();
    }

    // Rules.

    [Fact]
    public void AbilityCooldownKeepsTheButtonOffUntilItEnds()
    {
        var player = Fight().PlayerCharacter;
        player.Hitpoints = player.ComputedHitpoints = 100000;
        // A click 29.5 seconds after use does nothing (one sound only); by 30.2 seconds the button
        // is back on and a click plays the sound again.
        Game.Do("click Abl_Btn", "wait 29.5", "click Abl_Btn");
        Assert.Equal(1, Sounds("se_abilityronin"));
        Assert.False(Enabled("Abl_Btn"));
        Game.Do("wait 0.7");
        Assert.True(Enabled("Abl_Btn"));
        Game.Do("click Abl_Btn");
        Assert.Equal(2, Sounds("se_abilityronin"));
        Game.NoExceptions();
    }

    [Fact]
    public void WarSpoilsShowsOnlyTheSlotsWithAWord()
    {
        var battle = Fight();
        var lib = KanjiLibrary.instance;
        var withWord = lib.DB5.First(k => lib.GetWordWithKanji(k.Kanji) != null);
        // A kanji that GetWordWithKanji has no word for, checked on the next line.
        var without = new KanjiData("龘", "", "", 1);
        Assert.Null(lib.GetWordWithKanji(without.Kanji));
        (battle.LastKanji1, battle.LastKanji2, battle.LastKanji3) = (without, null, withWord);
        WarSpoils.instance.StartSpoilOps();
        Assert.Equal((false, false, true), (Game.Find("Spoil1") != null, Game.Find("Spoil2") != null, Game.Find("Spoil3") != null));
        Assert.Equal(withWord.Kanji, Game.Text("Spoil3_Lbl"));
        Assert.True(WarSpoils.spoilmode);

        (battle.LastKanji1, battle.LastKanji2, battle.LastKanji3) = (without, new KanjiData("", "", "", 5), null);
        WarSpoils.instance.StartSpoilOps();
        Assert.False(WarSpoils.spoilmode);
        Assert.Null(Game.Find("TheUI"));
        Game.NoExceptions();
    }

    [Fact]
    public void BossDefeatCounterStartsAtOneAndCountsUp()
    {
        var battle = BattleTests.Stage(2);
        var holder = BattleTests.Holder(1);
        // N4BD is the stage 2 guardian counter, absent until the first defeat.
        Assert.False(PlayerPrefs.HasKey("N4BD"));
        for (int count = 1; count <= 3; count++)
        {
            holder.LoadEnemyEntity(UnityEngine.Object.Instantiate(battle.StageData.BossEntity));
            holder.EnemyEntity.ComputedHitpoints = 1;
            // A fresh copy of the stage's boss is loaded with 1 hitpoint each time, so every
            // correct attack is a defeat adding exactly one.
            holder.AssignKanji(KanjiLibrary.instance.GetKanji(string.Empty).Kanji);
            holder.TriggerPlayerAttack(holder.CorrectLabel.gameObject);
            Assert.Equal(count, PlayerPrefs.GetInt("N4BD"));
        }
        Game.NoExceptions();
    }
}
