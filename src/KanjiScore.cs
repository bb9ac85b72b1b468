/*
 * Records a per-kanji value in PlayerPrefs under a string key chosen from the current StageConfig
 * mode and the kanji's level. SaveToPlayerPrefs does nothing unless StageConfig.KanjiMode is on.
 * It builds the key, then does one of three things: rewrites the five digits that follow the kanji
 * in the stored string, appends a new entry, or creates the string. The stored value is a
 * comma-separated list of entries, each the kanji followed by exactly five digits.
 */
using UnityEngine;
using System;
using System.Linq;

public class KanjiScore
{
    public string Kanji;
    public int KLevel;
    public int Score;
    public int SScore;
    public int RScore;
    public int ROScore;
    public int RKScore;

    public void SaveToPlayerPrefs()
    {
        if (StageConfig.KanjiMode)
        {            
            // In reading mode, the key gets the suffix R, RO or RK for ReadingOpt 3, 1 or 2, and
            // no suffix for any other value. Otherwise the suffix S is added only when
            // StageConfig.multi is off. KLevel is appended afterwards, so ReadingOpt 1 at level 3
            // gives PlayerKanjisRO3.
            string key = "PlayerKanjis";
            if (StageConfig.KanjiReading)
            {
                if (StageConfig.ReadingOpt == 3)
                {
                    key += "R";
                }
                else if (StageConfig.ReadingOpt == 1)
                {
                    key += "RO";
                }
                else if (StageConfig.ReadingOpt == 2)
                {
                    key += "RK";
                }
            }
            else
            {
                if (!StageConfig.multi)
                {
                    key += "S";
                }
            }

            if (PlayerPrefs.HasKey(key + KLevel))
            {
                string klevelEntry = PlayerPrefs.GetString(key + KLevel);
                if (klevelEntry.Contains(Kanji))
                {                    
                    // The old value is read as the five characters right after the first character
                    // of Kanji, so an entry such as 日00012 yields 00012.
                    int iKanjiEntry = klevelEntry.IndexOf(Kanji.ToCharArray()[0]);
                    string scoreFromEntry = klevelEntry.Substring(iKanjiEntry + 1, 5);
                    string newScoreEntry = string.Empty;
                    if (!StageConfig.KanjiReading)
                    {
                        if (StageConfig.multi)
                        {
                            // Left-pads the score with zeros to five digits, matching the fixed
                            // width read above; for example, 42 becomes 00042. The same padding is
                            // repeated for each mode below.
                            for (int ctr = Score.ToString().Length; ctr < 5; ctr++)
                            {
                                newScoreEntry += "0";
                            }
                            newScoreEntry += Score.ToString();
                        }
                        else
                        {
                            for (int ctr = SScore.ToString().Length; ctr < 5; ctr++)
                            {
                                newScoreEntry += "0";
                            }
                            newScoreEntry += SScore.ToString();
                        }
                    }
                    else
                    {
                        if (StageConfig.ReadingOpt == 3)
                        {
                            for (int ctr = RScore.ToString().Length; ctr < 5; ctr++)
                            {
                                newScoreEntry += "0";
                            }
                            newScoreEntry += RScore.ToString();
                        }
                        else if (StageConfig.ReadingOpt == 1)
                        {
                            for (int ctr = ROScore.ToString().Length; ctr < 5; ctr++)
                            {
                                newScoreEntry += "0";
                            }
                            newScoreEntry += ROScore.ToString();
                        }
                        else if (StageConfig.ReadingOpt == 2)
                        {
                            for (int ctr = RKScore.ToString().Length; ctr < 5; ctr++)
                            {
                                newScoreEntry += "0";
                            }
                            newScoreEntry += RKScore.ToString();
                        }
                    }

                    // Matching on the kanji together with its old digits limits the replacement to
                    // this entry, not other entries that share the same digits.
                    klevelEntry = klevelEntry.Replace(Kanji + scoreFromEntry, Kanji + newScoreEntry);
                }
                else
                {
                    // A kanji not yet listed under this key is appended with the starting digits
                    // 00001 rather than the current score.
                    klevelEntry += "," + Kanji + "00001";
                }

                PlayerPrefs.SetString(key + KLevel, klevelEntry);
            }
            else
            {
                PlayerPrefs.SetString(key + KLevel, Kanji + "00001");
            }
        }
    }
}
