/*
 * Runs the character stats screen. Start keeps only the player entity whose name equals the
 * selected class, destroys the others, and loads its saved data. It then fills the equipment
 * boxes, counts learned kanji into the entity and GlobalData, and hands the entity to UI_Stats. It
 * also sets the boss trophy labels and the limitx tier from saved keys. Update reads
 * PlayerCharacter every frame, so Start must have found a match first. Escape closes the open
 * sub-panel first, and only when none is open saves and returns to the character scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatScreenMgt : MonoBehaviour
{
    [Header("Stage Reference")]
    public PlayerEntity[] PlayerEntities;
    public UILabel Class_Lbl;
    public UILabel Level_Lbl;
    public UILabel Gold_Lbl;
    public EquipBox[] EquipBoxes;
    public LearnedBox lbox;
    public UITextList UITextListInstance;
    public UITexture RoninSpr;
    public UITexture SamuraiSpr;
    public UITexture ShinobiSpr;
    public UITexture KannushiSpr;

    public UILabel RomajiToggle;

    public UILabel AbilityDesc;

    /// <summary>
    /// Set in Start to the entity whose name equals GlobalData.SelectedClass; every later method
    /// reads it, so exactly one entity must match.
    /// </summary>
    private PlayerEntity PlayerCharacter;
    public GameObject StatDescBox;
    public GameObject QuestionMk;

    public UILabel N5BossTrophy;
    public UILabel N4BossTrophy;
    public UILabel N3BossTrophy;
    public UILabel N2BossTrophy;
    public UILabel N1BossTrophy;

    public UIButton KanjiLister;

    /// <summary>
    /// When not pro, Start turns each of these grey and hides its child label.
    /// </summary>
    public List<UI2DSprite> ProOnlyBoss = new List<UI2DSprite>();

    private void Awake()
    {
        // Runs before any Start, so stage settings are reset and kanji mode is forced before other
        // scripts read them.
        StageConfig.Reset();
        StageConfig.KanjiMode = true;
            // Creates the audio manager from its Resources prefab only when none exists; renaming
            // drops the "(Clone)" suffix that Instantiate adds.
            if (Audio_Mgt.instance == null)
            {
                var newMgr = Instantiate(Resources.Load<GameObject>("Audio_Mgt")) as GameObject;
                newMgr.name = "Audio_Mgt";
            }
    }

    void Start ()
    {
		// The selected entity is matched by exact name, while the sprite choice below uses
		// Contains. For example, "Kyonshi" or "Kannushi" both show the Kannushi sprite.
		foreach(var entity in PlayerEntities)
        {
            if (GlobalData.SelectedClass == entity.name)
            {
                entity.gameObject.SetActive(true);
                if (entity.name.Contains("Samurai"))
                {
                    SamuraiSpr.gameObject.SetActive(true);
                }
                else if (entity.name.Contains("Shinobi"))
                {
                    ShinobiSpr.gameObject.SetActive(true);
                }
                else if (entity.name.Contains("Kannushi") || entity.name.Contains("Kyonshi"))
                {
                    KannushiSpr.gameObject.SetActive(true);
                }
                else if (entity.name.Contains("Ronin"))
                {
                    RoninSpr.gameObject.SetActive(true);
                }
                PlayerCharacter = entity;
                PlayerCharacter.LoadData();
            }
            else
            {
                Destroy(entity.gameObject);
            }
        }
        // The Kannushi entity is shown as Kyonshi here; UI_Stats and ShowStatDesc make the same
        // rename.
        if (PlayerCharacter.name == "Kannushi") Class_Lbl.text = "Kyonshi";
        else Class_Lbl.text = PlayerCharacter.name;

        for (int i = 0; i < EquipBoxes.Length; ++i)
        {
            var Equipment = EquipBoxes[i];
            Equipment.InitializeEquipBox(PlayerCharacter);
        }

        // Each count is the number of kanji entries whose matching score is 5 or more. For
        // example, scores 6, 5 and 4 give 2. A null list counts as no progress, so every count
        // becomes 0.
        if (GlobalData.KanjiScores != null)
        {
            PlayerCharacter.KanjiExp = GlobalData.KanjiScores.FindAll(u => u.Score >= 5).Count;
            PlayerCharacter.KanjiExpS = GlobalData.KanjiScores.FindAll(u => u.SScore >= 5).Count;
            PlayerCharacter.ReadingExp = GlobalData.KanjiScores.FindAll(u => u.RScore >= 5).Count;
            PlayerCharacter.ReadingExpO = GlobalData.KanjiScores.FindAll(u => u.ROScore >= 5).Count;
            PlayerCharacter.ReadingExpK = GlobalData.KanjiScores.FindAll(u => u.RKScore >= 5).Count;
        }
        else
        {
            PlayerCharacter.KanjiExp = 0;
            PlayerCharacter.KanjiExpS = 0;
            PlayerCharacter.ReadingExp = 0;
            PlayerCharacter.ReadingExpO = 0;
            PlayerCharacter.ReadingExpK = 0;
        }

        // Copies the same counts into GlobalData; the reading counts change names, so ReadingExp
        // becomes KanjiExpR.
        GlobalData.KanjiExp = PlayerCharacter.KanjiExp;
        GlobalData.KanjiExpS = PlayerCharacter.KanjiExpS;
        GlobalData.KanjiExpR = PlayerCharacter.ReadingExp;
        GlobalData.KanjiExpRO = PlayerCharacter.ReadingExpO;
        GlobalData.KanjiExpRK = PlayerCharacter.ReadingExpK;

        // UI_Stats.Sel is set in that script's Awake. Its Update then fills the stat labels once
        // from this entity.
        UI_Stats.Sel.PlayerCharacter = PlayerCharacter;
        // The romaji setting is stored per class under the entity name plus "isBlind". A missing
        // key reads as 0, which means romaji is on.
        GlobalData.isBlind = PlayerPrefs.GetInt(PlayerCharacter.name + "isBlind");
        lbox.DisplayKanji();

        if (GlobalData.isBlind >= 1)
        RomajiToggle.text = "Romaji:Off";
        else RomajiToggle.text = "Romaji:On";

        // Each trophy label shows the stored count capped at 99. With no key, the label keeps its
        // scene text.
        if (PlayerPrefs.HasKey("N5BD"))
        {
            N5BossTrophy.text = Mathf.Min(99, PlayerPrefs.GetInt("N5BD", 0)).ToString();
        }
        if (PlayerPrefs.HasKey("N4BD"))
        {
            N4BossTrophy.text = Mathf.Min(99, PlayerPrefs.GetInt("N4BD", 0)).ToString();
        }
        if (PlayerPrefs.HasKey("N3BD"))
        {
            N3BossTrophy.text = Mathf.Min(99, PlayerPrefs.GetInt("N3BD", 0)).ToString();
        }
        if (PlayerPrefs.HasKey("N2BD"))
        {
            N2BossTrophy.text = Mathf.Min(99, PlayerPrefs.GetInt("N2BD", 0)).ToString();
        }
        if (PlayerPrefs.HasKey("N1BD"))
        {
            N1BossTrophy.text = Mathf.Min(99, PlayerPrefs.GetInt("N1BD", 0)).ToString();
        }

        // limitx has three tiers. It is 50 by default, 100 once the N5 to N2 keys all exist, and
        // 200 when all five keys exist and each holds at least 9. For example, counts 9, 9, 9, 9
        // and 8 give 100.
        GlobalData.limitx = 50;
        if (PlayerPrefs.HasKey("N5BD") && PlayerPrefs.HasKey("N4BD") && PlayerPrefs.HasKey("N3BD") && PlayerPrefs.HasKey("N2BD"))
        {
            GlobalData.limitx = 100;
        }
        if (PlayerPrefs.HasKey("N5BD") && PlayerPrefs.HasKey("N4BD") && PlayerPrefs.HasKey("N3BD") && PlayerPrefs.HasKey("N2BD")
            && PlayerPrefs.HasKey("N1BD")
            && PlayerPrefs.GetInt("N5BD") >= 9
            && PlayerPrefs.GetInt("N4BD") >= 9
            && PlayerPrefs.GetInt("N3BD") >= 9
            && PlayerPrefs.GetInt("N2BD") >= 9
            && PlayerPrefs.GetInt("N1BD") >= 9
            )
        {
            GlobalData.limitx = 200;
        }

        if(!GlobalData.isPro)
        {
            KanjiLister.isEnabled = false;
            foreach(var ps in ProOnlyBoss)
            {
                ps.color = new Color(0.5f, 0.5f, 0.5f);
                ps.GetComponentInChildren<UILabel>().gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Flips the stored per-class value between 1 and 0 and keeps GlobalData.isBlind and the label
    /// in step. Any stored value above 0 counts as off, so the next press turns romaji back on.
    /// </summary>
    public void ToggleRomaji()
    {
        if (PlayerPrefs.GetInt(PlayerCharacter.name + "isBlind") <= 0)
        {
            PlayerPrefs.SetInt(PlayerCharacter.name + "isBlind", 1);
            GlobalData.isBlind = 1;
            RomajiToggle.text = "Romaji:Off";
        }
        else
        {
            PlayerPrefs.SetInt(PlayerCharacter.name + "isBlind", 0);
            GlobalData.isBlind = 0;
            RomajiToggle.text = "Romaji:On";
        }
    }

    /// <summary>
    /// The gold label is refreshed every frame. Escape acts on key-up and peels one layer per
    /// press: first the description box, then the learned box, then the scene itself.
    /// </summary>
    void Update ()
    {
        Gold_Lbl.text = PlayerCharacter.Gold.ToString();
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (StatDescBox.activeInHierarchy)
            {
                CloseStatDesc();
            }
            else if (lbox.gameObject.activeInHierarchy)
            {
                lbox.HideMe();
            }
            else
            {
                // Saves before leaving, the same as the delayed transition does.
                PlayerCharacter.SaveData();
                Application.LoadLevel("Characters");
            }
        }
	}

    public void TransitionScreen(string StageName)
    {
        StartCoroutine(StartTransitionAnim(StageName));
    }

    /// <summary>
    /// Hides the character model while the box is open; CloseStatDesc shows it again. The text is
    /// built only while the label is blank, so later opens reuse it. A name outside the four cases
    /// leaves only the divider line.
    /// </summary>
    public void ShowStatDesc()
    {
        PlayerCharacter.gameObject.SetActive(false);
        StatDescBox.SetActive(true);
        if (AbilityDesc.text.Trim() == string.Empty)
        {
            string FinalString = "ーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーー\n\r";
            switch (PlayerCharacter.name)
            {
                case "Samurai":
                    FinalString += "Samurai Abilities\n\r";
                    FinalString += "Active - Dragon Stance : +300% def, regains hp for the duration.\n\r";
                    FinalString += "Passive - Sharp Instinct: +10% absolute block, disrupts target even when missing.";
                    break;
                case "Ronin":
                    FinalString += "Ronin Abilities\n\r";
                    FinalString += "Active - Berserker's Mark: Damage +200%, but armour/evasion reduced to 0.\n\r";
                    FinalString += "Passive - Absolute Willpower : At <50% hp, Crit and Lifesteal values x150%.";
                    break;
                case "Kannushi":
                    FinalString += "Kyonshi Abilities\n\r";
                    FinalString += "Active - Spirit Strike: On next attack, damage x5, crit +25%, lifesteal +15%.\n\r";
                    FinalString += "Passive - Sealing Prowess : At <50% hp, choices are reduced to three.";
                    break;
                case "Shinobi":
                    FinalString += "Shinobi Abilities\n\r";
                    FinalString += "Active - Shadow Form : Evade everything, Crit% doubled for the duration.\n\r";
                    FinalString += "Passive - Fury : Increases damage per combo, up to weapon level x2.";
                    break;
            }
            AbilityDesc.text = FinalString;
        }
    }

    public void CloseStatDesc()
    {
        PlayerCharacter.gameObject.SetActive(true);
        StatDescBox.SetActive(false);
    }

    /// <summary>
    /// Waits roughly one frame's duration, then saves the entity and loads the named scene.
    /// </summary>
    IEnumerator StartTransitionAnim(string StageName)
    {
        yield return new WaitForSeconds(Time.deltaTime);
        PlayerCharacter.SaveData();
        Application.LoadLevel(StageName);
    }
}
