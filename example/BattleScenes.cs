// The stage select scene and the five stage scenes: the objects StageSelectMgt, Configurator,
// BattleScreenMgt and the battle scripts find or are given, the stage data with its monster and
// guardian prefabs, and the buttons a player clicks.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Each stage's name, as StageSelectMgt labels it and as its music is called.</summary>
    public static readonly string[] StageNames = {
        "Accursed Dojo", "Cliffside of Treants", "Temple of Heavenly Spears", "Underwater Shrine of Heroes", "The Lunar Abyss" };

    /// <summary>
    /// Registers StageSelectScreen and stage1 to stage5 under the strings the stage buttons hand to
    /// SelectStage; RegisterScene keeps one builder per name, so a repeated name replaces the
    /// earlier builder.
    /// </summary>
    static void RegisterBattle()
    {
        Engine.RegisterScene("StageSelectScreen", StageSelectScreen);
        for (int i = 1; i <= 5; i++)
        {
            // The copy is needed because a for loop's variable is shared by all iterations:
            // capturing i would leave every builder calling Stage(6), and StageNames[5] is out of
            // range.
            int stage = i;
            Engine.RegisterScene("stage" + stage, () => Stage(stage));
        }
    }

    /// <summary>
    /// StageSelectMgt owns the stage list and the start and return buttons, and the Configurator on
    /// SelectMode owns the kana and kanji options; every click goes to a method of one of the two.
    /// </summary>
    static void StageSelectScreen()
    {
        var select = New<StageSelectMgt>("StageSelectMgt");
        var list = New<UISprite>("StageList");
        select.Fader = Tween<TweenColor>(list.gameObject, 1f);
        select.Fader.from = new Color(1, 1, 1, 0.25f);
        select.Fader.factor = 1f;
        // Button stageN passes "stageN", the name RegisterBattle gave Stage(N), so the string
        // stage3 matches the scene whose StageName is Temple of Heavenly Spears.
        select.stage1 = Button("stage1", list.gameObject, () => select.SelectStage("stage1"));
        select.stage2 = Button("stage2", list.gameObject, () => select.SelectStage("stage2"));
        select.stage3 = Button("stage3", list.gameObject, () => select.SelectStage("stage3"));
        select.stage4 = Button("stage4", list.gameObject, () => select.SelectStage("stage4"));
        select.stage5 = Button("stage5", list.gameObject, () => select.SelectStage("stage5"));
        Button("StatScreen", list.gameObject, () => select.SelectStage("StatScreen"));
        select.Loaden = Label("Loaden", null, "", false).gameObject;

        var mode = select.SelectMode = Obj("SelectMode");
        var config = New<Configurator>("Configurator", mode);
        config.StageLabel = Label("StageLabel", mode);
        config.JLPTLabel = Label("JLPTLabel", mode);
        Button("LearnKana", mode, config.LearnKana);
        Button("LearnKanji", mode, config.LearnKanji);
        // KanaDim and KanjiDim, like KanaObjects and KanjiObjects, differ in whether false is
        // passed, and among each group's select markers only HiraganaSelect and MeaningSelect omit
        // it; keep these arguments consistent with each other when changing one.
        config.KanaDim = Obj("KanaDim", mode, false);
        config.KanjiDim = Obj("KanjiDim", mode);

        var kana = config.KanaObjects = Obj("KanaObjects", mode);
        Button("KanaUseHiragana", kana, config.KanaUseHiragana);
        Button("KanaUseKatakana", kana, config.KanaUseKatakana);
        Button("KanaUseBoth", kana, config.KanaUseBoth);
        config.HiraganaSelect = Obj("HiraganaSelect", kana);
        config.KatakanaSelect = Obj("KatakanaSelect", kana, false);
        config.BothSelect = Obj("BothSelect", kana, false);

        var kanji = config.KanjiObjects = Obj("KanjiObjects", mode, false);
        Button("KanjiUseOnyomi", kanji, config.KanjiUseOnyomi);
        Button("KanjiUseKunyomi", kanji, config.KanjiUseKunyomi);
        Button("KanjiUseReading", kanji, config.KanjiUseReading);
        Button("KanjiUseMeaning", kanji, config.KanjiUseMeaning);
        Button("KanjiUseMulti", kanji, config.KanjiUseMulti);
        config.OnyomiSelect = Obj("OnyomiSelect", kanji, false);
        config.KunyomiSelect = Obj("KunyomiSelect", kanji, false);
        config.ReadingSelect = Obj("ReadingSelect", kanji, false);
        config.MeaningSelect = Obj("MeaningSelect", kanji);
        config.MultiMeaningSelect = Obj("MultiMeaningSelect", kanji, false);
        Button("KanjiCheckReview", kanji, config.KanjiCheckReview);
        Button("KanjiCheckRevReading", kanji, config.KanjiCheckRevReading);
        Button("KanjiCheckRevMeaning", kanji, config.KanjiCheckRevMeaning);
        Button("KanjiCheckWordGem", kanji, config.KanjiCheckWordGem);
        config.ReviewSheetCheck = Obj("ReviewSheetCheck", kanji);
        config.ReadingCheck = Obj("ReadingCheck", kanji, false);
        config.MeaningCheck = Obj("MeaningCheck", kanji);
        config.WordGemCheck = Obj("WordGemCheck", kanji);

        Button("StartGame", mode, select.StartGame);
        Button("ReturnToPicking", mode, select.ReturnToPicking);
    }

    /// <summary>A monster or guardian prefab: an EnemyEntity with a TweenColor, outside the scene.</summary>
    static EnemyEntity Monster(string name, float hitpoints, float damage, int gold, float actionTime)
    {
        // isAsset keeps the engine from waking, updating, finding or unloading this object and its
        // children, so the prefab survives scene loads as a template held in StageData.
        var prefab = new GameObject(name) { isAsset = true };
        var enemy = prefab.AddComponent<EnemyEntity>();
        prefab.AddComponent<TweenColor>().duration = 2f;
        enemy.Hitpoints = hitpoints;
        enemy.Damage = damage;
        enemy.Gold = gold;
        enemy.Action_Time = actionTime;
        return enemy;
    }

    /// <summary>An FX_Handler's reading label (fading, growing, rising) and damage label (fading, rising).</summary>
    static void FXLabels(FX_Handler fx)
    {
        fx.Reading_Text = Label("Reading_Text", fx.gameObject);
        Tween<TweenAlpha>(fx.Reading_Text.gameObject, 0.5f).to = 0f;
        Tween<TweenScale>(fx.Reading_Text.gameObject, 0.5f);
        Tween<TweenPosition>(fx.Reading_Text.gameObject, 0.5f).to = new Vector3(0, 50, 0);
        fx.DamageLabel = Label("DamageLabel", fx.gameObject);
        Tween<TweenAlpha>(fx.DamageLabel.gameObject, 0.5f).to = 0f;
        Tween<TweenPosition>(fx.DamageLabel.gameObject, 0.5f).to = new Vector3(0, 50, 0);
    }

    /// <summary>
    /// The stage number only picks StageNames[stage - 1], so stages 1 to 5 differ in name alone,
    /// and any other number throws IndexOutOfRangeException there, after the rest of the scene
    /// exists.
    /// </summary>
    static void Stage(int stage)
    {
        var camera = New<Camera>("Main Camera");
        camera.tag = "MainCamera";
        // A yaw of -90 degrees turns the camera's forward (0, 0, 1) into (-1, 0, 0), the direction
        // from cameraLoopStartPoint at the origin to cameraLoopEndPoint 5 units along -x.
        camera.transform.localEulerAngles = new Vector3(0, -90, 0);
        Obj("cameraLoopStartPoint").transform.position = new Vector3(0, 0, 0);
        Obj("cameraLoopEndPoint").transform.position = new Vector3(-5, 0, 0);

        // The item buttons and Abl_Btn get no click handler here; the items share the scale tween
        // on Item_Buttons, while Abl_Btn has its own.
        var items = Tween<TweenScale>(Obj("Item_Buttons"), 0.3f);
        foreach (var item in new[] { "LifeVial_Btn", "JadeStone_Btn", "GlideScope_Btn", "TeleTalism_Btn" })
            LabelledButton(item, items.gameObject, null);
        Tween<TweenScale>(Button("Abl_Btn", null, null).gameObject, 0.3f);

        Label("RetryLabel", Obj("RetryWindow"));
        var gameOver = Obj("GameOver");
        Button("RetryStage", gameOver, null);
        Button("GotoStageSelect", gameOver, null);
        var dias = Obj("DiaCharas");
        // These names are fixed and the fourth is Kyonshi where Classes has Kannushi, so DiaCharas
        // does not follow Classes.
        foreach (var chara in new[] { "Ronin", "Samurai", "Shinobi", "Kyonshi" }) New<SpriteRenderer>(chara, dias);
        Label("Timer_Indicator");

        var handler = New<FX_Handler>("PEntity_Handler");
        // PSystemList is filled in Classes order, so entry i belongs to the same class as
        // Heroes()[i], the PlayerEntities set below.
        foreach (var chara in Classes) handler.PSystemList.Add(New<ParticleSystem>(chara, handler.gameObject));
        FXLabels(handler);

        var ui = New<BattleUI>("BattleUI");
        ui.HPBar1 = New<UISprite>("HPBar1", ui.gameObject);
        ui.HPBar2 = New<UISprite>("HPBar2", ui.gameObject);
        ui.HPBar3 = New<UISprite>("HPBar3", ui.gameObject);
        ui.PlayerHPBar = New<UISprite>("PlayerHPBar", ui.gameObject);
        ui.HPVal1 = Label("HPVal1", ui.HPBar1.gameObject);
        ui.HPVal2 = Label("HPVal2", ui.HPBar2.gameObject);
        ui.HPVal3 = Label("HPVal3", ui.HPBar3.gameObject);
        ui.PlayerHPVal = Label("PlayerHPVal", ui.PlayerHPBar.gameObject);
        ui.JLPTScorer = Label("JLPTScorer", ui.gameObject);

        Library();
        var review = New<ReviewSheetMgt>("ReviewSheet");
        review.ReviewLabel = Label("ReviewLabel", review.gameObject);
        Button("hideThis", review.gameObject, review.hideThis);

        var spoils = New<WarSpoils>("WarSpoils");
        spoils.TheUI = Obj("TheUI", spoils.gameObject);
        spoils.MainSpoilText = Label("MainSpoilText", spoils.TheUI);
        spoils.Spoil1 = Spoil(spoils, "Spoil1");
        spoils.Spoil2 = Spoil(spoils, "Spoil2");
        spoils.Spoil3 = Spoil(spoils, "Spoil3");
        spoils.MainFrame = Obj("MainFrame", spoils.TheUI);
        Tween<TweenColor>(spoils.MainFrame, 0.333f).from = new Color(1, 1, 1, 0);
        spoils.SpoilReward = Label("SpoilReward", spoils.MainFrame);
        spoils.SpoilBody = Label("SpoilBody", spoils.MainFrame);

        var battle = New<BattleScreenMgt>("BattleScreenMgt");
        battle.EnemyHolders = new EnemyHolder[3];
        for (int i = 0; i < 3; i++) battle.EnemyHolders[i] = Holder(battle, i + 1);
        battle.PlayerEntities = Heroes();
        battle.ReviewSheetMgt = review;

        // StageData and its EnemyToSpawn list are used without being created here, so the new
        // StageData_Holder must already hold both.
        var data = New<StageData_Holder>("StageData_Holder").StageData;
        data.StageName = StageNames[stage - 1];
        // Arguments follow Monster's order: Monster has 40 hitpoints, 8 damage, 10 gold and action
        // time 5; SlowMonster differs only in action time 8; the guardian has 200, 12, 100 and 5.
        data.EnemyToSpawn.Add(Monster("Monster", 40, 8, 10, 5));
        data.EnemyToSpawn.Add(Monster("SlowMonster", 40, 8, 10, 8));
        data.BossEntity = Monster("Guardian", 200, 12, 100, 5);
        // Only the guardian gets isBoss and Recovery 0.1; the two monsters keep whatever
        // EnemyEntity gives them.
        data.BossEntity.isBoss = true;
        data.BossEntity.Recovery = 0.1f;
        battle.StageData = data;
    }

    /// <summary>A spoil button whose click hands its label's text, as it reads then, to SelectSpoil.</summary>
    static UIButton Spoil(WarSpoils spoils, string name)
    {
        // Declaring button first lets the lambda capture it: C# rejects a local used in its own
        // initializer, and by the time a click runs, the variable holds the returned button.
        UIButton button = null;
        button = LabelledButton(name, spoils.TheUI, () => spoils.SelectSpoil(button.GetComponentInChildren<UILabel>().text));
        return button;
    }

    /// <summary>
    /// Enemy slot N: a clickable root reporting its own object to SelectEnemyPosition, four answer
    /// labels each passing their own object to TriggerPlayerAttack, and its own FX handler and
    /// tweens.
    /// </summary>
    static EnemyHolder Holder(BattleScreenMgt battle, int number)
    {
        var holder = New<EnemyHolder>("EnemyHolder" + number);
        var go = holder.gameObject;
        EventDelegate.Add(go.AddComponent<UIButton>().onClick, () => battle.SelectEnemyPosition(go));
        go.AddComponent<BoxCollider>();
        var scale = Tween<TweenScale>(go, 0.3f);
        scale.from = Vector3.zero;
        // The start scale matches the tween's from value of zero, so the slot begins collapsed
        // instead of at full size.
        go.transform.localScale = Vector3.zero;

        holder.UIComponent = Obj("UIComponent", go);
        holder.MeaningLabels = new UILabel[4];
        // The order of names fixes the indices: MeaningLabels[0] is left1, [1] right1, [2] left2
        // and [3] right2.
        string[] names = { "MeaningLabel_left1", "MeaningLabel_right1", "MeaningLabel_left2", "MeaningLabel_right2" };
        for (int i = 0; i < 4; i++)
        {
            // label is declared inside the loop body, so each click lambda captures its own label
            // rather than the last one.
            var label = holder.MeaningLabels[i] = Label(names[i], holder.UIComponent);
            label.gameObject.AddComponent<BoxCollider>();
            EventDelegate.Add(label.gameObject.AddComponent<UIButton>().onClick, () => holder.TriggerPlayerAttack(label.gameObject));
        }
        holder.DaCorrectAnsa = Label("DaCorrectAnsa", holder.UIComponent);
        holder.KanjiBall = Obj("KanjiBall", go);
        holder.KanjiLabel = Label("KanjiLabel", holder.KanjiBall);
        holder.ActionBar = New<UISprite>("ActionBar", go);

        var fx = holder.FXHandler_Ref = New<FX_Handler>("FXHandler_Ref", go);
        fx.FX_Play = New<ParticleSystem>("FX_Play", fx.gameObject);
        FXLabels(fx);

        holder.TweenIdle = Tween<TweenPosition>(Obj("TweenIdle", go), 1f);
        // TweenAtk's object is a child of TweenIdle's, so its 0.1 second move to local (-50, 0, 0)
        // is measured from wherever the idle tween has put the parent.
        holder.TweenAtk = Tween<TweenPosition>(Obj("TweenAtk", holder.TweenIdle.gameObject), 0.1f);
        holder.TweenAtk.to = new Vector3(-50, 0, 0);
        return holder;
    }
}
