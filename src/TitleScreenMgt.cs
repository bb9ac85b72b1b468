/*
 * Sets up the title screen. It restores the sound and font labels from player prefs, copies the
 * inspector pro flag into GlobalData, and wires the modify button to one of two link handlers
 * depending on that flag. The toggles store their state as the strings "true"/"false" and
 * "keifont"/"Arial".
 */
using UnityEngine;

public class TitleScreenMgt : MonoBehaviour
{
    [Header("Stage Reference")]
    public bool isPro;
    public UIButton ButtonModify;
    public UILabel SoundText;
    public UILabel FontText;
    public Font KeiFont;

    void Start()
    {
        // A missing sound key defaults to "true", so audio starts on.
        if (!PlayerPrefs.HasKey("SoundState")) PlayerPrefs.SetString("SoundState", "true");
        if(PlayerPrefs.GetString("SoundState") == "true") SoundText.text = "Audio: On";
        else SoundText.text = "Audio: Off";

        GlobalData.isPro = isPro;

        if (GlobalData.isPro)
        {
            ButtonModify.GetComponentInChildren<UILabel>().text = "Story Mode";
            // The handler is added to the button's click list, on top of any handlers already set
            // in the scene.
            ButtonModify.onClick.Add(new EventDelegate(ClickGarveto));
        }
        else
        {
            ButtonModify.GetComponentInChildren<UILabel>().text = "Get PRO!";
            ButtonModify.onClick.Add(new EventDelegate(ProLink));
        }

        if (PlayerPrefs.HasKey("FontState"))
        {
            FontText.text = "Font: " + PlayerPrefs.GetString("FontState");
        }
    }
    public void ToggleSound()
    {
        // Any stored value other than "false" counts as on, so that case turns audio off and stops
        // the music.
        if (PlayerPrefs.GetString("SoundState") == "false") { PlayerPrefs.SetString("SoundState", "true"); SoundText.text = "Audio: On"; Audio_Mgt.instance.ForcePlayBgm("Main Menu"); }
        else { PlayerPrefs.SetString("SoundState", "false"); SoundText.text = "Audio: Off"; Audio_Mgt.instance.StopBGM(); }
    }
    public void ToggleFont()
    {
        // With no stored key, "keifont" is written first and then flipped, so the first press
        // gives Arial.
        if (!PlayerPrefs.HasKey("FontState")) PlayerPrefs.SetString("FontState", "keifont");
        if (PlayerPrefs.GetString("FontState") == "keifont") { PlayerPrefs.SetString("FontState", "Arial"); FontText.text = "Font: Arial"; }
        else { PlayerPrefs.SetString("FontState", "keifont"); FontText.text = "Font: Keifont"; }
    }

    void Update()
    {
        // PlayBGM is called every frame while the title screen runs; Escape quits the application.
        Audio_Mgt.instance.PlayBGM("Main Menu");
        if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
    }
    /// <summary>
    /// Each of these link handlers opens an external page in the browser.
    /// </summary>
    public void ProLink() { Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.kanjigamepro"); }
    public void ClickGarveto() { Application.OpenURL("https://www.patreon.com/examplecreator"); }
    public void ClickRealSponsor() { Application.OpenURL("http://www.publisher.example"); }
    public void ClickBeltarix() { Application.OpenURL("http://www.studio.example"); }
    public void ClickAlvefen() { Application.OpenURL("http://exampleartist.deviantart.com/"); }

    public void StartGame()
    {
        Application.LoadLevel("Characters");
    }
}
