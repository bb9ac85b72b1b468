/*
 * Serializable stage description holding a name, a boss, the enemies to spawn and kanji strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StageData {

    [Header("Stage Statistics")]
    public string StageName;
    public EnemyEntity BossEntity;
    public List<EnemyEntity> EnemyToSpawn = new List<EnemyEntity>();
    public List<string> KanjiList = new List<string>();

}
