/*
 * Runs one character ability per GameObject and picks its per-frame effect from the GameObject's
 * exact name. Four passive branches rewrite the parent PlayerEntity's computed stats on every
 * call, and four active branches apply boosted stats only while CurrentDuration counts down.
 * ManualUpdate has to be called from outside each frame, because Update and LateUpdate are empty.
 * ActivateAbility starts the duration and a coroutine that locks the player's active-ability
 * button, plays the particles, resets stats once the duration ends, and unlocks the button when
 * the cooldown runs out. StopAbility zeroes both timers and resets stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ability : MonoBehaviour
{
	/// <summary>
	/// The header says zero cooldown and duration mean a passive, but the code chooses passive or
	/// active behaviour only by GameObject name.
	/// </summary>
	[Header ("Ability Stats - 0 Cooldown and Duration == Passive")]
	public float Cooldown;
	public float Duration;
	public ParticleSystem PSystem;

	/// <summary>
	/// Seconds of active effect left. Only the active update branches count it down, so it falls
	/// only while ManualUpdate is being called.
	/// </summary>
	public float CurrentDuration;
	/// <summary>
	/// Counted down only inside StartCDChecker; reaching zero or below ends that loop.
	/// </summary>
	public float CurrentCooldown;

	private PlayerEntity PEntity;

	// Use this for initialization
	void Start ()
	{
		// The ability must be a child of the PlayerEntity's GameObject; ManualUpdate repeats this
		// lookup if Start has not run yet.
		PEntity = transform.parent.GetComponent<PlayerEntity>();
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void LateUpdate ()
	{
		
	}

	void UpdateRoninPassive()
	{
		// At or below half of base Hitpoints, crit chance and recovery are 1.5 times their base.
		// For example, with Hitpoints 200 and ComputedHitpoints 100 the boost applies; above that
		// both are restored to base.
		if(PEntity.ComputedHitpoints <= (PEntity.Hitpoints * 0.5f))
		{
			PEntity.ComputedCritChance = PEntity.CritChance * 1.5f;
			PEntity.ComputedRecovery = PEntity.Recovery * 1.5f;
		}
		else
		{
			PEntity.ComputedCritChance = PEntity.CritChance;
			PEntity.ComputedRecovery = PEntity.Recovery;
		}
	}

	void UpdateSamuraiPassive()
	{
		// Built from base Block each call, so the +0.1 does not pile up over frames.
		PEntity.ComputedBlock = PEntity.Block + 0.1f;
	}

	void UpdateShinobiPassive()
	{
		if(BattleScreenMgt.instance != null)
		{
			// The combo bonus is capped at twice WeaponLvl. For example, WeaponLvl 3 and Combo 10
			// give Damage + 6, while Combo 4 gives Damage + 4.
			PEntity.ComputedDamage = PEntity.Damage + Mathf.Clamp(BattleScreenMgt.instance.Combo, 0, PEntity.WeaponLvl * 2);
		}
	}

	void UpdateKannushiPassive()
	{
		// Clears the first non-empty label that is not the correct one, and an empty label ends
		// the scan. So once a label is cleared, later calls stop at it: while the label texts stay
		// unchanged, at most one wrong label is removed.
		if(PEntity.HPPercentile <= 0.5f && BattleScreenMgt.instance.CurrentlySelectedEnemy != null)
		{
			foreach(UILabel mL in BattleScreenMgt.instance.CurrentlySelectedEnemy.MeaningLabels)
			{
				if(mL.text != string.Empty)
				{
					if(mL != BattleScreenMgt.instance.CurrentlySelectedEnemy.CorrectLabel)
					{
						mL.text = string.Empty;
						mL.GetComponent<BoxCollider>().enabled = false;
						break;
					}
				}
				else
				{
					break;
				}
			}
		}
	}

	void UpdateRoninActive()
	{
		// Active branches never restore stats themselves; StartCDChecker calls ResetStats once the
		// duration has run out.
		if(CurrentDuration > 0)
		{
			CurrentDuration -= Time.deltaTime;
			PEntity.ComputedDamage = PEntity.Damage * 1.5f;
			// Trades all defense and evasion for 1.5 times damage for the duration.
			PEntity.ComputedDefense = 0;
			PEntity.ComputedEvasion = 0;
		}
	}

	void UpdateSamuraiActive()
	{
		// Also pauses when there is no battle screen or the game is over. Healing is added per
		// call, not scaled by time: with Hitpoints 1000, each call adds 0.05 * 10 = 0.5.
		if(CurrentDuration > 0 && BattleScreenMgt.instance != null && !BattleScreenMgt.instance.isGameOver)
		{
			CurrentDuration -= Time.deltaTime;
			PEntity.ComputedDefense = PEntity.Defense * 3f;
			PEntity.ComputedHitpoints += 0.05f * (PEntity.Hitpoints / 100f);
		}
	}

	void UpdateShinobiActive()
	{
		if(CurrentDuration > 0)
		{
			CurrentDuration -= Time.deltaTime;
			// An evasion of 1 is the full value for the duration, alongside doubled crit chance.
			PEntity.ComputedEvasion = 1f;
			PEntity.ComputedCritChance = PEntity.CritChance * 2f;
		}
	}

	void UpdateKannushiActive()
	{
		if(CurrentDuration > 0)
		{
			CurrentDuration -= Time.deltaTime;
			PEntity.ComputedDamage = PEntity.Damage * 5f;
			// Crit chance is set to a fixed 0.25, whatever the base value.
			PEntity.ComputedCritChance = 0.25f;
			PEntity.ComputedRecovery = PEntity.Recovery + 0.15f;
		}
	}

	public void ManualUpdate()
	{
		if(PEntity == null)
		{
			PEntity = transform.parent.GetComponent<PlayerEntity>();
		}

		// Names must match exactly; any other name makes this call do nothing.
		switch(gameObject.name)
		{
		case "Ronin Passive":
			UpdateRoninPassive();
			break;
		case "Samurai Passive":
			UpdateSamuraiPassive();
			break;
		case "Shinobi Passive":
			UpdateShinobiPassive();
			break;
		case "Kannushi Passive":
			UpdateKannushiPassive();
			break;
		case "Mark of the Berserker":
			UpdateRoninActive();
			break;
		case "Master Parry":
			UpdateSamuraiActive();
			break;
		case "Shadow Form":
			UpdateShinobiActive();
			break;
		case "Purifying Thunder":
			UpdateKannushiActive();
			break;
		}
	}

	public void ActivateAbility()
	{
		// Duration is set before the coroutine starts, so the active branch begins applying on the
		// next ManualUpdate.
		CurrentDuration = Duration;
		StartCoroutine(StartCDChecker());
	}

	IEnumerator StartCDChecker()
	{
		// The sound is chosen by the parent player's name; other names play nothing.
		switch(PEntity.name)
		{
		case "Ronin":
			Audio_Mgt.instance.PlaySFX("se_abilityronin");
			break;
		case "Samurai":
			Audio_Mgt.instance.PlaySFX("se_abilitysamurai");
			break;
		case "Shinobi":
			Audio_Mgt.instance.PlaySFX("se_abilityshinobi");
			break;
		case "Kannushi":
			Audio_Mgt.instance.PlaySFX("se_abilitykyonshi");
			break;
		}

		PEntity.ActiveAbilityButton.isEnabled = false;
		this.PSystem.Play (true);
		// Passing true includes inactive children. The root's startLifetime is copied to every
		// child so the whole effect shares one lifetime.
		ParticleSystem[] PS = this.PSystem.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem P in PS)
		{
			P.startLifetime = this.PSystem.startLifetime;
		}

		CurrentCooldown = Cooldown;

		while(CurrentCooldown > 0)
		{
			CurrentCooldown -= Time.deltaTime;
			// Stop clears isPlaying, so the stat reset runs once when the duration expires, not on
			// every later loop pass.
			if(CurrentDuration <= 0 && PSystem.isPlaying)
			{
				PEntity.ResetStats(false);
				PSystem.Stop();
			}
			// Waits about one frame per pass, and each pass subtracts that frame's deltaTime.
			yield return new WaitForSeconds(Time.deltaTime);
		}

		// The cooldown counts from activation, overlapping the duration, and the button stays
		// locked until it ends.
		PEntity.ActiveAbilityButton.isEnabled = true;
	}

	public void StopAbility()
	{
		PSystem.Stop();
		// Clear removes live particles. Zeroing CurrentCooldown makes a running StartCDChecker
		// leave its loop when it resumes and unlock the button.
		PSystem.Clear();

		CurrentDuration = 0;
		CurrentCooldown = 0;
		
		// PEntity is only assigned in Start or ManualUpdate, so it can still be null here.
		if(PEntity != null)
			PEntity.ResetStats(false);
	}

}
