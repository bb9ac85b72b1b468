/*
 * The player character: its power-up counts, equipment levels and abilities, saved to and loaded
 * from PlayerPrefs under keys that start with the GameObject's name. LoadData reads the stats and
 * refills HP. While ActiveAbilityButton is unset, it also finds the item buttons and hooks them to
 * the Use methods. On the "StatScreen" scene those methods buy an item for 100 gold; elsewhere
 * they spend one in battle. The Upgrade methods raise levels and base stats per character name,
 * and Attack resolves one hit against an enemy using the current combo.
 */
using UnityEngine;
using System.Collections;

public class PlayerEntity : BaseEntity {

    [Header("PowerUps")]
    public int LifeVial;
    public int JadeStone;
    public int GlidedScope;
    public int TeleTalism;

    [Header("PlayerStats")]
    public int KanjiExp;
    public int KanjiExpS;
    public int ReadingExp;
    public int ReadingExpO;
    public int ReadingExpK;

    [Header("EquipmentStats")]
    public int WeaponLvl;
    public int ArmorLvl;
    public int AccessoryLvl;

    [Header("Abilities")]
    public Ability ActiveAbl;
    public Ability PassiveAbl;

    [Header("Model reference")]
    public Animator ModelReference;
    public ParticleSystem AbilityParticle;

    [HideInInspector]
    public UIButton ActiveAbilityButton;
    [HideInInspector]
    public UIButton LifeVialButton;
    [HideInInspector]
    public UIButton JadeStoneButton;
    [HideInInspector]
    public UIButton GlideScopeButton;
    [HideInInspector]
    public UIButton TeleTalismButton;

    /// <summary>
    /// Count labels on the item buttons, found in LoadData and rewritten whenever a count changes.
    /// </summary>
    private UILabel JadeStone_Lbl;
    private UILabel GlidedScope_Lbl;
    private UILabel LifeVial_Lbl;
    private UILabel TeleTalism_Lbl;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // Both abilities must be assigned, because each is advanced here every frame through
        // ManualUpdate.
        PassiveAbl.ManualUpdate();
        ActiveAbl.ManualUpdate();
    }

    public void LoadData()
    {
        // Missing keys read as 0, so a name that was never saved loads with zero stats and zero
        // maximum HP.
        Gold = PlayerPrefs.GetInt(name + "Gold");
        Damage = PlayerPrefs.GetFloat(name + "Damage");
        Defense = PlayerPrefs.GetFloat(name + "Defense");
        Evasion = PlayerPrefs.GetFloat(name + "Evasion");
        Recovery = PlayerPrefs.GetFloat(name + "Recovery");
        Block = PlayerPrefs.GetFloat(name + "Block");
        CritChance = PlayerPrefs.GetFloat(name + "CritChance");
        CritDamage = PlayerPrefs.GetFloat(name + "CritDamage");
        Hitpoints = PlayerPrefs.GetFloat(name + "Hitpoints");
        WeaponLvl = PlayerPrefs.GetInt(name + "WeaponLvl");
        ArmorLvl = PlayerPrefs.GetInt(name + "ArmorLvl");
        AccessoryLvl = PlayerPrefs.GetInt(name + "AccessoryLvl");
        Gold = PlayerPrefs.GetInt(name + "Gold");

        // Every load starts at full HP, with the active ability idle and its cooldown full.
        ComputedHitpoints = Hitpoints;
        ActiveAbl.CurrentDuration = 0;
        ActiveAbl.CurrentCooldown = ActiveAbl.Cooldown;

        // Buttons, handlers and item counts are set up only while ActiveAbilityButton is unset;
        // the ability button itself is looked up only outside "StatScreen".
        if (ActiveAbilityButton == null)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StatScreen")
            {
                ActiveAbilityButton = GameObject.Find("Abl_Btn").GetComponent<UIButton>();
                EventDelegate.Add(ActiveAbilityButton.onClick, ActiveAbl.ActivateAbility);
            }
            
            LifeVialButton = GameObject.Find("LifeVial_Btn").GetComponent<UIButton>();
            TeleTalismButton = GameObject.Find("TeleTalism_Btn").GetComponent<UIButton>();
            GlideScopeButton = GameObject.Find("GlideScope_Btn").GetComponent<UIButton>();
            JadeStoneButton = GameObject.Find("JadeStone_Btn").GetComponent<UIButton>();

            LifeVial_Lbl = LifeVialButton.GetComponentInChildren<UILabel>();
            TeleTalism_Lbl = TeleTalismButton.GetComponentInChildren<UILabel>();
            GlidedScope_Lbl = GlideScopeButton.GetComponentInChildren<UILabel>();
            JadeStone_Lbl = JadeStoneButton.GetComponentInChildren<UILabel>();

            EventDelegate.Add(LifeVialButton.onClick, UseLifeVial);
            EventDelegate.Add(TeleTalismButton.onClick, UseTeleTalism);
            EventDelegate.Add(GlideScopeButton.onClick, UseGlidedStone);
            EventDelegate.Add(JadeStoneButton.onClick, UseJadeStone);

            LifeVial = PlayerPrefs.GetInt(name + "LifeVial");
            JadeStone = PlayerPrefs.GetInt(name + "JadeStone");
            GlidedScope = PlayerPrefs.GetInt(name + "GlidedScope");
            TeleTalism = PlayerPrefs.GetInt(name + "TeleTalism");

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StatScreen")
            {

                // In battle an empty item cannot be used, so its button is disabled.
                if (LifeVial == 0)
                {
                    LifeVialButton.isEnabled = false;
                }

                if (JadeStone == 0)
                {
                    JadeStoneButton.isEnabled = false;
                }

                if (GlidedScope == 0)
                {
                    GlideScopeButton.isEnabled = false;
                }

                if (TeleTalism == 0)
                {
                    TeleTalismButton.isEnabled = false;
                }
            }
            else
            {
                // On the stat screen the buttons buy items, so their state depends on gold and the
                // five-item cap instead.
                CheckItemPrices();
            }

            // Labels show the loaded counts in both scenes.
            LifeVial_Lbl.text = LifeVial.ToString();
            TeleTalism_Lbl.text = TeleTalism.ToString();
            GlidedScope_Lbl.text = GlidedScope.ToString();
            JadeStone_Lbl.text = JadeStone.ToString();


        }
    }

    /// <summary>
    /// Item counts are saved here, but LoadData reads them back only inside its button-wiring
    /// block.
    /// </summary>
    public void SaveData()
    {
        PlayerPrefs.SetInt(name + "LifeVial", LifeVial);
        PlayerPrefs.SetInt(name + "JadeStone", JadeStone);
        PlayerPrefs.SetInt(name + "GlidedScope", GlidedScope);
        PlayerPrefs.SetInt(name + "TeleTalism", TeleTalism);
        PlayerPrefs.SetFloat(name + "Damage", Damage);
        PlayerPrefs.SetFloat(name + "Defense", Defense);
        PlayerPrefs.SetFloat(name + "Evasion", Evasion);
        PlayerPrefs.SetFloat(name + "Recovery", Recovery);
        PlayerPrefs.SetFloat(name + "Block", Block);
        PlayerPrefs.SetFloat(name + "CritChance", CritChance);
        PlayerPrefs.SetFloat(name + "CritDamage", CritDamage);
        PlayerPrefs.SetFloat(name + "Hitpoints", Hitpoints);
        PlayerPrefs.SetInt(name + "WeaponLvl", WeaponLvl);
        PlayerPrefs.SetInt(name + "ArmorLvl", ArmorLvl);
        PlayerPrefs.SetInt(name + "AccessoryLvl", AccessoryLvl);

        // The isBlind setting is created as 0 only when it is absent, so an existing choice is
        // kept; GlobalData.isBlind is set to match only in that case.
        if (!PlayerPrefs.HasKey(name + "isBlind"))
        {
            PlayerPrefs.SetInt(name + "isBlind", 0);
            GlobalData.isBlind = 0;
        }

        PlayerPrefs.SetInt(name + "Gold", Gold);

        // Flushes all the values above to storage at once.
        PlayerPrefs.Save();
    }

    public void StartRunning()
    {
        ModelReference.SetBool("isRunning",true);
    }

    public void StopRunning()
    {
        ModelReference.SetBool("isRunning", false);
    }

    public void UpgradeWeapon(int Level)
    {
        // Each level adds the character's increments once, so Ronin with Level 3 gains 6 Damage,
        // 0.03 CritDamage and 0.015 CritChance. Names outside the four cases raise only the level.
        // Only base stats change here; ResetStats carries them into the Computed values.
        for(int x = 0; x < Level; x+=1)
        {
            WeaponLvl += 1;

            switch(name){
                case("Ronin"):
                    Damage += 2;
                    CritDamage += 0.01f;
                    CritChance += 0.005f;
                    break;
                case ("Samurai"):
                    Damage += 2;
                    break;
                case ("Shinobi"):
                    Damage += 1;
                    CritDamage += 0.01f;
                    CritChance += 0.008f;
                    break;
                case ("Kannushi"):
                    Damage += 1.5f;
                    CritDamage += 0.02f;
                    break;
            }
        }

    }

    public void UpgradeArmor(int Level)
    {
        // Uses the same per-level loop as UpgradeWeapon; Samurai with Level 2 gains 10 Hitpoints
        // and 4 Defense.
        for (int x = 0; x < Level; x += 1)
        {
            ArmorLvl += 1;

            switch (name)
            {
                case ("Ronin"):
                    Hitpoints += 3;
                    Defense += 2;
                    Evasion += 0.002f;
                    break;
                case ("Samurai"):
                    Hitpoints += 5;
                    Defense += 2;
                    break;
                case ("Shinobi"):
                    Hitpoints += 3;
                    Defense += 1;
                    Evasion += 0.004f;
                    break;
                case ("Kannushi"):
                    Hitpoints += 4;
                    Defense += 1;
                    Evasion += 0.002f;
                    break;
            }
        }
    }


    public void UpgradeAccessory(int Level)
    {
        // Uses the same per-level loop; Shinobi with Level 4 gains 0.04 CritDamage and 0.024
        // Recovery.
        for (int x = 0; x < Level; x += 1)
        {
            AccessoryLvl += 1;

            switch (name)
            {
                case ("Ronin"):
                    Damage += 1;
                    Recovery += 0.003f;
                    break;
                case ("Samurai"):
                    Hitpoints += 3;
                    Defense += 1;
                    Damage += 2;
                    break;
                case ("Shinobi"):
                    CritDamage += 0.01f;
                    Recovery += 0.006f;
                    break;
                case ("Kannushi"):
                    Recovery += 0.005f;
                    CritDamage += 0.02f;
                    break;
            }
        }
    }

    public string Attack(GameObject Target)
    {
        // The combo count scales the accuracy bonus by a percentage, so a combo of 20 gives 1.2.
        float multiplier = 1 + (float.Parse(BattleScreenMgt.instance.Combo.ToString()) / 100);

        EnemyEntity enemy = Target.GetComponent<EnemyEntity>();
        
        if(enemy != null)
        {
            int rand = Random.Range(0, 100);

            switch (name)
            {
                case ("Kannushi"):
                    // Each of the four character names has its own attack sound; any other name
                    // plays none.
                    Audio_Mgt.instance.PlaySFX("se_attackkyonshi");
                    break;
                case ("Shinobi"):
                    Audio_Mgt.instance.PlaySFX("se_attackshinobi");
                    break;
                case ("Samurai"):
                    Audio_Mgt.instance.PlaySFX("se_attacksamurai");
                    break;
                case ("Ronin"):
                    Audio_Mgt.instance.PlaySFX("se_attackronin");
                    break;
            }     

            // A roll from 0 to 99 that falls below the enemy's block share, for example under 25
            // for 0.25, blocks the attack.
            if (rand - (enemy.ComputedBlock * 100) >= 0)
            {
                rand = Random.Range(0, 100);

                // Weapon level cuts the enemy's evasion by two points per level, scaled by the
                // combo: evasion 0.3, WeaponLvl 5 and a combo of 20 give 30 minus 12, so only
                // rolls 0 to 17 miss.
                if (rand - (enemy.ComputedEvasion * 100 - (WeaponLvl*2) * multiplier) >= 0)
                {

                    if(name == "Kannushi" && ActiveAbl.CurrentDuration > 0)
                    {
                        // A landed Kannushi hit while the active ability is running sets the
                        // ability's duration to -1.
                        ActiveAbl.CurrentDuration = -1;
                    }

                    // Starts from the working damage value, not the base Damage.
                    float Dmg = ComputedDamage;

                    rand = Random.Range(0, 100);

                    bool Crit = false;

                    if (rand < ComputedCritChance * 100)
                    {
                        // A crit multiplies by two plus CritDamage, the same as for enemies.
                        Dmg *= (2 + ComputedCritDamage);
                        Crit = true;
                    }
                    // Defense is always subtracted here, unlike enemy attacks, which may skip it.
                    Dmg -= enemy.ComputedDefense;
                    
                    // Weak hits are floored by a random whole number from 1 to the weapon level.
                    if(Dmg <= WeaponLvl)
                    {
                        // With WeaponLvl 3 and Dmg at -2 after defense, the result is a random 1,
                        // 2 or 3.
                        Dmg = Mathf.Max(Dmg, Random.Range(1, WeaponLvl + 1));
                    }

                    enemy.ComputedHitpoints -= Dmg;

                    // Recovery heals the player by that share of the damage dealt, so 20 damage at
                    // 0.05 recovery heals 1, capped at maximum HP.
                    ComputedHitpoints += (Dmg * ComputedRecovery);

                    ComputedHitpoints = Mathf.Clamp(ComputedHitpoints, 0, Hitpoints);


                    if (Crit)
                    {
                        return Dmg.ToString("0") + "!";
                    }

                    return Dmg.ToString("0");
                }

                return "Evaded";
            }

            return "Blocked";
        }

        return "Error";

    }

    public void ChooseSelection()
    {

    }

    /// <summary>
    /// Outside "StatScreen" one vial is spent and a five-second regen starts; on the stat screen a
    /// vial is bought for 100 gold. Neither branch checks the count or the gold itself, so these
    /// limits rest on the button states.
    /// </summary>
    public void UseLifeVial()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StatScreen")
        {
            LifeVial -= 1;
            LifeVial_Lbl.text = LifeVial.ToString();

            if (LifeVial == 0)
            {
                LifeVialButton.isEnabled = false;
            }

            StartCoroutine(LifeVialRegen());
        }
        else
        {
            LifeVial += 1;
            LifeVial_Lbl.text = LifeVial.ToString();
            Gold -= 100;
            CheckItemPrices();
        }
    }

    public void UseJadeStone()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StatScreen")
        {
            // Nothing is spent unless an enemy is selected.
            if (BattleScreenMgt.instance.CurrentlySelectedEnemy != null)
            {
                JadeStone -= 1;
                JadeStone_Lbl.text = JadeStone.ToString();

                if (JadeStone == 0)
                {
                    JadeStoneButton.isEnabled = false;
                }

                BattleScreenMgt.instance.CurrentlySelectedEnemy.TriggerPlayerAttackJade();
            }
        }
        else
        {
            // Buying works as in UseLifeVial: one more item, 100 gold less, then the button states
            // are refreshed.
            JadeStone += 1;
            JadeStone_Lbl.text = JadeStone.ToString();
            Gold -= 100;
            CheckItemPrices();
        }

    }

    public void UseGlidedStone()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StatScreen")
        {
            if (BattleScreenMgt.instance.CurrentlySelectedEnemy != null)
            {

                GlidedScope -= 1;
                GlidedScope_Lbl.text = GlidedScope.ToString();

                if (GlidedScope == 0)
                {
                    GlideScopeButton.isEnabled = false;
                }

                BattleScreenMgt.instance.CurrentlySelectedEnemy.ResetChoices(true);
                // Uses the first entry of CurrentKanjiGroup, so that group must not be empty.
                BattleScreenMgt.instance.CurrentlySelectedEnemy.AssignKanji(KanjiLibrary.instance.CurrentKanjiGroup[0].Kanji);

                BattleScreenMgt.instance.CurrentlySelectedEnemy.HideUIComponent();
            }
        }
        else{
            GlidedScope += 1;
            GlidedScope_Lbl.text = GlidedScope.ToString();
            Gold -= 100;
            CheckItemPrices();
        }

    }

    public void UseTeleTalism()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StatScreen")
        {
            TeleTalism -= 1;
            TeleTalism_Lbl.text = TeleTalism.ToString();

            if (TeleTalism == 0)
            {
                TeleTalismButton.isEnabled = false;
            }

            // Escaping costs a quarter of current HP, so 80 becomes 60, before the encounter is
            // cleared.
            ComputedHitpoints = ComputedHitpoints - (ComputedHitpoints * 0.25f);

            BattleScreenMgt.instance.ClearEncounter();
        }
        else
        {
            TeleTalism += 1;
            TeleTalism_Lbl.text = TeleTalism.ToString();
            Gold -= 100;
            CheckItemPrices();
        }
    }

    IEnumerator LifeVialRegen()
    {
        // Heals 20 HP per second for 5 seconds, about 100 HP. BattleScreenMgt.Update caps it at
        // maximum HP every frame; game over stops it early.
        float Duration = 5;

        while (Duration > 0)
        {
            // The heal is scaled by frame time, so the total follows seconds rather than frames.
            ComputedHitpoints += (20* Time.deltaTime);
            Duration -= Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);

            if (BattleScreenMgt.instance.isGameOver)
            {
                break;
            }
        }

    }

    /// <summary>
    /// A button can buy only with at least 100 gold and a count other than 5: with 150 gold and 4
    /// vials the vial button is enabled, and after one purchase, at 50 gold and 5 vials, it is
    /// disabled.
    /// </summary>
    public void CheckItemPrices()
    {
        if(Gold < 100 || LifeVial == 5)
        {
            LifeVialButton.isEnabled = false;
        }
        else
        {
            LifeVialButton.isEnabled = true;
        }

        if (Gold < 100 || JadeStone == 5)
        {
            JadeStoneButton.isEnabled = false;
        }
        else
        {
            JadeStoneButton.isEnabled = true;
        }

        if (Gold < 100 || GlidedScope == 5)
        {
            GlideScopeButton.isEnabled = false;

        }
        else
        {
            GlideScopeButton.isEnabled = true;
        }

        if (Gold < 100 || TeleTalism == 5)
        {
            TeleTalismButton.isEnabled = false;

        }
        else
        {
            TeleTalismButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Copies the base stats into their Computed values; pass false to keep the current HP while
    /// the other stats return to base.
    /// </summary>
    public void ResetStats(bool HPToo = true)
    {
        ComputedBlock = Block;
        ComputedCritChance = CritChance;
        ComputedCritDamage = CritDamage;
        ComputedDamage = Damage;
        ComputedDefense = Defense;
        ComputedEvasion = Evasion;
        if (HPToo)
        {
            ComputedHitpoints = Hitpoints;
        }
        ComputedRecovery = Recovery;
    }
}
