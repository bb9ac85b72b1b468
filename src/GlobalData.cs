/*
 * Static game state shared by every scene, since nothing here is tied to an object. ResetAll sets
 * the values for a fresh character.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalData {

    public static StatsData PrimaryStats;
    public static string SelectedClass;
    public static List<KanjiScore> KanjiScores = new List<KanjiScore>();
    public static int Level;
    public static int KanjiExp;
    public static int KanaScorePool = 0;
    public static int KanjiExpS;
    public static int KanjiExpR;
    public static int KanjiExpRO;
    public static int KanjiExpRK;
    public static int WeaponLvl;
    public static int ArmorLvl;
    public static int AccessoryLvl;
    public static int isBlind;
    public static int Gold;
    public static int limitx;
    public static int SelectedLevel;

    public static bool isPro;

    /// <summary>
    /// Resets only the stats, levels, experience, gold and selected level. SelectedClass,
    /// KanjiScores, KanaScorePool, isBlind, limitx and isPro keep their values. SelectedLevel 5 is
    /// the value StageSelectMgt gives to stage1.
    /// </summary>
    public static void ResetAll() {
        PrimaryStats = new StatsData();
        Level = 1;
        KanjiExp = 0;
        KanjiExpS = 0;
        KanjiExpR = 0;
        KanjiExpRO = 0;
        KanjiExpRK = 0;
        WeaponLvl = 1;
        ArmorLvl = 1;
        AccessoryLvl = 1;
        Gold = 50;
        SelectedLevel = 5;
    }

}
