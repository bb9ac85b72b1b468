using UnityEngine;

/// <summary>
/// Stage options held in statics, so they carry across scenes until Reset.
/// </summary>
public class StageConfig {
    public static bool KanjiMode;

    // 1 Hiragana
    // 2 Katakana
    // 3 Both
    public static int KanaOpt = 1;

    public static bool KanjiReading;

    // 1 Onyomi
    // 2 Kunyomi
    // 3 Both
    public static int ReadingOpt = 1;

    // 0 no review
    // 1 review reading
    // 2 review meaning
    // 3 review reading and meaning
    public static int ReviewOpt = 2;

    public static bool ShowGems = true;
    /// <summary>
    /// Chooses multi-meaning over simple-meaning questions; used only when KanjiMode is on and
    /// KanjiReading is off.
    /// </summary>
    public static bool multi;

    /// <summary>
    /// Brings back the same defaults as the field initialisers.
    /// </summary>
    public static void Reset()
    {
        KanjiMode = false;
        KanaOpt = 1;
        KanjiReading = false;
        ReadingOpt = 1;
        ReviewOpt = 2;
        ShowGems = true;
        multi = false;
    }
}
