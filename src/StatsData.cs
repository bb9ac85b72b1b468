/*
 * Plain serializable bundle of eight float character stats with no logic.
 */
using UnityEngine;

[System.Serializable]
public class StatsData
{
	public float Block;
	public float CritChance;
	public float CritDamage;
	public float Damage;
	public float Defense;
	public float Evasion;
	public float Hitpoints;
	public float Recovery;


}
