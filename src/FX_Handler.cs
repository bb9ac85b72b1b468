/*
 * Plays a particle effect and animates text on Reading_Text, either one whole string or up to four
 * readings or meanings in turn, and shows damage text on DamageLabel. Start chooses the effect and
 * caches the three tweens from Reading_Text, which every routine resets before showing text.
 * RoutineRef holds the latest text routine, so each trigger stops the one before it. isPlaying is
 * true while a routine is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FX_Handler : MonoBehaviour {

    [Header("Material Reference")]
    public ParticleSystem FX_Play;
    public UILabel Reading_Text;
    public TweenPosition positioner;
    public TweenScale scaler;
    public TweenAlpha alpaca;
    public UILabel DamageLabel;
    public List<ParticleSystem> PSystemList = new List<ParticleSystem>();

    [HideInInspector]
    public bool isPlaying;
    private string CurrentShowTime;
    public Coroutine RoutineRef;

    void Start() {
        if (PSystemList.Count != 0) {
            // When a list is supplied, the effect is the particle system named after the selected
            // class.
            FX_Play = PSystemList.Find((P) => P.name == GlobalData.SelectedClass);
        }
        else {
            FX_Play.playOnAwake = false;
        }
        // The tween references are read from Reading_Text's own components and replace any set in
        // the inspector; a missing component leaves null, which ResetTweens and StartTrigger_FX
        // check for.
        alpaca = Reading_Text.GetComponent<TweenAlpha>();
        scaler = Reading_Text.GetComponent<TweenScale>();
        positioner = Reading_Text.GetComponent<TweenPosition>();
    }
    void Update() {
    }
    public void Trigger_FX(string ReadingStr) {
        if (RoutineRef != null)
            StopCoroutine(RoutineRef);
        RoutineRef = StartCoroutine(StartTrigger_FX(ReadingStr));
    }

    public void DisplayDamage(string v)
    {
        // This routine is not stored in RoutineRef, so later triggers never stop it. It does stop
        // the reading routine itself, and clears the reading that routine would have cleared.
        StartCoroutine(DispDmg(v));
    }

    /// <summary>
    /// The damage text appears as the effect starts, stays still for 0.5 s, tweens forward for 0.5
    /// s and is then cleared, about one second in all.
    /// </summary>
    public IEnumerator DispDmg(string v)
    {
        if (RoutineRef != null)
            StopCoroutine(RoutineRef);
        Reading_Text.text = String.Empty;
        ResetTweens();
        DamageLabel.GetComponent<TweenAlpha>().ResetToBeginning();
        DamageLabel.GetComponent<TweenPosition>().ResetToBeginning();

        DamageLabel.text = v;
        isPlaying = true;
        FX_Play.Play();
        yield return new WaitForSeconds(0.5f);
        DamageLabel.GetComponent<TweenAlpha>().PlayForward();
        DamageLabel.GetComponent<TweenPosition>().PlayForward();
        yield return new WaitForSeconds(0.5f);
        DamageLabel.text = String.Empty;
        isPlaying = false;
    }

    public void Trigger_ReadingFX(string ReadingStr)
    {
        if (RoutineRef != null)
            StopCoroutine(RoutineRef);
        RoutineRef = StartCoroutine(Trigger_ReadingSteiner(ReadingStr));
    }

    public void Trigger_ReadingFX2(string ReadingStr)
    {
        if (RoutineRef != null)
            StopCoroutine(RoutineRef);
        RoutineRef = StartCoroutine(Trigger_ReadingSteiner2(ReadingStr));
    }

    /// <summary>
    /// Waits for the effect to finish, then shows at most four readings split on the dot separator,
    /// one per scaler.duration; with six readings the last two never appear. In blind mode the
    /// reading is shown as stored, otherwise it is converted to romaji.
    /// </summary>
    public IEnumerator Trigger_ReadingSteiner(string ReadingStr) {
        ResetTweens();
        isPlaying = true;
        FX_Play.Play();
        yield return new WaitForSeconds(FX_Play.duration);
        int i = 0;
        foreach (string reading in ReadingStr.Split('・'))
        {
            if (i >= 4)
                break;
            scaler.ResetToBeginning();
            if(BattleScreenMgt.instance.isBlind)
                SwapText(reading);
            else
                SwapText(KanjiLibrary.instance.ConvertToRomaji(reading));
            scaler.PlayForward();
            yield return new WaitForSeconds(scaler.duration);
            Reading_Text.text = String.Empty;
            ResetTweens();
            i++;
        }
        isPlaying = false;
    }

    /// <summary>
    /// Plays no particle effect. When StageConfig.KanjiReading is false it shows up to four
    /// readings like Trigger_ReadingSteiner; otherwise it shows up to four meanings split on ';' as
    /// given, with no romaji conversion.
    /// </summary>
    public IEnumerator Trigger_ReadingSteiner2(string DataStr)
    {
        ResetTweens();
        isPlaying = true;
        int i = 0;
        if (!StageConfig.KanjiReading)
        {
            foreach (string reading in DataStr.Split('・'))
            {
                if (i >= 4)
                    break;
                scaler.ResetToBeginning();
                if (BattleScreenMgt.instance.isBlind)
                    SwapText(reading);
                else
                    SwapText(KanjiLibrary.instance.ConvertToRomaji(reading));
                scaler.PlayForward();
                yield return new WaitForSeconds(scaler.duration);
                Reading_Text.text = String.Empty;
                ResetTweens();
                i++;
            }
        }
        else {
            foreach (string meaning in DataStr.Split(';'))
            {
                if (i >= 4)
                    break;
                scaler.ResetToBeginning();
                SwapText(meaning);
                scaler.PlayForward();
                yield return new WaitForSeconds(scaler.duration);
                Reading_Text.text = String.Empty;
                ResetTweens();
                i++;
            }
        }
        isPlaying = false;
    }

    public void SwapText(string ReadingStr) {
        Reading_Text.text = ReadingStr;
    }

    /// <summary>
    /// Shows the whole string at once, waits out the effect, then slides and fades it. When there
    /// is no alpha tween the wait is zero seconds, which still yields once before the text is
    /// cleared.
    /// </summary>
    IEnumerator StartTrigger_FX(string ReadingStr) {
        SwapText(ReadingStr);
        ResetTweens();
        isPlaying = true;
        FX_Play.Play();
        yield return new WaitForSeconds(FX_Play.duration);
        if (positioner != null)
            positioner.PlayForward();
        if (alpaca != null)
            alpaca.PlayForward();
        yield return new WaitForSeconds(alpaca != null ? alpaca.duration : 0f);
        Reading_Text.text = String.Empty;
        ResetTweens();
        isPlaying = false;
    }

    /// <summary>
    /// Puts every cached tween back at its start so text from a stopped routine does not keep its
    /// last position, scale or alpha.
    /// </summary>
    public void ResetTweens() {
        if (scaler != null)
            scaler.ResetToBeginning();
        if (positioner != null)
            positioner.ResetToBeginning();
        if (alpaca != null)
            alpaca.ResetToBeginning();
    }

}
