/*
 * Runs one battle stage by switching between a running phase and a fight phase. In the running
 * phase the camera scrolls and a countdown ticks; in the fight phase enemies sit in the
 * EnemyHolders slots until they are cleared. Update drives both phases: when EncounterTimer
 * reaches zero it calls InitiateEncounter, which spawns one to three monsters, or, once Tenacity
 * reaches the level's threshold, a boss or a stage-ending dialogue. When EnemyCharacters is empty,
 * Update saves the player, optionally runs spoils over later frames, and then calls EndEncounter
 * to re-arm the countdown. Start must locate the scene objects before InitializeStage picks the
 * player and arms the first countdown. The coroutines show timed dialogue in RetryWindow and then
 * offer a retry or return to stage select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleScreenMgt : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can reach the active manager; if several instances run
    /// Awake, the last one wins.
    /// </summary>
    public static BattleScreenMgt instance;

    //initialization
    [Header("Stage Stats")]
    public StageData StageData;

    [Header("Stage Reference")]
    public ReviewSheetMgt ReviewSheetMgt;
    /// <summary>
    /// Spawn slots used by index: SpawnMonsters fills slots 0 to 2 and SpawnBoss always uses slot
    /// 0, so at least three slots are needed.
    /// </summary>
    public EnemyHolder[] EnemyHolders;
    /// <summary>
    /// Candidate player objects; InitializeStage keeps the one whose GameObject name equals
    /// GlobalData.SelectedClass and destroys the others.
    /// </summary>
    public PlayerEntity[] PlayerEntities;
    /// <summary>
    /// Start overwrites any Inspector value with BattleUI.instance.PlayerHPBar once InitializeStage
    /// has run.
    /// </summary>
    public UISprite HPBar;
    public UISprite ExpBar;
    /// <summary>
    /// Start rebuilds this from GlobalData.isBlind, where 1 or more means true.
    /// </summary>
    public bool isBlind;
    /// <summary>
    /// Set first thing in StrongerRunes; while true, Update skips the whole post-fight reset, and
    /// RetryStage clears it.
    /// </summary>
    public bool ClearStage;
    /// <summary>
    /// Two-frame handshake in Update: the first empty-enemy frame sets it and does the save and
    /// spoils work, and later frames wait for WarSpoils.spoilmode to drop before calling
    /// EndEncounter and clearing it.
    /// </summary>
    public bool ResettingEncounter;
    /// <summary>
    /// Grows by one for each finished encounter in which beatEnemy is true; InitiateEncounter
    /// compares it with the level's guardian threshold, and a game over zeroes it.
    /// </summary>
    public int Tenacity;
    /// <summary>
    /// Reset to zero on game over; nothing else in this class changes it.
    /// </summary>
    public int Combo;
    [HideInInspector]
    public List<string> KanjiUsed = new List<string>();
    [HideInInspector]
    public List<string> KanjiRemaining = new List<string>();
    [HideInInspector]
    public List<EnemyEntity> EnemyCharacters = new List<EnemyEntity>();
    [HideInInspector]
    public TweenScale ItemHolder;
    [HideInInspector]
    public bool isGameOver;
    [HideInInspector]
    public bool isBoss;
    [HideInInspector]
    public PlayerEntity PlayerCharacter;
    [HideInInspector]
    public EnemyHolder CurrentlySelectedEnemy;

    //private variables
    private float EncounterTimer;
    /// <summary>
    /// Stage camera x positions taken from the two marker objects in Start; UpdateMovement clamps
    /// the camera x between them.
    /// </summary>
    private float BossTimer;
    private float StartPoint;
    private float EndPoint;
    private bool isFight; // true when in battle mode, false when running around
    private Camera StageCam;
    /// <summary>
    /// Camera position captured in Start before any scrolling happens; the camera snaps back to it
    /// when it reaches EndPoint, which makes the path loop.
    /// </summary>
    private Vector3 StartStageCam;
    /// <summary>
    /// Reassigned in Start by scene lookup, so Inspector values for this and the next two fields
    /// are replaced.
    /// </summary>
    public GameObject RetryWindow;
    public GameObject GameOverWindow;
    public GameObject Dias;
    /// <summary>
    /// The first UILabel under RetryWindow; every death, clear and stage-end line is written into
    /// it.
    /// </summary>
    public UILabel RetryLabel;
    private UILabel Timer_Label;
    /// <summary>
    /// Read at the end of each fight to decide whether Tenacity grows; a game over sets it false.
    /// </summary>
    public bool beatEnemy;
    /// <summary>
    /// The three last-kanji references are only cleared here, by RetryStage.
    /// </summary>
    public KanjiData LastKanji1;
    public KanjiData LastKanji2;
    public KanjiData LastKanji3;
    /// <summary>
    /// Filled in Start by matching child sprite names under DiaCharas; used as the speaker
    /// portraits by ShowChara and HideCharas.
    /// </summary>
    public SpriteRenderer RoninSpr;
    public SpriteRenderer SamuraiSpr;
    public SpriteRenderer ShinobiSpr;
    public SpriteRenderer KyonshiSpr;

    /// <summary>
    /// Runs before any Start, so the manager instance and the audio manager exist before other
    /// scripts look for them.
    /// </summary>
    void Awake()
    {
        instance = this;
        
        //Create Audio Manager upon true initialization.
        if(Audio_Mgt.instance == null)
        {
            // Loads the Audio_Mgt prefab from Resources only when no audio manager exists yet;
            // renaming removes the "(Clone)" suffix that Instantiate adds.
            GameObject o = (GameObject)Instantiate(Resources.Load<GameObject>("Audio_Mgt"));
            o.name = "Audio_Mgt";
        }
    }

    void Start()
    {
        if (GlobalData.isBlind >= 1)
        {
            isBlind = true;
        }
        else
        {
            isBlind = false;
        }
        // GameObject.Find returns only active objects, so every object looked up here, including
        // both windows, must be active when the scene starts.
        StageCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        StartPoint = GameObject.Find("cameraLoopStartPoint").transform.position.x;
        EndPoint = GameObject.Find("cameraLoopEndPoint").transform.position.x;
        ItemHolder = GameObject.Find("Item_Buttons").GetComponent<TweenScale>();
        RetryWindow = GameObject.Find("RetryWindow");
        GameOverWindow = GameObject.Find("GameOver");
        Dias = GameObject.Find("DiaCharas");
        // Any child whose name is not Ronin, Samurai or Shinobi goes into KyonshiSpr, so with
        // several such children the last one visited is kept.
        foreach (SpriteRenderer spr in Dias.GetComponentsInChildren<SpriteRenderer>())
        {
            if (spr.name == "Ronin")
            {
                RoninSpr = spr;
            }
            else if (spr.name == "Samurai")
            {
                SamuraiSpr = spr;
            }
            else if (spr.name == "Shinobi")
            {
                ShinobiSpr = spr;
            }
            else
            {
                KyonshiSpr = spr;
            }
        }
        // Hides all four portraits; the loop above must have filled every slot first, or the calls
        // fail on a null sprite.
        HideCharas();
        // Button order comes from GetComponentsInChildren: the first button retries the stage and
        // the second returns to stage select.
        EventDelegate.Add(GameOverWindow.GetComponentsInChildren<UIButton>()[0].onClick, new EventDelegate.Callback(RetryStage));
        EventDelegate.Add(GameOverWindow.GetComponentsInChildren<UIButton>()[1].onClick, new EventDelegate.Callback(GotoStageSelect));
        // The window is hidden only after its buttons are wired, because the lookups above need it
        // active.
        GameOverWindow.SetActive(false);
        RetryLabel = RetryWindow.GetComponentsInChildren<UILabel>()[0];
        RetryWindow.SetActive(false);
        Timer_Label = GameObject.Find("Timer_Indicator").GetComponent<UILabel>();
        // Captured before InitializeStage, so the loop origin is the scene's starting camera
        // position.
        StartStageCam = StageCam.transform.position;
        // Chooses the player and calls EndEncounter, which shows the review sheet and sets the
        // first countdown.
        InitializeStage();
        // Assigned after InitializeStage, but before Update first calls UpdatePlayerHP.
        HPBar = BattleUI.instance.PlayerHPBar;
    }

    void Update()
    {
        //temporary escape button functionality
        if (Input.GetKeyUp(KeyCode.Escape))
            Application.LoadLevel("StageSelectScreen");

        // Caps current HP at the maximum each frame, so the regeneration in UpdateMovement cannot
        // go above the cap.
        if (PlayerCharacter.ComputedHitpoints > PlayerCharacter.Hitpoints)
            PlayerCharacter.ComputedHitpoints = PlayerCharacter.Hitpoints;

        //Check for encounter and timer
        if (!isFight)
        {
            // Also fires when the timer is zero rather than positive: for example, if EndEncounter
            // left it at 0 because no JLPT case matched, the next frame starts an encounter.
            if (EncounterTimer <= 0)
            {
                InitiateEncounter();
            }
            else
            {
                // The "0" format rounds, so a timer value of 4.6 is shown as 5 before the
                // decrement below.
                Timer_Label.text = EncounterTimer.ToString("0");
                EncounterTimer -= Time.deltaTime;
                UpdateMovement();
            }
        }
        else
        {
            //update the game's state
            if (EnemyCharacters.Count == 0)
            {
                // StrongerRunes sets ClearStage before it first yields, so a stage-ending path
                // with no spawned enemies never reaches the reset below.
                if (!ClearStage)
                {
                    if (!ResettingEncounter)
                    {
                        // Marks the reset as started so the save, Tenacity bump and spoils start
                        // happen only once per fight.
                        ResettingEncounter = true;
                        PlayerCharacter.SaveData();
                        if (beatEnemy)
                        {
                            Tenacity++;
                        }
                        BattleUI.instance.UpdateJLPTProgress();
                        // Spoils run only in kanji mode with gems shown and only if the player is
                        // alive; otherwise, with kanji mode or gems off, spoilmode is forced false
                        // so the next frame ends the encounter at once.
                        if (StageConfig.KanjiMode && StageConfig.ShowGems)
                        {
                            if (!isGameOver)
                            {
                                WarSpoils.instance.StartSpoilOps();
                            }
                        }
                        else
                        {
                            WarSpoils.spoilmode = false;
                        }
                    }
                    else
                    {
                        // Polled every frame; the encounter stays frozen until the spoils sequence
                        // sets spoilmode back to false.
                        if (!WarSpoils.spoilmode)
                        {
                            // EndEncounter sets isFight false, so the next frame returns to the
                            // running branch.
                            EndEncounter();
                            ResettingEncounter = false;
                        }
                    }
                }
            }
            else
            {
                UpdateEncounter();
            }
        }
        // Refreshes the HP display in both phases, so regeneration and damage show up at once.
        UpdatePlayerHP();
    }

    private void UpdateMovement()
    {
        // Translate works in the camera's local space by default, so the camera moves one unit per
        // second along its own forward axis; the x checks below track its progress.
        StageCam.transform.Translate(0, 0, Time.deltaTime);

        float PositionX = StageCam.transform.position.x;
        Vector3 NewPosition = StageCam.transform.position;
        // Keeps the camera's x between the two marker positions.
        NewPosition.x = Mathf.Clamp(NewPosition.x, EndPoint, StartPoint);
        StageCam.transform.position = NewPosition;

        // Uses the x read before the clamp: once the camera reaches or passes EndPoint, the whole
        // position resets to StartStageCam.
        if (PositionX <= EndPoint)
        {
            StageCam.transform.position = StartStageCam;
        }
        // Regeneration is skipped while the review sheet is shown, and EndEncounter shows the
        // sheet whenever ReviewOpt is above 0.
        if (!this.ReviewSheetMgt.gameObject.activeSelf)
        {
            //Slow HP regen if not battling.
            if (GlobalData.SelectedClass == "Samurai")
            {
                // Added per frame, not per second: at 60 frames per second this is 1.2 HP a second
                // for the Samurai and 0.6 for other classes.
                PlayerCharacter.ComputedHitpoints += 0.02f;
            }
            else
            {
                PlayerCharacter.ComputedHitpoints += 0.01f;
            }
        }
    }

    private void UpdateEncounter()
    {

        // Only death is handled here; the rest of the fight's logic runs outside this class.
        if (PlayerCharacter.HPPercentile <= 0)
        {
            // Runs the death sequence once; on later frames isGameOver is already true and the
            // else branch does nothing.
            if (!isGameOver)
            {
                isGameOver = true;
                Audio_Mgt.instance.StopBGM();
                // Shrinks the item and ability buttons so no further actions can be taken.
                ItemHolder.PlayReverse();
                PlayerCharacter.ActiveAbilityButton.GetComponent<TweenScale>().PlayReverse();
                beatEnemy = false;

                // Holders with a living enemy keep their UI visible but lose their collider, so
                // they can no longer be selected.
                foreach (EnemyHolder eHolder in EnemyHolders)
                {
                    if (eHolder.EnemyEntity != null)
                    {
                        eHolder.UIComponent.SetActive(true);
                        eHolder.Collider.enabled = false;
                        eHolder.ResetExceptCorrect();
                    }
                }
                PlayerCharacter.ActiveAbl.StopAbility();
                // Both streak counters restart after a death, so guardian progress must be built
                // up again.
                Tenacity = 0;
                Combo = 0;
                PlayerCharacter.SaveData();
                Audio_Mgt.instance.PlaySFX("se_deathplayer");
                PlayerCharacter.ModelReference.SetBool("isDead",true); 
                // Opens the retry dialogue after a delay; the GameOver buttons wired in Start then
                // decide between retrying and leaving.
                StartCoroutine(StartGameOverWindow());
            }
            else
            {
                if (Input.GetKeyUp(KeyCode.A))
                {
                }
                if (Input.GetKeyUp(KeyCode.X))
                {
                }
            }
        }
    }

    public void UpdatePlayerHP()
    {
        if (PlayerCharacter != null)
        {
            // HPPercentile fills the bar, and the label shows rounded current and maximum HP; for
            // example, 37.6 of 100 is shown as "38/100".
            HPBar.fillAmount = PlayerCharacter.HPPercentile;
            BattleUI.instance.PlayerHPVal.text = PlayerCharacter.ComputedHitpoints.ToString("0") + "/" + PlayerCharacter.Hitpoints.ToString("0");
        }
    }

    void ShowChara()
    {
        // Hides all portraits first so exactly one is visible; any player name other than the
        // first three shows the Kyonshi sprite.
        HideCharas();
        if (PlayerCharacter.name == "Ronin")
        {
            RoninSpr.gameObject.SetActive(true);
        }
        else if (PlayerCharacter.name == "Samurai")
        {
            SamuraiSpr.gameObject.SetActive(true);            
        }
        else if (PlayerCharacter.name == "Shinobi")
        {
            ShinobiSpr.gameObject.SetActive(true);
        }
        else
        {
            KyonshiSpr.gameObject.SetActive(true);
        }
    }

    void HideCharas()
    {
        RoninSpr.gameObject.SetActive(false);
        SamuraiSpr.gameObject.SetActive(false);
        ShinobiSpr.gameObject.SetActive(false);
        KyonshiSpr.gameObject.SetActive(false);
    }

    /// <summary>
    /// Timeline: after 2 seconds the retry window shows a line for the player's class, and after 2
    /// more seconds the GameOver window with its two buttons appears.
    /// </summary>
    IEnumerator StartGameOverWindow()
    {
        yield return new WaitForSeconds(2.0f);
        RetryWindow.SetActive(true);
        if (PlayerCharacter.name == "Ronin")
        {
            RetryLabel.text = "Kaoru\nAuu... I think I've drank too much sake... *faints*";
        }
        else if (PlayerCharacter.name == "Samurai")
        {
            RetryLabel.text = "Mitsuki\nI've... let my guard down!?\nMe... of all people? Unacceptable... *faints*";
        }
        else if (PlayerCharacter.name == "Shinobi")
        {
            RetryLabel.text = "Tsubasa\nAre those... golden shurikens flying over my head...?\nI feel... sleepy... *faints*";
        }
        else
        {
            RetryLabel.text = "Mirai\nI must seal them no... matter... the cost... *faints*";
        }
        yield return new WaitForSeconds(2.0f); 
        GameOverWindow.SetActive(true);
    }

    /// <summary>
    /// Plays the stage-clear dialogue for GlobalData.SelectedLevel, holding each line for 5
    /// seconds, then waits 5 more seconds and loads stage select; a level with no case gets only
    /// the delays.
    /// </summary>
    public IEnumerator StartDelayRetryWindow()
    {
        yield return new WaitForSeconds(2.0f);
        RetryWindow.SetActive(true);

        switch (GlobalData.SelectedLevel)
        {
            // For example, level 5 shows one line, so stage select loads 2 + 5 = 7 seconds after
            // the call.
            case 5:
                ShowChara();
                if (PlayerCharacter.name == "Ronin")
                {
                    RetryLabel.text = "Kaoru\nIt's been awhile since I've had a good sword fight!.\nThe guardian seem to have enjoyed it too.\nMaybe I can come back to give it a beating again~ *smirks*";
                }
                else if (PlayerCharacter.name == "Samurai")
                {
                    RetryLabel.text = "Mitsuki\nThat guardian was a former imperial general.\nI think I could learn a lot from it.\nAlthough, we can only talk using our blades.";
                }
                else if (PlayerCharacter.name == "Shinobi")
                {
                    RetryLabel.text = "Tsubasa\nWell, that spirit seems pretty fond of me... NOT!!\nIt was really eager to destroy everything it sees...\nI can’t believe father and sister used to train with it...";
                }
                else
                {
                    RetryLabel.text = "Mirai\nThe spirit suffered such a cruel fate.\nI must seal the Lunar Abyss to prevent more lives from ending up like it.";
                }
                break;
            case 4:
                ShowChara();
                if (PlayerCharacter.name == "Ronin")
                {
                    RetryLabel.text = "Kaoru\nTreants are such pain in the ass.\nIt will come back as a whole again later...\nTime to move on to the sky temple anyway!";
                }
                else if (PlayerCharacter.name == "Samurai")
                {
                    RetryLabel.text = "Mitsuki\nA very tough adversary, my armor wasn’t very effective!\nAnd speaking of the devil...\nThe next guardian I'll face will be much merciless...!";
                    // Waits on the same label: each yield holds the current line for 5 seconds
                    // before the next one replaces it.
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nHuh?! Are these the steps heading towards the Temple?\nI can do this... I'll just charge forward bravely!\nFor the Empire...!! *Panicking with Cross-Eyes*";
                }
                else if (PlayerCharacter.name == "Shinobi")
                {
                    RetryLabel.text = "Tsubasa\nThe art of blade dancing...\nI finally understand it now, sister!\nAlso, the path to the Sky Temple is cleared. Time to go!";
                }
                else
                {
                    RetryLabel.text = "Mirai\nSo these are the mystical steps\nleading to the sky temple above.\nI must make haste before the treant revives itself!";
                }
                break;
            case 3:
                ShowChara();

                if (PlayerCharacter.name == "Ronin")
                {
                    RetryLabel.text = "Kaoru\nDid I just won against the fastest guardian...?\nThis calls for a party tonight!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nBut... what’s this?\nI should jump to get to the underwater shrine?!\nOh well.. We live only once! *Drinks wine* *Jumps*";                   
                }
                else if (PlayerCharacter.name == "Samurai")
                {
                    RetryLabel.text = "Mitsuki\nPhew... I almost thought I wouldn’t make it.\nI think I can challenge the palace's swordmaster anytime!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nBut... Eh...? You have got to be kidding me!!\nWhy should I jump from here to enter the shrine!?";
                    yield return new WaitForSeconds(5.0f);
                    // Hides the portrait before the final line of this sequence: 2 + 5 + 5 seconds
                    // into the coroutine, with stage select loading 5 seconds later.
                    HideCharas();
                    RetryLabel.text = "Mitsuki\nF-for t-the... Empire... *faints and falls*";                  
                }
                else if (PlayerCharacter.name == "Shinobi")
                {
                    RetryLabel.text = "Tsubasa\nI can't believe I've won against such a speedy monster!\nSister would be so proud of me if she were watching!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nHmm? What’s this? I should jump from here to enter the shrine!?\nThis is so exciting! Woohoo! *Somersault jump* *Swan Dive*";                                       
                }
                else
                {
                    RetryLabel.text = "Mirai\nThe guardian has opened the portal to the underwater shrine.\nThank you for recognizing my runic powers.\n*Jumps with finesse*";                    
                }
                break;
            case 2:
                ShowChara();

                if (PlayerCharacter.name == "Ronin")
                {
                    RetryLabel.text = "Kaoru\nWell, this makes for some fine seafood for the party!\n...Only if I can get past the Lunar Abyss smoothly.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nThe person who attacked the orphanage dwells in there.\nIt's a familiar aura, but I might be mistaken...\nAnyway, it's finally payback time!! *cracks knuckles* *dashes*";                    
                }
                else if (PlayerCharacter.name == "Samurai")
                {
                    RetryLabel.text = "Mitsuki\nThat sea guardian's form's been a hideous sight!\nI'm so glad I managed to get rid of it! So disgusting...!\nAnyway, it's time to enter the Lunar Abyss.";                                       
                }
                else if (PlayerCharacter.name == "Shinobi")
                {
                    RetryLabel.text = "Tsubasa\nPhew, that sea guardian was tough!\nI definitely feel stronger now, but...";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nThe portal that opened up just now--\n--I can feel my sister’s presence inside it...!!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nThis may be a trap set by the rune monsters,\nbut my gut instinct tells me I must hurry!\nWait for me sister, I'm coming for you!! *dashes*";                    
                }
                else
                {
                    RetryLabel.text = "Mirai\nThat wasn't so bad at all.\nI feel like I've almost mastered the rune arts!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mirai\nThe sea guardian also opened the portal to the Abyss.\nTime to seal the cause once and for all!";                    
                }
                break;
            // Unlike the other levels, level 1 does not call ShowChara, so the portraits keep
            // whatever state they already had.
            case 1:
                if (PlayerCharacter.name == "Ronin")
                {
                    RetryLabel.text = "Kaoru\nCare to enlighten me, Tsunade?\nI couldn't believe it at first but...";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nIt’s really you...\nWhat the hell happened to you?!\nWhy did you attack the orphanage…?";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nWe've been great friends for quite some time.\nYou should know why I did it, Kaoru.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nSorry, but I'm no mind reader nor an oracle\nto guess what you're really up to.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nIf you're taking my words seriously then...\nI just want you to pick up the sword once more.\nOur country needs your rune powers, Kaoru.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nNot funny at all, Tsunade.\nI already have a family, and I will never return\nto the empire! You hurt the children for this?!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nIt's not just about the empire!!\nI knew it...\nYou're just too dense to understand this all.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nIs it wrong for me to not accept, that the person who\nkept me going suddenly gave up on her ideals!?\nI know it’s not my right, Kaoru, but...";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nTsunade...? Don’t tell me...";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\n(What’s this? I feel dizzy... Did I drink too much?)";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nIt doesn’t matter anymore! I've fulfilled my part.\nEverything you’ve done up until now won’t be in vain.\nYou'll be one of the best rune masters on our land.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Kaoru\nTsunade... Damn... it... *faints*";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nIt won't hurt if you think of me sometimes\nwhile you drink yourself to sleep...\nGoodbye, my beloved friend...";
                }
                else if (PlayerCharacter.name == "Samurai")
                {
                    RetryLabel.text = "Mitsuki\n(The spirit fully restored itself?!)\nYou're not what I expected... Who and what are you?";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Spirit\nSo you're asking me that only after beating me up?\nNew imperials soldiers are really something.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nAnyway... I'm Tsunade, a former imperial soldier,\neldest daughter of the shinobi clan.\nAnd you have my eternal gratitude for helping me.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nA former imperial soldier...?!\nWhy are you thanking me?\nAnd more importantly, what's wrong with you?";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nAs you can see, I'm already dead...\nI've already fulfilled my wishes.\nI seek nothing more, my colleague.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nA spirit who's spreading rune monsters around\nto the land I've been protecting\ndon't have the right to call me a colleague!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nI am Mitsuki, an Imperial General,\nand if I have to slay you several times for the Abyss to collapse,\nthen I will gladly do it for the future queen!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nI don't mind fighting you, but getting feisty on the dead\nwill do nothing about the Lunar Abyss's existence, Mitsuki.\nYou should know a spirit like myself can only do so little.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nIf I can't stop this place from existing,\nthen what's the point of all the fightings I've done?\nAre you saying my efforts were in vain from the start...?";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nYou did a job well done in helping this land." +
                        "Didn't I tell you, you have my eternal gratitude for helping me.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nW-What are you trying to say?!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nYou've helped me alter the mindset of the rune monsters\nby weakening the Abyss demon's will.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nThe monsters will no longer vanquish people.\nInstead, it's aiding everyone become proper rune warriors.\nThis all became possible when you've defeated me.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nThe monsters will no longer... harm humans?\nIs that... really true?";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\n(What's going on...?\nMy vision's... getting blurry all of a sudden...)";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nWe've only met for a short time,\nbut I think it would've been fun to fight alongside you.\nWe don't have much time left, sadly.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Mitsuki\nWait... Come back...!! *faints*";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nYou will be the finest royal guard of our empire.\nand serve the new queen faithfully now and forever.\nFarewell, Mitsuki.";
                }
                else if (PlayerCharacter.name == "Shinobi")
                {
                    RetryLabel.text = "Tsubasa\nSister... Is that really you?\nI can feel your presence, but something's wrong!!\nWhat happened to you!?";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nYou've done quite well, Tsubasa...\nYou're become a very fine rune warrior.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nI don't care about that!\nCome back with me sister.\nYou can't stay here!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nTsubasa... I'm sorry.\nI'm really sorry, my sweet sister...";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nY-You don't have to apologize at all, sister!!\nI don't care if you disappeared without saying anything.\nI forgive you, just please return with me!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nTsubasa... You've figured it out already, right...?\n" +
                        "I'm already gone from the world.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nSister...\nI don't have anyone left but you...!\nDon't... leave me alone again....!!";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nYou've brought back peace to our land." +
                        "When the sun rises, and you see people happily living their lives" +
                        "just remember you've made me and father proud.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nWhat... do you mean?(.I... feel sleepy for some... reason...)";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nThe fate of our clan, is to do everything\nfor the sake of our beloved land.";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsubasa\nSister... No...!!\nThat's... not what I want...! *faints*";
                    yield return new WaitForSeconds(5.0f);
                    RetryLabel.text = "Tsunade\nGoodbye... Tsubasa... I love you.";
                }
                else
                {
                    RetryLabel.text = "Mirai\nThe demon's restored itself but...\nA powerful spirit's restraining it?";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Spirit\nExorcist... Please, seal me...\nwith the demon together!!";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Mirai\nYou're still self-conscious!!\nYou must let go of the demon now!";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Spirit\nI can't... do that!\nIt's my father's familiar....\nI can't let his efforts go in vain!";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Mirai\nThe rune monsters are being possessed by this demon.\nDon't tell me you're going to--";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Spirit\nYes, if anyone can control it... it would be me.";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Mirai\nDo you understand what it means?\nYour spirit will be trapped here forever!\nWorse, your very existence will be distorted!";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Spirit\nI've already resigned my fate.\nRune monsters will no longer hurt us.\nIt will be the end of their reign.";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Mirai\n..Very well then.\nI'll bind the demon with you.";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Spirit\nThank... you...";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Mirai\n(Master, forgive me for forsaking this person's soul...\nYou've both sacrificed for the same cause...\nI'll see to it neither of your efforts will be in vain!)";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Spirit\n...";
                yield return new WaitForSeconds(5.0f);
                RetryLabel.text = "Mirai\nHere goes nothing...!!";
                }
                break;
        }
        yield return new WaitForSeconds(5.0f);
        GotoStageSelect();
    }

    /// <summary>
    /// Ends the stage without a guardian fight, leaving after 2 + 5 = 7 seconds.
    /// </summary>
    IEnumerator StrongerRunes()
    {
        // Set before the first yield, so Update stops the post-fight reset from the next frame
        // onward.
        ClearStage = true;
        EncounterTimer = 0.0f;
        PlayerCharacter.SaveData();
        // Stops the player, while isFight, already set by InitiateEncounter, keeps the countdown
        // from running again.
        PlayerCharacter.StopRunning();
        Audio_Mgt.instance.StopBGM();
        yield return new WaitForSeconds(2.0f);
        RetryWindow.SetActive(true);
        ShowChara();
        if (PlayerCharacter.name == "Ronin")
        {
            RetryLabel.text = "Kaoru\nHmm... The runes I'm using aren't attracting any spirits...\nI'll continue again later I guess.";
        }
        else if (PlayerCharacter.name == "Samurai")
        {
            RetryLabel.text = "Mitsuki\nThe high priest may be right, some guardians require higher rune powers.\nI must strengthen my resolve!";
        }
        else if (PlayerCharacter.name == "Shinobi")
        {
            RetryLabel.text = "Tsubasa\nThe spirits seems to be gathering together at one spot,\nit's dangerous for me to approach them.\nI'll have to postpone the hunt for now.";
        }
        else
        {
            RetryLabel.text = "Mirai\nStronger runes are needed to summon the guardian.\nI must unleash more of my moon powers from the holy scriptures.";
        }
        yield return new WaitForSeconds(5.0f);     
        GotoStageSelect();       
    }

    /// <summary>
    /// Moves from the running phase to the fight phase; isFight stops Update's countdown, and
    /// EncounterTimer is zeroed for the next EndEncounter.
    /// </summary>
    public void InitiateEncounter()
    {
        //Initial encounter setup
        EncounterTimer = 0.0f;
        Timer_Label.text = string.Empty;
        isFight = true;



        foreach (EnemyHolder iHolder in EnemyHolders)
        {
            // Every slot has its choices reset, including slots that will stay empty in this
            // encounter.
            iHolder.ResetChoices(true);
        }

        // Number of won encounters needed before the guardian: 15 on levels 4 and 5, 20 on 2 and
        // 3, and 25 on 1; other levels keep 0 and go straight to the guardian branch unless
        // Tenacity is negative.
        int GuardianThreshold = 0;
        switch (GlobalData.SelectedLevel)
        {
            case 4: case 5: GuardianThreshold = 15; break;
            case 2: case 3: GuardianThreshold = 20; break;
            case 1: GuardianThreshold = 25; break;
        }
        // For example, on level 2 a Tenacity of 19 spawns normal monsters, while 20 enters the
        // guardian branch.
        if (Tenacity < GuardianThreshold)
        {
            // The integer Random.Range excludes its maximum, so one to three monsters spawn.
            SpawnMonsters(UnityEngine.Random.Range(1, 4));
            PlayerCharacter.StopRunning(); //stop movement when in encounter
            this.ReviewSheetMgt.gameObject.SetActive(false);
            StartTweeningEncounter();
        }
        else
        {
            // In kanji mode the boss always appears; otherwise only levels 4 and up get it, and
            // lower levels end the stage through StrongerRunes.
            if (StageConfig.KanjiMode)
            {
                //Vanquish the Guardian
                SpawnBoss();
            }
            else
            {
                if (GlobalData.SelectedLevel >= 4)
                    SpawnBoss(); //Vanquish the Guardian
                else
                    StartCoroutine(StrongerRunes()); //Not enough runes
            }
        }
    }
    /// <summary>
    /// Returns to the running phase; it is also called once by InitializeStage to arm the first
    /// countdown.
    /// </summary>
    void EndEncounter()
    {
        if (isBoss)
        {
            // Only a boss fight changes the music, so only then is the stage track restored.
            Audio_Mgt.instance.PlayBGM(StageData.StageName);
        }
        
        isFight = false;
        isGameOver = false;
        isBoss = false;
        // A new review batch is prepared even if the sheet stays hidden below.
        this.ReviewSheetMgt.PopulateNewBatch();

        if (StageConfig.ReviewOpt > 0)
        {
            this.ReviewSheetMgt.gameObject.SetActive(true);
        }
        else
        {
            this.ReviewSheetMgt.gameObject.SetActive(false);
        }

        PlayerCharacter.StartRunning(); //resume movement after encounter

        //autopick tabs
        if (StageConfig.ReviewOpt > 0)
        {
            // With reviews on, the countdown length depends on the current JLPT level, from 60
            // seconds at N5 down to 40 at N1; any other value leaves EncounterTimer unchanged.
            switch (KanjiLibrary.instance.CurrentJLPT)
            {
                case 5: EncounterTimer = 60; break; //N5 level
                case 4: EncounterTimer = 55; break; //N4 level
                case 3: EncounterTimer = 50; break; //N3 level
                case 2: EncounterTimer = 45; break; //N2 level
                case 1: EncounterTimer = 40; break; //N1 level
                case 0: EncounterTimer = 60; break;
            }
        }
        else
        {
            // The integer Random.Range excludes its maximum, so the wait is 2, 3 or 4 seconds.
            EncounterTimer = UnityEngine.Random.Range(2,5);
        }
        
        foreach (EnemyHolder eHolder in EnemyHolders)
        {
            // Resets every slot's scale tween, so the next StartTweeningEncounter plays each one
            // from its start.
            eHolder.GetComponent<TweenScale>().ResetToBeginning();
        }
        // The ability tween and StopAbility run only when the player has an ability button.
        if (PlayerCharacter.ActiveAbilityButton != null)
        {
            PlayerCharacter.ActiveAbilityButton.GetComponent<TweenScale>().PlayReverse();
            PlayerCharacter.ActiveAbl.StopAbility();
        }
        ItemHolder.PlayReverse();
    }

    /// <summary>
    /// Called by RetryStage to empty every slot through the holder's own ClearEnemey.
    /// </summary>
    public void ClearEncounter()
    {
        foreach (EnemyHolder eHolder in EnemyHolders)
        {
            eHolder.ClearEnemey();
        }
    }

    /// <summary>
    /// Needs at least five kanji in CurrentKanjiGroup and at least NumberToSpawn slots in
    /// EnemyHolders.
    /// </summary>
    private void SpawnMonsters(int NumberToSpawn)
    {
        KanjiUsed.Clear();
        KanjiUsed.Add(KanjiLibrary.instance.CurrentKanjiGroup[0].Kanji);
        KanjiUsed.Add(KanjiLibrary.instance.CurrentKanjiGroup[1].Kanji);
        KanjiUsed.Add(KanjiLibrary.instance.CurrentKanjiGroup[2].Kanji);
        KanjiRemaining.Clear();
        KanjiRemaining.Add(KanjiLibrary.instance.CurrentKanjiGroup[3].Kanji);
        KanjiRemaining.Add(KanjiLibrary.instance.CurrentKanjiGroup[4].Kanji);

        // Item buttons are re-enabled only for items the player still holds; a button that
        // SpawnBoss disabled stays disabled while its count is 0.
        if (PlayerCharacter.JadeStone != 0)
            PlayerCharacter.JadeStoneButton.isEnabled = true;
        if (PlayerCharacter.TeleTalism != 0)
            PlayerCharacter.TeleTalismButton.isEnabled = true;

        for (int i = 0; i < NumberToSpawn; i++)
        {
            // Picks a random prefab from EnemyToSpawn (the maximum is exclusive, so any index is
            // possible), clones it, and loads it into slot i.
            EnemyHolders[i].LoadEnemyEntity(Instantiate(StageData.EnemyToSpawn[UnityEngine.Random.Range(0, StageData.EnemyToSpawn.Count)].gameObject).GetComponent<EnemyEntity>());
            EnemyCharacters.Add(EnemyHolders[i].EnemyEntity);
            // The slot index also picks the kanji: with two monsters, slot 0 gets group entry 0
            // and slot 1 gets entry 1.
            EnemyHolders[i].AssignKanji(KanjiUsed[i]);
            EnemyHolders[i].UpdateHPUI();
        }
    }

    /// <summary>
    /// The boss always takes slot 0, and the item buttons are disabled for the whole fight.
    /// </summary>
    private void SpawnBoss()
    {
        isBoss = true;
        PlayerCharacter.JadeStoneButton.isEnabled = false ;
        PlayerCharacter.TeleTalismButton.isEnabled = false;
        EnemyHolders[0].LoadEnemyEntity(Instantiate(StageData.BossEntity.gameObject).GetComponent<EnemyEntity>());
        EnemyCharacters.Add(EnemyHolders[0].EnemyEntity);
        EnemyHolders[0].AssignKanji(KanjiLibrary.instance.GetKanji(string.Empty).Kanji);
        EnemyHolders[0].UpdateHPUI();
        // Picks boss music from the loaded scene name; any other scene keeps its current music.
        switch (Application.loadedLevelName)
        {
            case "stage1": Audio_Mgt.instance.PlayBGM("Boss Fight 1"); break;
            case "stage2": Audio_Mgt.instance.PlayBGM("Boss Fight 1"); break;
            case "stage3": Audio_Mgt.instance.PlayBGM("Boss Fight 2"); break;
            case "stage4": Audio_Mgt.instance.PlayBGM("Boss Fight 2"); break;
            case "stage5": Audio_Mgt.instance.PlayBGM("Boss Fight 2"); break;
        }
        PlayerCharacter.StopRunning();
        this.ReviewSheetMgt.gameObject.SetActive(false);
        StartTweeningEncounter();
    }

    private void SaveData()
    {
    }

    /// <summary>
    /// Only slots holding an entity scale in and become clickable; empty slots stay hidden.
    /// </summary>
    private void StartTweeningEncounter()
    {
        foreach (EnemyHolder eHolder in EnemyHolders)
        {
            if (eHolder.EnemyEntity != null)
            {
                eHolder.GetComponent<TweenScale>().PlayForward();
                eHolder.Collider.enabled = true;
            }
        }
        PlayerCharacter.ActiveAbilityButton.GetComponent<TweenScale>().PlayForward();
        ItemHolder.PlayForward();
    }

    /// <summary>
    /// Called by the first GameOver button; it clears this stage's leftovers and reloads the player
    /// data saved at death.
    /// </summary>
    public void RetryStage()
    {
        LastKanji1 = null;
        LastKanji2 = null;
        LastKanji3 = null;
        ClearStage = false;
        ClearEncounter();
        PlayerCharacter.ModelReference.SetBool("isDead", false);
        // Reloads the data that UpdateEncounter saved just after death.
        PlayerCharacter.LoadData();
        GameOverWindow.SetActive(false);
        RetryWindow.SetActive(false);
        // Forces the stage music back on, since the death sequence stopped it.
        Audio_Mgt.instance.ForcePlayBgm(StageData.StageName);
    }

    public void GotoStageSelect()
    {
        // Stops the music before the scene change.
        Audio_Mgt.instance.StopBGM();        
        Application.LoadLevel("StageSelectScreen");
    }

    /// <summary>
    /// Keeps only the selected class's player object, then arms the first countdown and starts the
    /// stage music; if several objects match, the last one becomes PlayerCharacter.
    /// </summary>
    public void InitializeStage()
    {
        foreach (PlayerEntity Character in PlayerEntities)
        {
            if (GlobalData.SelectedClass == Character.name)
            {
                Character.gameObject.SetActive(true);
                PlayerCharacter = Character;
                PlayerCharacter.LoadData();
            }
            else
            {
                Destroy(Character.gameObject);
            }
        }
        BattleUI.instance.UpdateJLPTProgress();
        // With ReviewOpt above 0 this shows the review sheet and sets the JLPT countdown;
        // otherwise the first encounter comes after 2 to 4 seconds.
        EndEncounter();
        Audio_Mgt.instance.PlayBGM(StageData.StageName);
    }

    /// <summary>
    /// The object passed in must carry an EnemyHolder; its UI is shown after every slot's UI is
    /// hidden, so only one stays visible.
    /// </summary>
    public void SelectEnemyPosition(GameObject EnemyPosition)
    {
        foreach (EnemyHolder eHolder in EnemyHolders)
        {
            eHolder.HideUIComponent();
        }
        EnemyHolder tempEHolder = EnemyPosition.GetComponent<EnemyHolder>();
        tempEHolder.ShowUIComponent();
    }

    public void TriggerAbility()
    {
        // Passes the request to the player's active ability.
        PlayerCharacter.ActiveAbl.ActivateAbility();
    }
}
