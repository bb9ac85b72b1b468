/*
 * An enemy that attacks the player on a timer and dies through a short last-stand sequence. Update
 * counts CurrentAction_Time down each frame while the player has HP and the enemy is not in last
 * stand. When the timer reaches zero, TriggerAttackAnim resets it, rolls Attack, shows the result
 * text and plays the hit animations. KillSelf runs DoLastStand, which stops further attacks and
 * removes the enemy from the battle list after two seconds.
 */
using UnityEngine;
using System.Collections;

public class EnemyEntity : BaseEntity {

    [Header("Enemy Stats")]
    public float Action_Time = 5f;

    public bool isBoss;
    public bool dieAnimPlaying;

    [HideInInspector]
    public EnemyHolder EHolder;
    [HideInInspector]
    public bool isLaststand;
    [HideInInspector]
    public float CurrentAction_Time;

    public string Attack(GameObject Target, bool ignoreDef = false)
    {
        PlayerEntity player = Target.GetComponent<PlayerEntity>();

        if (player != null)
        {
            int rand = Random.Range(0, 100);

            Audio_Mgt.instance.PlaySFX("se_attackmonster");

            // Rolls are whole numbers from 0 to 99, so a block of 0.25 blocks on rolls 0 to 24, a
            // quarter of attacks; the evasion check below uses the same test.
            if (rand - (player.ComputedBlock*100) >= 0)
            {
                rand = Random.Range(0, 100);

                if (rand - (player.ComputedEvasion * 100) >= 0)
                {
                    float Dmg = ComputedDamage;

                    rand = Random.Range(0, 100);

                    bool Crit = false;

                    // A roll below the chance in percent crits, so a chance of 0 never does.
                    if (rand < ComputedCritChance * 100)
                    {
                        // A crit multiplies by two plus CritDamage, so 10 damage with CritDamage
                        // 0.5 becomes 25.
                        Dmg *= (2 + ComputedCritDamage);
                        Crit = true;
                    }

                    if (!ignoreDef)
                    {
                        Dmg -= player.ComputedDefense;
                    }

                    // Only slow enemies, whose Action_Time is above 6, get a floor on weak hits,
                    // scaled by 6 minus CurrentJLPT; with CurrentJLPT 5, a hit under 5 is raised
                    // to a random value between 1 and 5 if that value is larger.
                    if (Action_Time > 6 && Dmg < 5 * (6 - KanjiLibrary.instance.CurrentJLPT))
                    {
                        Dmg = Mathf.Max(Dmg, Random.Range(1 * (6 - KanjiLibrary.instance.CurrentJLPT), 5 * (6 - KanjiLibrary.instance.CurrentJLPT)));
                    }

                    player.ComputedHitpoints -= Dmg;

                    if (isBoss)
                    {
                        // Bosses heal by their recovery share of the damage dealt, kept between 0
                        // and their maximum HP.
                        ComputedHitpoints += (Dmg * ComputedRecovery);
                        ComputedHitpoints = Mathf.Clamp(ComputedHitpoints, 0, Hitpoints);
                    }

                    if(player.ComputedHitpoints <=0)
                    {
                        player.ComputedHitpoints = 0;
                    }

                    if (Crit)
                    {
                        // A trailing exclamation mark marks a crit, and the damage is formatted as
                        // a whole number.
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

    public void KillSelf()
    {
        StartCoroutine(DoLastStand());
        BattleUI.instance.UpdateJLPTProgress();
    }

    public void KillSelfSp()
    {
        // Removes the enemy at once, with no last-stand fade or delay.
        BattleScreenMgt.instance.EnemyCharacters.Remove(this);
        Destroy(gameObject);
    }

    public override void Update()
    {
        base.Update();

        if (BattleScreenMgt.instance.PlayerCharacter.ComputedHitpoints > 0 && !isLaststand)
        {
            if (CurrentAction_Time <= 0)
            {
                StartCoroutine(TriggerAttackAnim());
            }
            else
            {
                CurrentAction_Time -= Time.deltaTime;
            }
        }
    }

    IEnumerator TriggerAttackAnim()
    {
        // Resetting the timer first keeps Update from starting another attack coroutine on the
        // next frame.
        CurrentAction_Time = Action_Time;
        string tmp = string.Empty;
        // Fast enemies, with an Action_Time of 6 or less, ignore the player's defense.
        if (Action_Time <= 6)
        {
            tmp = Attack(BattleScreenMgt.instance.PlayerCharacter.gameObject,true);
        }
        else
        {
            tmp = Attack(BattleScreenMgt.instance.PlayerCharacter.gameObject);
        }

        GameObject.Find("PEntity_Handler").GetComponent<FX_Handler>().Trigger_FX("-"+tmp);
        EHolder.TweenAttackAnim();
        yield return new WaitForSeconds(0.1f);
        EHolder.TweenIdleAnim();

        // The player's isHit flag is set here, and the coroutine then polls each frame until the
        // flag turns false.
        BattleScreenMgt.instance.PlayerCharacter.ModelReference.SetBool("isHit",true);  
        
        while (BattleScreenMgt.instance.PlayerCharacter.ModelReference.GetBool("isHit"))
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

    }

    IEnumerator DoLastStand()
    {
        Audio_Mgt.instance.PlaySFX("se_deathmonster");
        isLaststand = true;
        GetComponent<TweenColor>().PlayForward();
        yield return new WaitForSeconds(2);
        BattleScreenMgt.instance.EnemyCharacters.Remove(this);

        // A defeated boss stays in the scene and opens the retry window instead of being
        // destroyed.
        if (isBoss)
        {
            BattleScreenMgt.instance.RetryWindow.SetActive(true);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
