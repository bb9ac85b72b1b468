/*
 * Holds the eight combat stats a unit is configured with, plus a Computed copy of each that combat
 * reads and changes, so damage and buffs never alter the configured values. Start copies the base
 * values into the Computed ones once. Update then recomputes HPPercentile every frame as remaining
 * over maximum HP, so 30 of 120 gives 0.25. RecordStats and ApplyStats move the base values into
 * and out of a StatsData.
 */
using UnityEngine;

public class BaseEntity : MonoBehaviour {

    [Header("Unit Stats")]
    public float Block;
    public float CritChance;
    public float CritDamage;
    public float Damage;
    public float Defense;
    public float Evasion;
    public float Hitpoints;
    public float Recovery;
    public int Gold;

    [HideInInspector]
    public float HPPercentile;

    [HideInInspector]
    public float ComputedBlock;
    [HideInInspector]
    public float ComputedCritChance;
    [HideInInspector]
    public float ComputedCritDamage;
    [HideInInspector]
    public float ComputedDamage;
    [HideInInspector]
    public float ComputedDefense;
    [HideInInspector]
    public float ComputedEvasion;
    [HideInInspector]
    public float ComputedHitpoints;
    [HideInInspector]
    public float ComputedRecovery;

    public virtual void Start()
    {
        ComputedBlock = Block;
        ComputedCritChance = CritChance;
        ComputedCritDamage = CritDamage;
        ComputedDamage = Damage;
        ComputedDefense = Defense;
        ComputedEvasion = Evasion;
        ComputedHitpoints = Hitpoints;
        ComputedRecovery = Recovery;
    }

    public virtual void Update()
    {
        HPPercentile = ComputedHitpoints / Hitpoints;
    }

    /// <summary>
    /// Store the stats values to a StatsData object for transfer and use
    /// </summary>
    /// <returns></returns>
    public StatsData RecordStats()
    {
        // Copies only the eight base floats; Gold and the Computed values are not recorded.
        StatsData SD = new StatsData();

        SD.Block = Block;
        SD.CritChance = CritChance;
        SD.CritDamage = CritDamage;
        SD.Damage = Damage;
        SD.Defense = Defense;
        SD.Evasion = Evasion;
        SD.Hitpoints = Hitpoints;
        SD.Recovery = Recovery;

        return SD;
    }

    /// <summary>
    /// Override this entities current stats with that of provided StatsData object's values
    /// </summary>
    public void ApplyStats(StatsData stats)
    {
        // Only base values change here; the Computed values keep their old numbers until Start
        // runs again or a subclass copies them, as PlayerEntity.ResetStats does.
        Block = stats.Block;
        CritChance = stats.CritChance;
        CritDamage = stats.CritDamage;
        Damage = stats.Damage;
        Defense = stats.Defense;
        Evasion = stats.Evasion;
        Hitpoints = stats.Hitpoints;
        Recovery = stats.Recovery;
    }
}
