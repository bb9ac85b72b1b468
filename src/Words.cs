/*
 * Serializable data types for words, kanji and romaji entries. WordData.FilterKanjis fills Kanjis
 * by looking up each character of TheWord in KanjiLibrary.instance. KanjiData holds reading and
 * meaning text and turns it into lists, choosing the reading field by StageConfig.ReadingOpt, and
 * it can convert readings to romaji through the same library for comparison.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class WordData
{
    public string TheWord;
    public string WordReading;
    public string WordMeaning;    
    public KanjiData[] Kanjis;

    public void FilterKanjis()
    {
        // Characters for which the library returns null, or a KanjiData with an empty Kanji, are
        // skipped. Kanjis keeps first-appearance order, so 日本日 gives 日 then 本 when both are found.
        System.Collections.ArrayList kanjisInWord = new System.Collections.ArrayList();
        for (int ctr = 0; ctr < TheWord.Length; ctr++)
        {
            KanjiData k = KanjiLibrary.instance.GetKanji(TheWord[ctr].ToString());
            if (k != null && k.Kanji != string.Empty)
            {
                bool alreadyAdded = false;
                if (kanjisInWord.Count > 0)
                {
                    foreach (KanjiData existingKanji in kanjisInWord)
                    {
                        if (existingKanji.Kanji == k.Kanji)
                        {
                            alreadyAdded = true;
                            break;
                        }
                    }
                }

                // A kanji is added only the first time the word shows it.
                if (!alreadyAdded)
                {
                    kanjisInWord.Add(k);
                }
            }
        }
        Kanjis = kanjisInWord.Cast<KanjiData>().ToArray();
    }
}

[Serializable]
public class KanjiData
{
    public string Kanji;
    public string Reading;
    public string Meaning;
    public string OnyomiReading;
    public string KunyomiReading;
    public string Concise;
    public string Nouns;
    public string Verbs;
    public string Adjectives;
    public string Extras;
    public int KanjiLvl;

    /// <summary>
    /// Only the four given values are set here. The reading and word-list fields start empty, and
    /// Concise is not assigned, so it stays null.
    /// </summary>
    public KanjiData(string k, string r, string m, int klvl)
    {
        this.Kanji = k;
        this.Reading = r;
        this.Meaning = m;
        this.KanjiLvl = klvl;

        this.OnyomiReading = String.Empty;
        this.KunyomiReading = String.Empty;
        this.Nouns = String.Empty;
        this.Verbs = String.Empty;
        this.Adjectives = String.Empty;
        this.Extras = String.Empty;
    }

    /// <summary>
    /// this.Meaning is a string, with meaning separated by semicolons.
    /// </summary>
    public List<string> ConvertedMeaning
    {
        get
        {
            List<string> toReturn = new List<string>();
            // Parts are trimmed and blanks are dropped, so sun; day; yields sun and day.
            string[] meanings = this.Meaning.Split(';');
            foreach (string m in meanings)
            {
                toReturn.Add(m.Trim());
            }
            toReturn.RemoveAll(u => u == string.Empty);
            return toReturn;
        }
    }

    /// <summary>
    /// this.Reading is a string, with reading separated by dots.
    /// </summary>
    public List<string> ConvertedReading
    {
        get
        {
            List<string> toReturn = new List<string>();

            // Reading is the default source. ReadingOpt 1 switches to OnyomiReading and 2 to
            // KunyomiReading, and any other value keeps Reading. Parts split on the middle dot are
            // trimmed, and blanks are removed.
            string[] readings = this.Reading.Split('・');
            if (StageConfig.ReadingOpt == 1)
            {
                readings = this.OnyomiReading.Split('・');
            }
            else if (StageConfig.ReadingOpt == 2)
            {
                readings = this.KunyomiReading.Split('・');
            }            

            foreach (string r in readings)
            {
                toReturn.Add(r.Trim());
            }
            toReturn.RemoveAll(u => u == string.Empty);

            return toReturn;
        }
    }

    public List<string> ConvertedReadingForComparison
    {
        get
        {
            List<string> toReturn = new List<string>();

            string[] readings = this.Reading.Split('・');
            if (StageConfig.ReadingOpt == 1)
            {
                readings = this.OnyomiReading.Split('・');
            }
            else if (StageConfig.ReadingOpt == 2)
            {
                readings = this.KunyomiReading.Split('・');
            }

            foreach (string r in readings)
            {
                // Hyphens and dots are stripped before ConvertToRomaji. The empty check runs on
                // the converted text, so it drops whatever the conversion returns as empty.
                toReturn.Add(KanjiLibrary.instance.ConvertToRomaji(r.Replace("-", string.Empty).Replace(".", string.Empty).Trim()));
            }
            toReturn.RemoveAll(u => u == string.Empty);

            return toReturn;
        }
    }
}

/// <summary>
/// Plain holder that links one romaji spelling to its hiragana and katakana forms.
/// </summary>
[Serializable]
public class RomajiData
{
    public string Romaji;
    public string Hiragana;
    public string Katakana;

    public RomajiData(string r, string h, string k)
    {
        this.Romaji = r;
        this.Hiragana = h;
        this.Katakana = k;
    }
}
