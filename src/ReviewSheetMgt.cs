/*
 * Builds a group of five kanji in KanjiLibrary.instance.CurrentKanjiGroup for the next encounter
 * and, when review is enabled, writes a study sheet for that group into ReviewLabel. In kanji mode
 * the active kanji list is first checked against the player's saved scores, counting mastered
 * kanji and collecting the others. Once nearly all are mastered, up to two unmastered kanji go to
 * the front of the group. The remaining places are filled with draws from GetKanji, and repeated
 * kanji are skipped. hideThis closes the sheet and asks the battle screen to start the encounter.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class ReviewSheetMgt : MonoBehaviour {

    public UILabel ReviewLabel;
    public bool isReviewMode = false;

    void Awake() {

    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void hideThis() {
        this.gameObject.SetActive(false);
        
        BattleScreenMgt.instance.InitiateEncounter();
    }

    public void PopulateKatakana() {
    }

    public void PopulateHiragana() {

    }

    public void PopulateNewBatch() {
        // The group is emptied first so kanji from the previous batch neither carry over nor block
        // the duplicate checks below.
        KanjiLibrary.instance.CurrentKanjiGroup.Clear();
        int max = 4;
        string csv_kanji = string.Empty;
        if (StageConfig.KanjiMode)
        {
            int ctr = 0;
            //
            // Check first if the activated kanji have reached level 5
            // Then adds up to two unmastered kanji to the encounter
            //
            if (!StageConfig.KanjiReading)
            {
                if (StageConfig.multi)
                {
                    foreach (KanjiData knj in KanjiLibrary.instance.ActiveJLPT)
                    {
                        if (GlobalData.KanjiScores.Exists(u => u.Kanji == knj.Kanji && u.Score >= 5))
                        {
                            ctr++;
                        }
                        else
                        {
                            csv_kanji += knj.Kanji;
                        }
                    }
                }
                else
                {
                    foreach (KanjiData knj in KanjiLibrary.instance.ActiveJLPT)
                    {
                        if (GlobalData.KanjiScores.Exists(u => u.Kanji == knj.Kanji && u.SScore >= 5))
                        {
                            ctr++;
                        }
                        else
                        {
                            csv_kanji += knj.Kanji;
                        }
                    }
                }
            }
            else
            {
                if (StageConfig.ReadingOpt == 3)
                {
                    foreach (KanjiData knj in KanjiLibrary.instance.ActiveJLPT)
                    {
                        if (GlobalData.KanjiScores.Exists(u => u.Kanji == knj.Kanji && u.RScore >= 5))
                        {
                            ctr++;
                        }
                        else
                        {
                            csv_kanji += knj.Kanji;
                        }
                    }
                }
                else if (StageConfig.ReadingOpt == 1)
                {
                    foreach (KanjiData knj in KanjiLibrary.instance.ActiveJLPT)
                    {
                        if (GlobalData.KanjiScores.Exists(u => u.Kanji == knj.Kanji && u.ROScore >= 5))
                        {
                            ctr++;
                        }
                        else
                        {
                            csv_kanji += knj.Kanji;
                        }
                    }
                }
                else if (StageConfig.ReadingOpt == 2)
                {
                    foreach (KanjiData knj in KanjiLibrary.instance.ActiveJLPT)
                    {
                        if (GlobalData.KanjiScores.Exists(u => u.Kanji == knj.Kanji && u.RKScore >= 5))
                        {
                            ctr++;
                        }
                        else
                        {
                            csv_kanji += knj.Kanji;
                        }
                    }
                }
                
            }

            // With 20 active kanji the threshold is 18, so 18 mastered kanji are enough to bring
            // unmastered ones forward.
            if (ctr >= KanjiLibrary.instance.ActiveJLPT.Length * .9f)
            {
                // The first two unmastered kanji are taken in ActiveJLPT order, and each character
                // of csv_kanji is looked up on its own.
                for(int i = 0; i < Mathf.Min(csv_kanji.Length, 2); i++)
                {
                    KanjiData chosen;
                    chosen = KanjiLibrary.instance.GetKanji(csv_kanji[i].ToString());
                    KanjiLibrary.instance.CurrentKanjiGroup.Add(chosen);
                }
            }
        }

        // Filling runs from the current count up to index 4, so the group always ends with five
        // kanji; with two added above, this loop adds three.
        for (int i = KanjiLibrary.instance.CurrentKanjiGroup.Count; i <= max; i++) {

            KanjiData GeneratedKanji = KanjiLibrary.instance.GetKanji(String.Empty);
            bool add = false;

            if (StageConfig.KanjiMode)
            {
                // The flag is set only when the drawn kanji is one of the unmastered ones and is
                // not yet in the group.
                for (int j = 0; j < csv_kanji.Length; j++)
                {
                    if (GeneratedKanji.Kanji == csv_kanji[j].ToString() && !KanjiLibrary.instance.CurrentKanjiGroup.Exists(u => u.Kanji == GeneratedKanji.Kanji))
                    {
                        add = true;
                    }
                }
            }

            if (!add)
            {
                // A kanji already in the group is drawn again, so the group never holds a kanji
                // twice; the loop ends only when GetKanji returns one not yet chosen.
                while (KanjiLibrary.instance.CurrentKanjiGroup.Exists(u => u.Kanji == GeneratedKanji.Kanji))
                {
                    GeneratedKanji = KanjiLibrary.instance.GetKanji(String.Empty);
                }
            }

            KanjiLibrary.instance.CurrentKanjiGroup.Add(GeneratedKanji);
        }

        // ReviewOpt 0 leaves the sheet untouched. In kanji mode 2 shows meanings only, 1 shows
        // readings only and 3 shows both.
        if (StageConfig.ReviewOpt > 0) {
            ReviewLabel.text = string.Empty;
            string ArrangedData = string.Empty;
            foreach (KanjiData knj in KanjiLibrary.instance.CurrentKanjiGroup)
            {
                // Each entry starts with the kanji and opens a small-text span that is closed once
                // its meanings and readings are written.
                ArrangedData += knj.Kanji+" : [sub]";
                if (StageConfig.KanjiMode)
                {
                    //
                    // Kanji Mode.
                    //
                    List<string> CSV_Stuff = new List<string>();
                    if (StageConfig.ReviewOpt == 3 || StageConfig.ReviewOpt == 2)
                    {
                        // With no concise text the full Meaning string is shown instead.
                        if (!String.IsNullOrEmpty(knj.Concise))
                        {
                            //
                            // Concise Data
                            //
                            if (StageConfig.multi)
                            {
                                //
                                // Multiple data detected
                                //
                                string[] splitter = knj.Concise.Split(';');

                                //
                                // Separate CSV's into array. for exclusive search
                                //
                                foreach (string data in splitter)
                                {
                                    CSV_Stuff.Add(data.Trim());
                                }

                                //
                                // NOW, we gotta search for the meaning inside the category of kanji type
                                // in act, loop through the meaning and search existense on the csv of every
                                // kanji word type
                                //
                                int WordsStart = ArrangedData.Length;
                                // Words are written in Meaning order. For each word, each
                                // non-empty category (nouns, verbs, adjectives, extras) adds its
                                // colour tag, any entry equal to that word, and a closing [-],
                                // even when nothing matched. For example, a noun "sun" that is
                                // also in Concise becomes "[/sub][b]sun[/b][sub]; " inside the
                                // noun colour, and a noun not in Concise is written plain.
                                foreach (string word in knj.Meaning.Split(';'))
                                {
                                    string inject_data = word.Trim();
                                    
                                    if (!String.IsNullOrEmpty(knj.Nouns)) {
                                        ArrangedData += "[ffffaa]";
                                        foreach (string noun in knj.Nouns.Split(';'))
                                        {
                                            if (noun.Trim() == inject_data) {
                                                if (CSV_Stuff.Contains(noun.Trim()))
                                                    ArrangedData += "[/sub][b]" + noun.Trim() + "[/b][sub]; ";
                                                else
                                                    ArrangedData += noun.Trim() + "; ";
                                            }
                                        }
                                        ArrangedData += "[-]";
                                    }

                                    if(!String.IsNullOrEmpty(knj.Verbs)){
                                        ArrangedData += "[ffaaaa]";
                                        foreach(string verb in knj.Verbs.Split(';'))
                                        {
                                            if(verb.Trim() == inject_data) {
                                                if (CSV_Stuff.Contains(verb.Trim()))
                                                    ArrangedData += "[/sub][b]" + verb.Trim() + "[/b][sub]; ";
                                                else
                                                    ArrangedData += verb.Trim() + "; ";
                                            }
                                        }
                                        ArrangedData += "[-]";
                                    }

                                    if (!String.IsNullOrEmpty(knj.Adjectives))
                                    {
                                        ArrangedData += "[aaffff]";
                                        foreach (string adj in knj.Adjectives.Split(';'))
                                        {
                                            if (adj.Trim() == inject_data)
                                            {
                                                if (CSV_Stuff.Contains(adj.Trim()))
                                                    ArrangedData += "[/sub][b]" + adj.Trim() + "[/b][sub]; ";
                                                else
                                                    ArrangedData += adj.Trim() + "; ";
                                            }
                                        }
                                        ArrangedData += "[-]";
                                    }

                                    if (!String.IsNullOrEmpty(knj.Extras))
                                    {
                                        ArrangedData += "[ff80ff]";
                                        foreach (string extra in knj.Extras.Split(';'))
                                        {
                                            if (extra.Trim() == inject_data)
                                            {
                                                if (CSV_Stuff.Contains(extra.Trim()))
                                                    ArrangedData += "[/sub][b]" + extra.Trim() + "[/b][sub]; ";
                                                else
                                                    ArrangedData += extra.Trim() + "; ";
                                            }
                                        }
                                        ArrangedData += "[-]";
                                    }
                                }

                                // Drops the separator after the final word written for this
                                // kanji, if any word was written.
                                if (ArrangedData.LastIndexOf(';') >= WordsStart)
                                    ArrangedData = ArrangedData.Remove(ArrangedData.LastIndexOf(';'), 1);
                                
                            }else
                                ArrangedData += knj.Concise;
                        }
                        else {
                            ArrangedData += knj.Meaning;
                        }
                        ArrangedData += "[-]";
                    }

                    // Option 3 puts the readings on their own line under the meanings.
                    if (StageConfig.ReviewOpt == 3)
                        ArrangedData += "\n";

                    if (StageConfig.ReviewOpt == 3 || StageConfig.ReviewOpt == 1)
                    {
                        // ReadingOpt 1 uses the on readings, 2 the kun readings, and any other
                        // value the combined Reading field.
                        string[] chuse = knj.Reading.Split('・');
                        if (StageConfig.ReadingOpt == 1)
                            chuse = knj.OnyomiReading.Split('・');
                        else if (StageConfig.ReadingOpt == 2)
                            chuse = knj.KunyomiReading.Split('・');
                        foreach (string reading in chuse)
                        {
                            
                            string inj = reading.Trim();
                            // In blind mode the reading is shown as stored; otherwise it is
                            // converted to romaji.
                            if (!BattleScreenMgt.instance.isBlind)
                            {
                                inj = KanjiLibrary.instance.ConvertToRomaji(reading);
                            }
                            else {
                                inj = reading;
                            }
                            // The entry equal to the final reading is written without a trailing
                            // comma.
                            if (reading == chuse.Last())
                            {
                                ArrangedData += inj; break;
                            }
                            else {
                                ArrangedData += inj + ", ";
                            }
                        }
                    }
                    ArrangedData += "[/sub]";
                }
                else {
                    // Outside kanji mode only the raw reading is shown, after a dash.
                    ArrangedData += " - [sub]" + knj.Reading + "[/sub]";
                }

                // Entries are separated by a blank line, and none is added after the last one.
                if (knj != KanjiLibrary.instance.CurrentKanjiGroup.Last())
                    ArrangedData += "\r\n\r\n";
            }
            // Any dot separators still in the text, such as in raw readings, become commas.
            ReviewLabel.text = ArrangedData.Trim().Replace('・', ',');
        }
    }

}
