/*
 * Builds the battle screen's status text in JLPTScorer. For kanji stages it shows the mode, then a
 * percentage of the active JLPT set that has reached a score of 5. Kana stages show the kana point
 * total instead. Gold, combo and a boss countdown from BattleScreenMgt follow. Start picks the
 * countdown length (calcu) from the selected level, so the countdown is only meaningful once Start
 * has run; Awake publishes the instance other scripts use to call UpdateJLPTProgress.
 */
using UnityEngine;

public class BattleUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no check, so the last BattleUI to wake becomes the shared instance.
    /// </summary>
    public static BattleUI instance;
    public UISprite HPBar1;
    public UISprite HPBar2;
    public UISprite HPBar3;
    public UISprite PlayerHPBar;
    public UILabel HPVal1;
    public UILabel HPVal2;
    public UILabel HPVal3;
    public UILabel PlayerHPVal;
    public UILabel JLPTScorer;
    /// <summary>
    /// Number of turns before the boss appears, used by the countdown in UpdateJLPTProgress.
    /// </summary>
    public int calcu;

    void Awake()
    {
        instance = this;
    }

	void Start () {
        // Levels 5 and 4 give 15 turns, 3 and 2 give 20, and 1 gives 25; any other level falls to
        // default and leaves calcu at the value it already holds.
        switch (GlobalData.SelectedLevel)
        {
            case 5:
            case 4:
                calcu = 15;
                break;
            case 3:
            case 2:
                calcu = 20;
                break;
            case 1:
                calcu = 25;
                break;
            default:
                break;
        }
	}
	
    public void UpdateJLPTProgress()
    {
        float scorer = 0f;
        string score = string.Empty;
        // Each kanji in the active set adds at most 1, because Exists only asks whether any
        // matching score entry reaches 5, so duplicate entries never count twice.
        foreach (KanjiData myKanji in KanjiLibrary.instance.ActiveJLPT)
        {
            // Meaning drills check Score when multi is set and SScore otherwise; reading drills,
            // and kana mode too, check RScore.
            if (StageConfig.KanjiMode && !StageConfig.KanjiReading)
            {
                if (StageConfig.multi)
                {
                    scorer += GlobalData.KanjiScores.Exists(u => (u.Kanji == myKanji.Kanji) && (u.Score >= 5)) ? 1 : 0;
                }
                else
                {
                    scorer += GlobalData.KanjiScores.Exists(u => (u.Kanji == myKanji.Kanji) && (u.SScore >= 5)) ? 1 : 0;
                }
            }
            else
            {
                scorer += GlobalData.KanjiScores.Exists(u => (u.Kanji == myKanji.Kanji) && (u.RScore >= 5)) ? 1 : 0;
            }
        }
        if (StageConfig.KanjiMode)
        {
            score += "JLPT" + GlobalData.SelectedLevel;
        }
        else
        {
            score += "Kana Practice!";
        }
        if (StageConfig.KanjiMode)
        {
            if (!StageConfig.KanjiReading)
            {
                if (StageConfig.multi) { score += " - Meanings (multi)"; }
                else score += " - Meanings (simple)";
            }
            else
            {
                // ReadingOpt 1, 2 and 3 map to onyomi, kunyomi and both; any other value adds no
                // suffix.
                if (StageConfig.ReadingOpt == 3) score += " - Readings"; 
                else if (StageConfig.ReadingOpt == 1) score += " - Onyomi Readings";
                else if (StageConfig.ReadingOpt == 2) score += " - Kunyomi Readings"; 
            }
            score += " | Score : ";
            // Example: 12 of 40 kanji at 5 or more gives 30, shown as "30% (12/40)". With an empty
            // set, 0/0 in float is NaN.
            var percent = scorer / (float)KanjiLibrary.instance.ActiveJLPT.Length * 100f;
            // A fully mastered set is wrapped in an NGUI colour tag, and [-] closes it.
            if (scorer == KanjiLibrary.instance.ActiveJLPT.Length)
            {
                score += "[00ff99]"+ percent.ToString("0") + "% (" + scorer.ToString("0") + "/" + KanjiLibrary.instance.ActiveJLPT.Length + ")[-]";
            }
            else score += percent.ToString("0") + "% (" + scorer.ToString("0") + "/" + KanjiLibrary.instance.ActiveJLPT.Length + ")";
        }
        else
        {
            score += "| Score : ";
            // Kana points fall into colour bands: below 0, 0 to 59, 60 to 99, and 100 or more. For
            // example, 75 gets [ffff99].
            if (GlobalData.KanaScorePool < 0)
                score += "[ff9999]" + GlobalData.KanaScorePool + " points[-]";
            else if (GlobalData.KanaScorePool < 60)
                score += "[ffffff]" + GlobalData.KanaScorePool + " points[-]";
            else if (GlobalData.KanaScorePool < 100)
                score += "[ffff99]" + GlobalData.KanaScorePool + " points[-]";
            else score += "[aaffaa]" + GlobalData.KanaScorePool + " points[-]";
        }
        score +=
            "\nGold : [ffff00]" + BattleScreenMgt.instance.PlayerCharacter.Gold + "[-]"
            + " | Combo : [00ff00]" + BattleScreenMgt.instance.Combo + "[-]";
        // With calcu 15, Tenacity 10 shows "5 turns" and Tenacity 14 shows a yellow "1 turn". At
        // 15 or more nothing is appended.
        if (BattleScreenMgt.instance.Tenacity < calcu - 1)
            score += " | Boss : " + (calcu - BattleScreenMgt.instance.Tenacity) + " turns";
        else if (BattleScreenMgt.instance.Tenacity == calcu - 1)
            score += " | Boss : [ffff00]1 turn[-]";
        JLPTScorer.text = score;
    }

	void Update () {
	}
}
