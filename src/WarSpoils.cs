/*
 * Runs the post-battle reward panel. StartSpoilOps shows up to three buttons, one for each
 * last-battle kanji that the library can map to a word, and closes at once if none qualify.
 * Choosing a kanji builds a word card with readings, meanings and component kanji, then fades the
 * frame in. After the fade, Submit or Fire1 fades it out. EndThisSuffering hides the UI, clears
 * the battle manager's last kanji and resets spoilmode.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class WarSpoils : MonoBehaviour
{
    /// <summary>
    /// Only the first instance is stored; later instances leave it unchanged.
    /// </summary>
    public static WarSpoils instance = null;
    /// <summary>
    /// True from StartSpoilOps until EndThisSuffering.
    /// </summary>
    public static bool spoilmode = false;

    public GameObject TheUI;
    public GameObject MainFrame;
    public UIButton Spoil1, Spoil2, Spoil3;
    /// <summary>
    /// Each slot is assigned only when its lookup runs, so it can keep an earlier word while its
    /// button is hidden.
    /// </summary>
    public WordData SpoilW1, SpoilW2, SpoilW3;

    public UILabel MainSpoilText, SpoilBody, SpoilReward;

    public WordData SelectedWord;
    /// <summary>
    /// Becomes true only after the fade-in delay, so input during the fade does not close the card.
    /// </summary>
    public bool ShowingSpoil;
    /// <summary>
    /// Overwritten in Start with flavour lines; SelectSpoil picks one at random for each card.
    /// </summary>
    public string[] runelol;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        var runelist = new System.Collections.ArrayList();
        runelist.Add("Keep up the good work!");
        runelist.Add("You're great at this!");
        runelist.Add("You can learn more, never give up!");
        runelist.Add("Here's another word to study and remember!");
        runelist.Add("Your awesomeness increased!");
        runelist.Add("Your Rune Powers increased!");
        runelist.Add("Your knowledge vault feels bulkier!");
        runelist.Add("Your Moon Knowledge is overflowing!");
        runelist.Add("You feel much more Japanese!");
        runelist.Add("Japanese Knowledge intensifies!");
        runelist.Add("You can read and listen to raw Japanese!");
        runelist.Add("Have you thought about moving to Japan?");
        runelist.Add("Are you aiming to be a translator?");
        runelist.Add("Understand how the words are constructed.");
        runelist.Add("Kanji combinations usually blend readings/pronunciations.");
        runelist.Add("It's all going according to your plan.");
        runelist.Add("Your Japanese proficiency increased!");
        runelol = runelist.Cast<string>().ToArray();

        // Everything starts hidden until StartSpoilOps, and no panel left open on an earlier stage
        // holds this one's encounters.
        spoilmode = false;
        MainSpoilText.text = string.Empty;
        Spoil1.gameObject.SetActive(false);
        Spoil2.gameObject.SetActive(false);
        Spoil3.gameObject.SetActive(false);
        MainFrame.SetActive(false);
        TheUI.SetActive(false);
    }

    /// <summary>
    /// A slot's button is shown only when its last kanji exists, has non-empty text, and the
    /// library returns a word for it. Otherwise the button is hidden.
    /// </summary>
    public void StartSpoilOps()
    {
        spoilmode = true;
        TheUI.SetActive(true);
        if (BattleScreenMgt.instance.LastKanji1 != null)
        {
            if (!string.IsNullOrEmpty(BattleScreenMgt.instance.LastKanji1.Kanji))
            {
                SpoilW1 = KanjiLibrary.instance.GetWordWithKanji(BattleScreenMgt.instance.LastKanji1.Kanji);
                if (SpoilW1 != null)
                {
                    Spoil1.gameObject.SetActive(true);
                    Spoil1.GetComponentInChildren<UILabel>().text = BattleScreenMgt.instance.LastKanji1.Kanji;
                }
                else
                {
                    Spoil1.gameObject.SetActive(false);
                }
            }
            else
            {
                Spoil1.gameObject.SetActive(false);
            }
        }
        else
        {
            Spoil1.gameObject.SetActive(false);
        }

        if (BattleScreenMgt.instance.LastKanji2 != null)
        {
            if (!string.IsNullOrEmpty(BattleScreenMgt.instance.LastKanji2.Kanji))
            {
                SpoilW2 = KanjiLibrary.instance.GetWordWithKanji(BattleScreenMgt.instance.LastKanji2.Kanji);
                if (SpoilW2 != null)
                {
                    Spoil2.gameObject.SetActive(true);
                    Spoil2.GetComponentInChildren<UILabel>().text = BattleScreenMgt.instance.LastKanji2.Kanji;
                }
                else
                {
                    Spoil2.gameObject.SetActive(false);
                }
            }
            else
            {
                Spoil2.gameObject.SetActive(false);
            }
        }
        else
        {
            Spoil2.gameObject.SetActive(false);
        }

        if (BattleScreenMgt.instance.LastKanji3 != null)
        {
            if (!string.IsNullOrEmpty(BattleScreenMgt.instance.LastKanji3.Kanji))
            {
                SpoilW3 = KanjiLibrary.instance.GetWordWithKanji(BattleScreenMgt.instance.LastKanji3.Kanji);
                if (SpoilW3 != null)
                {
                    Spoil3.gameObject.SetActive(true);
                    Spoil3.GetComponentInChildren<UILabel>().text = BattleScreenMgt.instance.LastKanji3.Kanji;
                }
                else
                {
                    Spoil3.gameObject.SetActive(false);
                }
            }
            else
            {
                Spoil3.gameObject.SetActive(false);
            }
        }
        else
        {
            Spoil3.gameObject.SetActive(false);
        }

        // With no slot shown, the panel closes at once instead of waiting for a choice.
        if (!Spoil1.gameObject.activeInHierarchy && !Spoil2.gameObject.activeInHierarchy && !Spoil3.gameObject.activeInHierarchy)
        {
            EndThisSuffering();
        }
        else
        {
            MainSpoilText.text = "Choose from these secret treasures";
        }
    }

    /// <summary>
    /// The word is looked up again from the kanji string the button passes, not taken from SpoilW1
    /// to SpoilW3. A failed lookup closes the panel.
    /// </summary>
    public void SelectSpoil(string kanji)
    {
        SelectedWord = KanjiLibrary.instance.GetWordWithKanji(kanji);
        if (SelectedWord == null) {
            EndThisSuffering();
        }
        else {
            Spoil1.gameObject.SetActive(false);
            Spoil2.gameObject.SetActive(false);
            Spoil3.gameObject.SetActive(false);
            MainFrame.SetActive(true);

            // [sub] is NGUI markup for subscript text. Random.Range with int bounds excludes the
            // upper bound, so the index stays inside the array.
            MainSpoilText.text = "Word Gem\n[sub]" + runelol[Random.Range(0, runelol.Length)] + "[/sub]";
            // Every occurrence of the chosen kanji in the word is wrapped in the colour tag
            // [ffdd99], which [-] ends.
            SpoilReward.text = SelectedWord.TheWord.Replace(kanji, "[ffdd99]" + kanji + "[-]");
            var Str = "Reading(s): ";
            // When isBlind is true the reading is shown as stored; otherwise it is converted to
            // romaji.
            if (BattleScreenMgt.instance.isBlind)
            {
                Str += SelectedWord.WordReading;
            }
            else
            {
                Str += KanjiLibrary.instance.ConvertToRomaji(SelectedWord.WordReading);
            }
            Str += "\nMeaning(s): " + SelectedWord.WordMeaning;

            // Components are listed only for words with two or more kanji, and the chosen kanji's
            // block is coloured. For example, a two-kanji word lists both, with one highlighted.
            if (SelectedWord.Kanjis.Length > 1)
            {
                Str += "\n\nKanji Components:";
                foreach (var Knj in SelectedWord.Kanjis)
                {
                    if (Knj.Kanji == kanji)
                    {
                        Str += "[ffdd99]";
                    }
                    Str += "\n" + Knj.Kanji + " - N" + Knj.KanjiLvl;
                    if (BattleScreenMgt.instance.isBlind)
                    {
                        Str += "\nReading(s): " + Knj.Reading;
                    }
                    else
                    {
                        Str += "\nReading(s): " + KanjiLibrary.instance.ConvertToRomaji(Knj.Reading);
                    }
                    Str += "\nMeaning(s): " + Knj.Meaning;
                    if (Knj.Kanji == kanji)
                    {
                        Str += "[-]";
                    }
                }
            }
            SpoilBody.text = Str;

            StartCoroutine(StartSpoiling());
        }
    }

    public void EndSpoil()
    {
        StartCoroutine(EndSpoiling());
    }

    /// <summary>
    /// Plays the colour tween forward and waits 0.333 s before Update will accept the close input.
    /// </summary>
    public IEnumerator StartSpoiling()
    {
        MainFrame.GetComponent<TweenColor>().PlayForward();
        yield return new WaitForSeconds(0.333f);
        ShowingSpoil = true;
    }

    /// <summary>
    /// Plays the tween backward, waits the same 0.333 s, hides the frame, then closes the whole
    /// panel.
    /// </summary>
    public IEnumerator EndSpoiling()
    {
        MainFrame.GetComponent<TweenColor>().PlayReverse();
        yield return new WaitForSeconds(0.333f);
        MainFrame.SetActive(false);
        EndThisSuffering();
    }

    /// <summary>
    /// Clearing the three last kanji means a later StartSpoilOps with no new kanji shows no buttons
    /// and ends at once.
    /// </summary>
    public void EndThisSuffering()
    {
        BattleScreenMgt.instance.LastKanji1 = null;
        BattleScreenMgt.instance.LastKanji2 = null;
        BattleScreenMgt.instance.LastKanji3 = null;
        TheUI.SetActive(false);
        spoilmode = false;
    }

    void Update()
    {
        // The axes are polled every frame, so a held button keeps reading above 0. Clearing
        // ShowingSpoil first ensures only one close is started.
        if (Input.GetAxis("Submit") > 0 || Input.GetAxis("Fire1") > 0)
        {
            if (ShowingSpoil)
            {
                ShowingSpoil = false;
                MainSpoilText.text = string.Empty;
                EndSpoil();
            }
        }
    }
}
