/*
 * Loads kanji, kana, word and romaji tables from text assets, keeps them as one array per JLPT
 * level, and serves random or looked-up entries to the game through the static instance. Awake
 * sets instance, reads saved scores from PlayerPrefs and builds the romaji table. It then builds
 * either the kanji level tables plus the word list, or the kana table, and selects the matching
 * array through CurrentJLPT. ConvertToRomaji turns kana readings into romaji using RomajiRows.
 * AddKanji and LoadUpScores keep GlobalData.KanjiScores and PlayerPrefs in step, and EncolorBB
 * wraps a meaning in a color tag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class KanjiLibrary : MonoBehaviour
{
	public static KanjiLibrary instance;
	public List<KanjiData> CurrentKanjiGroup = new List<KanjiData>();
	public List<RomajiData> RomajiRows = new List<RomajiData>();
	public Dictionary<string, int> PerStageScore = new Dictionary<string, int>();
	private int jlevel;

	/// <summary>
	/// Each level array is replaced as a whole by populateAllDB; KDB holds the kana set used as
	/// level 0.
	/// </summary>
	public KanjiData[] ActiveJLPT, DB5, DB4, DB3, DB2, DB1, KDB;
	public WordData[] WDB;

	public int JLPT5Score, JLPT4Score, JLPT3Score, JLPT2Score, JLPT1Score;

	/// <summary>
	/// The setter maps 5 to 1 onto DB5 to DB1 and 0 onto KDB. Any other value stores jlevel but
	/// leaves ActiveJLPT unchanged. GetKanji switches on this value, not on ActiveJLPT.
	/// </summary>
	public int CurrentJLPT {
		get { return jlevel; }
		set {
			switch (value)
			{
				case 5:
					ActiveJLPT = DB5;
					break;
				case 4:
					ActiveJLPT = DB4;
					break;
				case 3:
					ActiveJLPT = DB3;
					break;
				case 2:
					ActiveJLPT = DB2;
					break;
				case 1:
					ActiveJLPT = DB1;
					break;
				case 0:
					ActiveJLPT = KDB;
					break;
			}
			jlevel = value;
		}
	}
	public TextAsset JLPT5DB;
	public TextAsset JLPT4DB;
	public TextAsset JLPT3DB;
	public TextAsset JLPT2DB;
	public TextAsset JLPT1DB;
	public TextAsset ROMAJIDB;
	public TextAsset JINMEIYOUDB;
	public TextAsset WORDSDB;

	private void Awake()
	{
		instance = this;
		LoadUpScores();
		InitializeRomajiTable();

		if(StageConfig.KanjiMode)
		{
			InitKanjiGroup();
			// This must come after the tables are built, because the setter copies the array
			// reference that exists at that moment and populateAllDB later assigns new arrays.
			CurrentJLPT = GlobalData.SelectedLevel;
		}
		else
		{
			InitKanaGroup();
			CurrentJLPT = 0;
		}
	}

	void Start ()
	{
	}

	void Update ()
	{
	}

	public void InitKanaGroup()
	{
		// Each row is split on commas and needs at least three columns.
		List<string> KanaDBRows = new List<string>(ROMAJIDB.text.Split('\n'));
		ArrayList Temp = new ArrayList();

		foreach(string KDBR in KanaDBRows)
		{
			string[] DBColumns = KDBR.Split(',');
			KanjiData Kana = null;

			// KanaOpt 1 always takes column 1 with level 0, and KanaOpt 2 always takes column 2
			// with level -1. Any other value picks one of the two per row; EncolorBB later tells
			// them apart by the -1.
			if(StageConfig.KanaOpt == 1)
				Kana = new KanjiData(DBColumns[1], DBColumns[0], DBColumns[0], 0);
			else if(StageConfig.KanaOpt == 2)
				Kana = new KanjiData(DBColumns[2], DBColumns[0], DBColumns[0], -1);
			else
			{
				// The integer Range excludes 100, so it yields 1 to 99; 50 of those 99 values take
				// the first branch.
				if(UnityEngine.Random.Range(1, 100) >= 50)
					Kana = new KanjiData(DBColumns[1], DBColumns[0], DBColumns[0], 0);
				else
					Kana = new KanjiData(DBColumns[2], DBColumns[0], DBColumns[0], -1);
			}
			
			
			Temp.Add(Kana);
		}

		// KDB is rebuilt from scratch on every call.
		KDB = (KanjiData[]) Temp.ToArray(typeof(KanjiData));
	}

	public void InitKanjiGroup()
	{
		populateAllDB(JLPT5DB, 5);
		populateAllDB(JLPT4DB, 4);

		// Non-pro players get no tables for levels 3 to 1, and those scores are zeroed; GetKanji
		// checks isPro before reading those arrays.
		if (GlobalData.isPro)
		{
			populateAllDB(JLPT3DB, 3);
			populateAllDB(JLPT2DB, 2);
			populateAllDB(JLPT1DB, 1);
		}
		else
		{
			JLPT3Score = 0;
			JLPT2Score = 0;
			JLPT1Score = 0;
		}

		//WORDSDB
		string[] rows = WORDSDB.text.Split ('\n');
		// Each row must hold at least three tab-separated columns, read as word, reading and
		// meaning.
		WordData word = new WordData ();
		ArrayList tempWList = new ArrayList ();
		string[] wordCols = null;

		for (int s=0;s<rows.Length;s++) 
		{
			word = new WordData ();
			wordCols = rows [s].Split ('\t');
			word.TheWord = wordCols [0];
			word.WordReading = wordCols [1];
			word.WordMeaning = wordCols [2];
			word.FilterKanjis ();
			tempWList.Add (word);
		}

		WDB = (WordData[])tempWList.ToArray (typeof(WordData));
	}

	/// <summary>
	/// Matches any word containing k as a substring. With several matches, one is chosen at random
	/// (Range excludes Count, so every index is valid); one match returns it, and none returns
	/// null.
	/// </summary>
	public WordData GetWordWithKanji(string k)
	{
		ArrayList tempWList = new ArrayList ();

		foreach (WordData w in WDB) 
		{
			if (w.TheWord.Contains (k)) 
			{
				tempWList.Add (w);
			}
		}

		if (tempWList.Count > 1) 
		{
			return ((WordData[])tempWList.ToArray (typeof(WordData))) [UnityEngine.Random.Range (0, tempWList.Count)];
		}
		else if (tempWList.Count == 1) 
		{
			return ((WordData[])tempWList.ToArray (typeof(WordData))) [0];
		}
		else
			return null;

	}

	public void populateAllDB(TextAsset v, int i)
	{
		// The level's array is nulled first and reassigned only at the end, so it stays null if
		// parsing stops partway.
		switch(i)
		{
		case 5:
			DB5 = null;
			break;
		case 4:
			DB4 = null;
			break;
		case 3:
			DB3 = null;
			break;
		case 2:
			DB2 = null;
			break;
		case 1:
			DB1 = null;
			break;
		}
		
		List<string> jlpt = new List<string> (v.text.Split ('\n'));

		// Level 1 also takes every row of JINMEIYOUDB, parsed the same way.
		if(i == 1)
			jlpt.AddRange(JINMEIYOUDB.text.Split ('\n'));
		

		ArrayList tmp = new ArrayList ();
		foreach (string row in jlpt) {
			string[] js = row.Split ('\t');
			// Rows with up to four columns keep the plain three-field entry. Longer rows are read
			// as onyomi, kunyomi, concise list, then nouns, verbs, adjectives and extras in
			// columns 4 to 7.
			KanjiData k = new KanjiData (js [0], js [1], js [2], i);
			if (js.Length > 4) 
			{
				string newReading = js [1];
				
				// The display reading joins both readings. For example, on "A" and kun "B" give
				// "A・B"; an empty kun leaves just "A".
				if(js[2].Trim() != string.Empty)
					newReading = newReading + "・" + js [2];

				k = new KanjiData (js [0],  newReading, js [3].Trim(), i);
				k.OnyomiReading = js [1];
				k.KunyomiReading = js [2];

				// In reading stages, ReadingOpt 1 drops kanji with no onyomi and ReadingOpt 2
				// drops those with no kunyomi, so they never reach the level array.
				if(StageConfig.KanjiMode && StageConfig.KanjiReading)
				{
					if(StageConfig.ReadingOpt == 1 && k.OnyomiReading == string.Empty)
						continue;
					else if(StageConfig.ReadingOpt == 2 && k.KunyomiReading == string.Empty)
						continue;
				}
				
				k.Concise = js [3].Trim ();
				k.Nouns = js [4].Trim ();
				k.Verbs = js [5].Trim ();
				k.Adjectives = js [6].Trim ();
				k.Extras = js [7].Trim ();

				// Removes one trailing ";" so the split below yields no empty last item. For
				// example, "fire;flame;" becomes "fire;flame".
				if (k.Nouns != string.Empty && k.Nouns.LastIndexOf (";") == k.Nouns.Length - 1) {
					k.Nouns = k.Nouns.Remove (k.Nouns.Length - 1);
				}
				if (k.Verbs != string.Empty && k.Verbs.LastIndexOf (";") == k.Verbs.Length - 1) {
					k.Verbs = k.Verbs.Remove (k.Verbs.Length - 1);
				}
				if (k.Adjectives != string.Empty && k.Adjectives.LastIndexOf (";") == k.Adjectives.Length - 1) {
					k.Adjectives = k.Adjectives.Remove (k.Adjectives.Length - 1);
				}
				if (k.Extras != string.Empty && k.Extras.LastIndexOf (";") == k.Extras.Length - 1) {
					k.Extras = k.Extras.Remove (k.Extras.Length - 1);
				}

				k.Meaning = string.Empty;

				ArrayList tmpMeanings = new ArrayList ();

				if (k.Nouns != string.Empty)
					tmpMeanings.AddRange (k.Nouns.Split (';'));

				if (k.Verbs != string.Empty)
					tmpMeanings.AddRange (k.Verbs.Split (';'));

				if (k.Adjectives != string.Empty)
					tmpMeanings.AddRange (k.Adjectives.Split (';'));

				if (k.Extras != string.Empty)
					tmpMeanings.AddRange (k.Extras.Split (';'));

				// Meaning joins all items in the order nouns, verbs, adjectives, extras. For
				// example, nouns "a;b" and verbs "c" give "a;b;c".
				string[] meaningArray = (string[]) tmpMeanings.ToArray(typeof(string));
				for (int m = 0; m < meaningArray.Length; m++) {
					string j = meaningArray [m];
					// Every meaning but the one in the last place gets a ";" after it.
					if (m != meaningArray.Length - 1)
						k.Meaning += j + ";";
					else
						k.Meaning += j;
				}
			}
			tmp.Add (k);
		}

		// A level number outside 1 to 5 builds the list but stores it nowhere.
		switch(i)
		{
		case 5:
			DB5 = (KanjiData[])tmp.ToArray (typeof(KanjiData));
			break;
		case 4:
			DB4 = (KanjiData[])tmp.ToArray (typeof(KanjiData));
			break;
		case 3:
			DB3 = (KanjiData[])tmp.ToArray (typeof(KanjiData));
			break;
		case 2:
			DB2 = (KanjiData[])tmp.ToArray (typeof(KanjiData));
			break;
		case 1:
			DB1 = (KanjiData[])tmp.ToArray (typeof(KanjiData));
			break;
		}
		
	}

	/// <summary>
	/// With an empty argument, returns a random entry from the level named by CurrentJLPT; levels 3
	/// to 1 return null for non-pro players. Otherwise it looks the character up and returns the
	/// first exact match, or null.
	/// </summary>
	public KanjiData GetKanji (string tmp = "")
	{
		KanjiData k = null;

		if (tmp == string.Empty)
		{
			switch (CurrentJLPT) {
			case 5:
				k = DB5 [UnityEngine.Random.Range (0, DB5.Length)];
				break;
			case 4:
				k = DB4[UnityEngine.Random.Range(0, DB4.Length)];
				break;
			case 3:
				if(GlobalData.isPro)
					k = DB3[UnityEngine.Random.Range(0, DB3.Length)];
				break;
			case 2:
				if(GlobalData.isPro)
					k = DB2[UnityEngine.Random.Range(0, DB2.Length)];
				break;
			case 1:
				if(GlobalData.isPro)
					k = DB1[UnityEngine.Random.Range(0, DB1.Length)];
				break;
			case 0:
				k = KDB[UnityEngine.Random.Range(0, KDB.Length)];
				break;
			}
		}
		else
		{
			// Kanji lookup searches DB5, then DB4, then for pro players DB3, DB2 and DB1, so a
			// kanji listed at several levels resolves to the first of these.
			if(StageConfig.KanjiMode)
			{
				foreach(KanjiData kd in DB5)
				{
					if(kd.Kanji == tmp)
					{
						k = kd;
						break;
					}
				}
				if (k == null) 
				{
					foreach (KanjiData kd in DB4) 
					{
						if (kd.Kanji == tmp) 
						{
							k = kd;
							break;
						}
					}
				}
				if (k == null && GlobalData.isPro) 
				{
					foreach (KanjiData kd in DB3) 
					{
						if (kd.Kanji == tmp) 
						{
							k = kd;
							break;
						}
					}
					if (k == null) 
					{
						foreach (KanjiData kd in DB2) 
						{
							if (kd.Kanji == tmp) 
							{
								k = kd;
								break;
							}
						}
					}
					if (k == null) 
					{
						foreach (KanjiData kd in DB1) 
						{
							if (kd.Kanji == tmp) 
							{
								k = kd;
								break;
							}
						}
					}
				}
			}
			else
			{
				foreach(KanjiData kd in KDB)
				{
					if(kd.Kanji == tmp)
					{
						k = kd;
						break;
					}
				}
			}
		}

		return k;
	}

	//Romaji System
	public void InitializeRomajiTable()
	{
		// Appends one RomajiData per comma-separated row, so calling this twice duplicates every
		// row.
		List<string> RomajiDBRows = new List<string>(ROMAJIDB.text.Split('\n'));

		foreach(string RDBR in RomajiDBRows)
		{
			string[] DBColumns = RDBR.Split(',');
			RomajiData RD = new RomajiData(DBColumns[0], DBColumns[1], DBColumns[2]);
			RomajiRows.Add(RD);
		}
	}

	/// <summary>
	/// First splits the reading into tokens and normalises punctuation, then maps each token
	/// through RomajiRows.
	/// </summary>
	public string ConvertToRomaji(string reading) {
		char[] arr = reading.ToCharArray ();
		ArrayList tmp = new ArrayList ();
		int z = 0;

		//Cleanup
		for(int t=0; t<arr.Length; t++)
		{
			// check for kana doubling
			if(arr[t] == 'っ' || arr[t] == 'ッ')
			{
				// A small tsu becomes a "*" marker that doubles the next romanised token's first
				// letter.
				tmp.Add("*");
				// z always equals the number of tokens, so tmp[z-1] is the last token.
				z++;
			}
			// check for alternative commas
			else if(arr[t] == ';' || arr[t] == '・')
			{
				tmp.Add(", ");
				z++;
			}
			// check for slashes
			else if(arr[t] == '/')
			{
				tmp.Add("/ ");
				z++;
			}
			// check for alternative periods
			else if(arr[t] == '.' || arr[t] == '。' || arr[t] == '．')
			{
				tmp.Add(".");
				z++;
			}
			// check for alternative hyphens
			else if(arr[t] == 'ー' || arr[t] == '－' || arr[t] == '‐' || arr[t] == '―' || arr[t] == '-')
			{
				tmp.Add("-");
				z++;
			}
			else if(arr[t] == '(')
			{
				tmp.Add("(");
				z++;
			}
			else if(arr[t] == ')')
			{
				tmp.Add(")");
				z++;
			}
			else if(arr[t] == 'ゃ' || arr[t] == 'ゅ' || arr[t] == 'ょ' || 
			        arr[t] == 'ャ' || arr[t] == 'ュ' || arr[t] == 'ョ')
			{
				// modify previous
				if(z>0)
					tmp[z-1] = tmp[z-1].ToString()+arr[t];
			}
			else
			{
				// Any other character becomes its own token. A small ya, yu or yo is instead
				// appended to the previous token, so "き" then "ゃ" gives the token "きゃ"; at the
				// start of the string it is dropped.
				tmp.Add(arr[t].ToString());
				z++;
			}
		}

		// Romajiznation
		
		StringBuilder reading_modded = new StringBuilder();
		string tmpString = string.Empty;
		bool isDoubled = false;
		string[] tokens = (string[])tmp.ToArray(typeof(string));

		bool step = false;
		foreach(string pass in tokens)
		{
			step = false;
			tmpString = string.Empty;

			// Hiragana is checked before katakana. A token matching neither, such as ", " or "-",
			// passes through unchanged and does not count as romanised.
			if(RomajiRows.Exists(u=>u.Hiragana == pass))
			{
				tmpString = RomajiRows.Find(u=>u.Hiragana.Contains(pass)).Romaji;
				step = true;
			}
			else if(RomajiRows.Exists(u=>u.Katakana == pass))
			{
				tmpString = RomajiRows.Find(u=>u.Katakana.Contains(pass)).Romaji;
				step = true;
			}
			else
			{
				tmpString = pass;
				step = false;
			}

			// The marker emits nothing. For example, "*" followed by a token that romanises to
			// "ta" gives "tta". The flag stays set across unmatched tokens until a matched one
			// uses it.
			if(pass == "*")
				isDoubled = true;
			else if(!string.IsNullOrEmpty(tmpString))
			{
				if(isDoubled && step)
				{
					isDoubled = false;
					reading_modded.Append(tmpString[0]);
				}

				reading_modded.Append(tmpString);
			}
		}

		return reading_modded.ToString();
	}

	/// <summary>
	/// If several entries match, the loop keeps the last one. An existing kanji gets one point in
	/// the counter for the current mode: Score for multi, SScore for single, and RScore, ROScore or
	/// RKScore for reading options 3, 1 and 2.
	/// </summary>
	public static void AddKanji (string k)  {
		KanjiScore score = null;
		foreach (KanjiScore ks in GlobalData.KanjiScores) {
			if (ks.Kanji == k) {
				score = ks;
			}
		}
		if (score != null) {
			if (!StageConfig.KanjiReading) {
				if (StageConfig.multi)
					score.Score += 1;
				else
					score.SScore += 1;
			}
			else
			{
				if(StageConfig.ReadingOpt == 3)
					score.RScore += 1;
				else if(StageConfig.ReadingOpt == 1)
					score.ROScore += 1;
				else if(StageConfig.ReadingOpt == 2)
					score.RKScore += 1;
			}
		
			score.SaveToPlayerPrefs();
		} else {
			// A first-seen kanji is saved with the current level and a count of 1 in the current
			// mode's counter.
			KanjiScore tmp = new KanjiScore ();
			tmp.Kanji = k;
			tmp.KLevel = KanjiLibrary.instance.CurrentJLPT;
			if (!StageConfig.KanjiReading) {
				tmp.RScore = 0;
				if (StageConfig.multi) {
					tmp.Score = 1;
					tmp.SScore = 0;
				}
				else {
					tmp.Score = 0;
					tmp.SScore = 1;
				}
				
			}
			else
			{
				tmp.SScore = 0;
				tmp.Score = 0;
				if(StageConfig.ReadingOpt == 3)
					tmp.RScore = 1;
				else if(StageConfig.ReadingOpt == 1)
					tmp.ROScore = 1;
				else if(StageConfig.ReadingOpt == 2)
					tmp.RKScore = 1;
			}
			tmp.SaveToPlayerPrefs ();
			GlobalData.KanjiScores.Add (tmp);

			// Experience counters rise only the first time a kanji is scored, never on repeats.
			if (!StageConfig.KanjiReading) {
				if (StageConfig.multi)
					GlobalData.KanjiExp += 1;
				else
					GlobalData.KanjiExpS += 1;
			}
			else
			{
				if(StageConfig.ReadingOpt == 3)
					GlobalData.KanjiExpR += 1;
				else if(StageConfig.ReadingOpt == 1)
					GlobalData.KanjiExpRO += 1;
				else if(StageConfig.ReadingOpt == 2)
					GlobalData.KanjiExpRK += 1;
			}
		}
	}

	/// <summary>
	/// Rebuilds the score list from five key families per level 1 to 5. Each comma-separated item
	/// is one character followed by an integer, such as "日12", which gives score 12; any item
	/// containing "-" gets 0.
	/// </summary>
	public static void LoadUpScores () {
		GlobalData.KanjiScores.Clear ();
		for (int i = 1, count = 5; i <= count; i++) {
			if (PlayerPrefs.HasKey ("PlayerKanjis" + i)) {
				string[] Kanjis = PlayerPrefs.GetString ("PlayerKanjis" + i).Split (',');
				foreach (string k in Kanjis) {
					KanjiScore tmp = new KanjiScore ();
					tmp.Kanji = k [0].ToString();
					tmp.KLevel = i;
					if (!k.Contains ("-"))
						tmp.Score = int.Parse (k.Substring (1));
					else
						tmp.Score = 0;
					// The main list appends; the S and R lists merge into the entry found, so a
					// kanji in several lists keeps one entry.
					GlobalData.KanjiScores.Add (tmp);
				}
			}
			if (PlayerPrefs.HasKey ("PlayerKanjisS" + i)) {
				string[] Kanjis = PlayerPrefs.GetString ("PlayerKanjisS" + i).Split (',');
				foreach (string k in Kanjis) {
					KanjiScore tmp = new KanjiScore ();
					tmp.Kanji = k [0].ToString();
					tmp.KLevel = i;
					if (!k.Contains ("-"))
						tmp.SScore = int.Parse (k.Substring (1));
					else
						tmp.SScore = 0;
					// Merging goes by kanji alone, so a kanji saved under another level merges
					// into the first entry found and keeps that entry's level.
					if(GlobalData.KanjiScores.Exists(u=>u.Kanji == tmp.Kanji))
						GlobalData.KanjiScores.Find(u=>u.Kanji == tmp.Kanji).SScore = tmp.SScore;
					else
						GlobalData.KanjiScores.Add (tmp);
				}
			}
			if (PlayerPrefs.HasKey ("PlayerKanjisR" + i)) {
				string[] Kanjis = PlayerPrefs.GetString ("PlayerKanjisR" + i).Split (',');
				foreach (string k in Kanjis) {
					KanjiScore tmp = new KanjiScore ();
					tmp.Kanji = k [0].ToString();
					tmp.KLevel = i;
					if (!k.Contains ("-"))
						tmp.RScore = int.Parse (k.Substring (1));
					else
						tmp.RScore = 0;
					if(GlobalData.KanjiScores.Exists(u=>u.Kanji == tmp.Kanji))
						GlobalData.KanjiScores.Find(u=>u.Kanji == tmp.Kanji).RScore = tmp.RScore;
					else
						GlobalData.KanjiScores.Add (tmp);
				}
			}
			if (PlayerPrefs.HasKey ("PlayerKanjisRO" + i)) {
				string[] Kanjis = PlayerPrefs.GetString ("PlayerKanjisRO" + i).Split (',');
				foreach (string k in Kanjis) {
					KanjiScore tmp = new KanjiScore ();
					tmp.Kanji = k [0].ToString();
					tmp.KLevel = i;
					if (!k.Contains ("-"))
						tmp.ROScore = int.Parse (k.Substring (1));
					else
						tmp.ROScore = 0;
					if(GlobalData.KanjiScores.Exists(u=>u.Kanji == tmp.Kanji))
						GlobalData.KanjiScores.Find(u=>u.Kanji == tmp.Kanji).ROScore = tmp.ROScore;
					else
						GlobalData.KanjiScores.Add (tmp);
				}
			}
			if (PlayerPrefs.HasKey ("PlayerKanjisRK" + i)) {
				string[] Kanjis = PlayerPrefs.GetString ("PlayerKanjisRK" + i).Split (',');
				foreach (string k in Kanjis) {
					KanjiScore tmp = new KanjiScore ();
					tmp.Kanji = k [0].ToString();
					tmp.KLevel = i;
					if (!k.Contains ("-"))
						tmp.RKScore = int.Parse (k.Substring (1));
					else
						tmp.RKScore = 0;
					if(GlobalData.KanjiScores.Exists(u=>u.Kanji == tmp.Kanji))
						GlobalData.KanjiScores.Find(u=>u.Kanji == tmp.Kanji).RKScore = tmp.RKScore;
					else
						GlobalData.KanjiScores.Add (tmp);
				}
			}

		}
	}

	/// <summary>
	/// In kanji mode, the trimmed meaning is looked up in nouns, verbs, adjectives and extras in
	/// that order, and the first list that holds it picks the color tag. With trackConcise, a
	/// meaning also in Concise is wrapped so it closes and reopens a surrounding [sub] tag.
	/// </summary>
	public static String EncolorBB(KanjiData prime, string meaning, bool trackConcise = false)
	{		
		string[] tmpNM = null;
		string[] tmpConcise = null;
		
		List<string> tmpLMeaning = new List<string>();
		
		if(StageConfig.KanjiMode)
		{
			// Concise must be non-null in kanji mode, because it is split before any check.
			tmpConcise = prime.Concise.Split(';');
			
			if(!string.IsNullOrEmpty(prime.Nouns))
			{
			tmpNM = prime.Nouns.Split(';');

			foreach(string s in tmpNM)
				tmpLMeaning.Add(s.Trim());
			
			if(tmpLMeaning.Contains(meaning.Trim()))
			{
				if(trackConcise)
				{
					foreach(string tc in tmpConcise)
					{
						if(meaning.Trim() == tc.Trim())
							return "[/sub][ffffaa]" + meaning.Trim() + "[-][sub]";
					}
				}
				
				return "[ffffaa]" + meaning.Trim() + "[-]";
			}
			}
			
			if(!string.IsNullOrEmpty(prime.Verbs))
			{
				tmpLMeaning.Clear();
				tmpNM = prime.Verbs.Split(';');
				
				foreach(string s in tmpNM)
					tmpLMeaning.Add(s.Trim());
				
				if(tmpLMeaning.Contains(meaning.Trim()))
				{
					if(trackConcise)
					{
						foreach(string tc in tmpConcise)
						{
							if(meaning.Trim() == tc.Trim())
								return "[/sub][ffaaaa]" + meaning.Trim() + "[-][sub]";
						}
					}
					
					return "[ffaaaa]" + meaning.Trim() + "[-]";
				}
			}
			
			if(!string.IsNullOrEmpty(prime.Adjectives))
			{
				tmpLMeaning.Clear();
				tmpNM = prime.Adjectives.Split(';');
				
				foreach(string s in tmpNM)
					tmpLMeaning.Add(s.Trim());
				
				if(tmpLMeaning.Contains(meaning.Trim()))
				{
					if(trackConcise)
					{
						foreach(string tc in tmpConcise)
						{
							if(meaning.Trim() == tc.Trim())
								return "[/sub][aaffff]" + meaning.Trim() + "[-][sub]";
						}
					}
					
					return "[aaffff]" + meaning.Trim() + "[-]";
				}
			}
			
			if(!string.IsNullOrEmpty(prime.Extras))
			{
				tmpLMeaning.Clear();
				tmpNM = prime.Extras.Split(';');
				
				foreach(string s in tmpNM)
					tmpLMeaning.Add(s.Trim());
				
				if(tmpLMeaning.Contains(meaning.Trim()))
				{
					if(trackConcise)
					{
						foreach(string tc in tmpConcise)
						{
							if(meaning.Trim() == tc.Trim())
								return "[/sub][ff80ff]" + meaning.Trim() + "[-][sub]";
						}
					}
					
					return "[ff80ff]" + meaning.Trim() + "[-]";
				}
			}
			
			
			// A meaning found in no list comes back exactly as passed, untrimmed and untagged.
			return meaning;
		}
		else
		{
			string _return = string.Empty;
			
			// Kana mode ignores the meaning argument and returns prime.Meaning, tagged by whether
			// KanjiLvl is -1.
			foreach(KanjiData kd in instance.KDB)
			{
				if(prime.Kanji == kd.Kanji)
				{
					if(prime.KanjiLvl == -1)
						_return = "[ffddaa]" + prime.Meaning + "[-]";
					else
						_return = "[ffffff]" + prime.Meaning + "[-]";
					break;
				}
			}
			
			// Empty when prime's character is not in KDB.
			return _return;
		}
		
	}
}
