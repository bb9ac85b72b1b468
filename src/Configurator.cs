/*
 * Drives the stage setup menu. Each button writes its choice into StageConfig's static fields and
 * toggles the GameObjects that mark the selection. The menu switches between kana and kanji
 * panels, and it chooses the kana script (1 hiragana, 2 katakana, 3 both). It also sets the kanji
 * drill through KanjiReading, multi and ReadingOpt. ReviewOpt holds the review checkboxes as 0
 * none, 1 reading, 2 meaning, 3 both. The two toggle methods add or remove reading or meaning from
 * it, and changing the drill type calls them to realign the review with the new drill.
 */
using UnityEngine;

public class Configurator : MonoBehaviour {
    public static Configurator instance;

    public GameObject KanaObjects;
    public GameObject KanjiObjects;

    public GameObject KanaDim;
    public GameObject KanjiDim;

    public GameObject ReviewSheetCheck;
    public GameObject ReadingCheck;
    public GameObject MeaningCheck;
    public GameObject WordGemCheck;

    public GameObject HiraganaSelect;
    public GameObject KatakanaSelect;
    public GameObject BothSelect;

    public GameObject ReadingSelect;
    public GameObject MeaningSelect;
    public GameObject MultiMeaningSelect;
    public GameObject OnyomiSelect;
    public GameObject KunyomiSelect;

    public UILabel StageLabel;
    public UILabel JLPTLabel;

    void Awake()
    {
        // Only the first Configurator to wake becomes the shared instance; later ones leave it
        // unchanged.
        if (instance == null)
            instance = this;
    }

	void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Static, so it works only after an instance has run Awake. Otherwise instance is null and the
    /// label access throws.
    /// </summary>
    public static void UpdateStageLabel(string stageName)
    {
        instance.StageLabel.text = stageName;
        instance.JLPTLabel.text = "JLPT Level " +GlobalData.SelectedLevel;
    }

    /// <summary>
    /// Shows the kana options and dims the kanji panel. LearnKanji does the reverse.
    /// </summary>
    public void LearnKana()
    { 
        StageConfig.KanjiMode = false;
        KanjiObjects.SetActive(false);
        KanjiDim.SetActive(true);
        KanaDim.SetActive(false);
        KanaObjects.SetActive(true);
    }

    public void LearnKanji()
    {
        StageConfig.KanjiMode = true;
        KanaObjects.SetActive(false);
        KanaDim.SetActive(true);
        KanjiDim.SetActive(false);
        KanjiObjects.SetActive(true);
    }

    public void KanaUseHiragana()
    {
        // The guard skips the work when hiragana is already the chosen script; the other two
        // script buttons work the same way.
        if (StageConfig.KanaOpt != 1)
        {
            StageConfig.KanaOpt = 1;
            HiraganaSelect.SetActive(true);
            KatakanaSelect.SetActive(false);
            BothSelect.SetActive(false);
        }
    }

    public void KanaUseKatakana()
    {
        if (StageConfig.KanaOpt != 2)
        {
            StageConfig.KanaOpt = 2;
            HiraganaSelect.SetActive(false);
            KatakanaSelect.SetActive(true);
            BothSelect.SetActive(false);
        }
    }

    public void KanaUseBoth()
    {
        if (StageConfig.KanaOpt != 3)
        {
            StageConfig.KanaOpt = 3;
            HiraganaSelect.SetActive(false);
            KatakanaSelect.SetActive(false);
            BothSelect.SetActive(true);
        }
    }

    /// <summary>
    /// Hides all five drill markers, so the caller can show exactly one.
    /// </summary>
    public void DeactivateAllKanji()
    {
        OnyomiSelect.SetActive(false);
        KunyomiSelect.SetActive(false);
        ReadingSelect.SetActive(false);
        MeaningSelect.SetActive(false);
        MultiMeaningSelect.SetActive(false);
    }

    public void KanjiUseOnyomi()
    {
        StageConfig.KanjiReading = true;
        StageConfig.multi = false;
        StageConfig.ReadingOpt = 1;
        DeactivateAllKanji();
        OnyomiSelect.SetActive(true);
        // Realigns the review for a reading drill: ReviewOpt 0 becomes 1, 1 stays, 2 becomes 3,
        // and 3 becomes 1. The kunyomi and combined reading buttons below do the same.
        if (StageConfig.ReviewOpt == 0 || StageConfig.ReviewOpt == 2)
            KanjiCheckRevReading();
        if (StageConfig.ReviewOpt == 3)
            KanjiCheckRevMeaning();
    }

    public void KanjiUseKunyomi()
    {
        StageConfig.KanjiReading = true;
        StageConfig.multi = false;
        StageConfig.ReadingOpt = 2;
        DeactivateAllKanji();
        KunyomiSelect.SetActive(true);
        if (StageConfig.ReviewOpt == 0 || StageConfig.ReviewOpt == 2)
            KanjiCheckRevReading();
        if (StageConfig.ReviewOpt == 3)
            KanjiCheckRevMeaning();
    }

    public void KanjiUseReading()
    {
        StageConfig.KanjiReading = true;
        StageConfig.multi = false;
        StageConfig.ReadingOpt = 3;
        DeactivateAllKanji();
        ReadingSelect.SetActive(true);
        if (StageConfig.ReviewOpt == 0 || StageConfig.ReviewOpt == 2)
            KanjiCheckRevReading();
        if (StageConfig.ReviewOpt == 3)
            KanjiCheckRevMeaning();
    }

    public void KanjiUseMeaning()
    {
        StageConfig.KanjiReading = false;
        StageConfig.multi = false;
        DeactivateAllKanji();
        MeaningSelect.SetActive(true);
        // Realigns the review for a meaning drill: ReviewOpt 0 becomes 2, 1 becomes 3, 2 stays,
        // and 3 becomes 2. The multi-meaning button does the same.
        if (StageConfig.ReviewOpt == 0 || StageConfig.ReviewOpt == 1)
            KanjiCheckRevMeaning();
        if (StageConfig.ReviewOpt == 3)
            KanjiCheckRevReading();
    }

    public void KanjiUseMulti()
    {
        StageConfig.KanjiReading = false;
        StageConfig.multi = true;
        DeactivateAllKanji();
        MultiMeaningSelect.SetActive(true);
        if (StageConfig.ReviewOpt == 0 || StageConfig.ReviewOpt == 1)
            KanjiCheckRevMeaning();
        if (StageConfig.ReviewOpt == 3)
            KanjiCheckRevReading();
    }

    /// <summary>
    /// The master checkbox. When review is off, it turns on review for the current drill: 1 for
    /// reading, 2 for meaning. Any other value turns review off and clears all three checks.
    /// </summary>
    public void KanjiCheckReview()
    {
        if (StageConfig.ReviewOpt == 0)
        {
            ReviewSheetCheck.SetActive(true);
            if (StageConfig.KanjiReading)
            {
                StageConfig.ReviewOpt = 1;
                ReadingCheck.SetActive(true);
            }
            else
            {
                StageConfig.ReviewOpt = 2;
                MeaningCheck.SetActive(true);
            }
        }
        else
        {
            StageConfig.ReviewOpt = 0;
            ReviewSheetCheck.SetActive(false);
            ReadingCheck.SetActive(false);
            MeaningCheck.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles reading within ReviewOpt: 1 becomes 0 and hides the sheet check, 3 becomes 2, 2
    /// becomes 3, and 0 becomes 1, showing the sheet check.
    /// </summary>
    public void KanjiCheckRevReading()
    {
        if (StageConfig.ReviewOpt == 1)
        {
            StageConfig.ReviewOpt = 0;
            ReadingCheck.SetActive(false);
            ReviewSheetCheck.SetActive(false);
        }
        else if (StageConfig.ReviewOpt == 3)
        {
            StageConfig.ReviewOpt = 2;
            ReadingCheck.SetActive(false);
        }
        else 
        {
            ReviewSheetCheck.SetActive(true);
            if (StageConfig.ReviewOpt == 2)
                StageConfig.ReviewOpt = 3;
            else StageConfig.ReviewOpt = 1;
            ReadingCheck.SetActive(true);
        }
    }

    /// <summary>
    /// The meaning toggle: 2 becomes 0 and hides the sheet check, 3 becomes 1, 1 becomes 3, and 0
    /// becomes 2.
    /// </summary>
    public void KanjiCheckRevMeaning()
    {
        if (StageConfig.ReviewOpt == 2)
        {
            StageConfig.ReviewOpt = 0;
            MeaningCheck.SetActive(false);
            ReviewSheetCheck.SetActive(false);
        }
        else if (StageConfig.ReviewOpt == 3)
        {
            StageConfig.ReviewOpt = 1;
            MeaningCheck.SetActive(false);
        }
        else
        {
            ReviewSheetCheck.SetActive(true);
            if (StageConfig.ReviewOpt == 1)
                StageConfig.ReviewOpt = 3;
            else StageConfig.ReviewOpt = 2;
            MeaningCheck.SetActive(true);
        }
    }

    /// <summary>
    /// Flips ShowGems and shows or hides its checkmark to match.
    /// </summary>
    public void KanjiCheckWordGem()
    {
        if (StageConfig.ShowGems)
        {
            StageConfig.ShowGems = false;
            WordGemCheck.SetActive(false);
        }
        else 
        {
            StageConfig.ShowGems = true;
            WordGemCheck.SetActive(true);
        }
    }
}
