/*
 * Runs the stage select menu. Awake makes sure an audio manager exists, and Start resets the
 * selection, enables the stage buttons, starts the menu music and fills the loading tips. Choosing
 * a stage sets GlobalData.SelectedLevel and opens the mode picker; StartGame then fades out and
 * loads that stage. A selected level of 0 means the status screen, which loads with kanji mode on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageSelectMgt : MonoBehaviour {

    public UIButton stage5;
    public UIButton stage4;
    public UIButton stage3;
    public UIButton stage2;
    public UIButton stage1;

    public List<string> tips = new List<string>();
    public GameObject Loaden;
    public GameObject SelectMode;
    public TweenColor Fader;

    void Awake() {
        if(Audio_Mgt.instance == null)
        {
           // The prefab is loaded from Resources by name. Start calls Audio_Mgt.instance right
           // after this, so it depends on the new object's Awake setting instance, which Unity
           // runs during Instantiate for an active object.
           GameObject sound = Instantiate(Resources.Load<GameObject>("Audio_Mgt")) as GameObject;
            sound.name = "Audio_Mgt";
        }
    }

    void Start () {
        // Level 0 means no stage is chosen; every path below compares against greater than 0.
        GlobalData.SelectedLevel = 0;
        StageConfig.KanjiMode = false;

        stage2.isEnabled = true;
        stage3.isEnabled = true;
        stage4.isEnabled = true;
        stage5.isEnabled = true;
        Audio_Mgt.instance.PlayBGM("Main Menu");

        tips.Add("Pink-colored definitions are miscellaneous, archaic, or obscured.");
        tips.Add("Remember to upgrade your equipment before charging to battle!");
        tips.Add("Use the lower-right button to activate your class ability!");
        tips.Add("There's a comprehensive help manual available on the status screen.");
        tips.Add("Learning Kanji meanings will help you learn and memorize Japanese words easier!");
        tips.Add("Visit our Patreon page to know more about our future updates!");
        tips.Add("If you want to take more damage, play the Samurai class!");
        tips.Add("Increasing weapon level increases accuracy!");
        tips.Add("There are over 7000 words to be learned in Kanji no Owari!");
        tips.Add("To exit the stage or game, just use the ESC key for PC, or your phone's back button.");
        tips.Add("Some kanji, when paired with others, will have different pronounciations.");
        tips.Add("A Kanji's meaning usually corresponds to how they're pronounced.");
        tips.Add("Knowledge is treasure. Write down the runes if you must!");
        tips.Add("Some bosses only appear on Kanji mode.");
        tips.Add("Defeating the first four bosses will unlock level 100 upgrade!");
        tips.Add("You get 150% gold in multiple kanji mode and kanji reading mode!");
        tips.Add("Word Gems are like trivias which helps you analyze how Japanese words are formed. Take them slowly!");
        tips.Add("You regain health by answering correctly. Some classes/abilities amplify this.");

        if (!GlobalData.isPro)
            tips.Add("Some Kanji reference(s) are only available on pro version (JLPT3 - JLPT1).");

        SelectMode.SetActive(false);
        StageConfig.Reset();
    }

    void Update () {
        // Escape closes the mode picker if it is open; otherwise it shows the loading panel and
        // loads the status screen at once, with no fade.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (SelectMode.activeInHierarchy)
                ReturnToPicking();
            else
            {
                StageConfig.KanjiMode = true;
                WowLoaden();
                Application.LoadLevel("StatScreen");
            }
        }
    }

    public void SelectStage(string StageName) {
        if(StageName == "StatScreen")
        {
            GlobalData.SelectedLevel = 0;
        }

        // A name that matches no case leaves SelectedLevel as it was, so the outcome depends on
        // the earlier choice.
        switch (StageName) {
            case "stage1":
                GlobalData.SelectedLevel = 5;
                Configurator.UpdateStageLabel("Accursed Dojo");
                break;
            case "stage2":
                GlobalData.SelectedLevel = 4;
                Configurator.UpdateStageLabel("Cliffside of Treants");
                break;
            case "stage3":
                GlobalData.SelectedLevel = 3;
                Configurator.UpdateStageLabel("Temple of Heavenly Spears");
                break;
            case "stage4":
                GlobalData.SelectedLevel = 2;
                Configurator.UpdateStageLabel("Underwater Shrine of Heroes");
                break;
            case "stage5":
                GlobalData.SelectedLevel = 1;
                Configurator.UpdateStageLabel("The Lunar Abyss");
                break;
        }
        // A stage opens the mode picker and fades the screen. Level 0 goes straight to the
        // transition.
        if (GlobalData.SelectedLevel > 0)
        {
            SelectMode.SetActive(true);
            Fader.PlayReverse();
        }
        else {
            StartCoroutine(StartTransitionAnim());
        }
    }

    public void ReturnToPicking() {
        if (SelectMode.activeInHierarchy)
        {
            SelectMode.SetActive(false);
            Fader.PlayForward();
        }
    }

    public void StartGame() {
        StartCoroutine(StartTransitionAnim());
    }

    /// <summary>
    /// Both branches wait one Fader duration before loading. The stage branch also fades out the
    /// menu music through StopBGM.
    /// </summary>
    IEnumerator StartTransitionAnim() {
        if (GlobalData.SelectedLevel > 0)
        {
            SelectMode.SetActive(false);
            WowLoaden();
            Audio_Mgt.instance.StopBGM();
        }
        else {
            Fader.PlayReverse();
            WowLoaden();
        }
        yield return new WaitForSeconds(Fader.duration);
        if (GlobalData.SelectedLevel > 0)
        {
            // The level maps back to its scene name: level 5 loads "stage1" and level 1 loads
            // "stage5".
            Application.LoadLevel("stage" + (6 - GlobalData.SelectedLevel));
        }else{
            StageConfig.KanjiMode = true;
            Application.LoadLevel("StatScreen");
        }
    }

    public void WowLoaden() {
        Loaden.SetActive(true);
        // Random.Range with integers excludes the upper bound, so any tip can be picked. Start
        // adds at least 18 tips, so the list is not empty once Start has run.
        Loaden.GetComponent<UILabel>().text = "Loading...\n\n\n" + tips[UnityEngine.Random.Range(0, tips.Count)];
    }
}
