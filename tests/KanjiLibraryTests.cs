/*
 * Checks that KanjiLibrary builds its kanji and kana lists from the static StageConfig and
 * GlobalData settings in force when it wakes. It also checks romaji conversion, word lookup by
 * kanji, and that a newly added kanji's score is saved and loaded back. Each test sets those
 * statics first and only then calls Wake, because the library reads them while waking.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class KanjiLibraryTests
{
    /// <summary>A KanjiLibrary with the data/ lists, woken as a scene wakes it.</summary>
    static KanjiLibrary Wake()
    {
        // The holder starts inactive, so the library can be added before anything runs; activating
        // it afterwards makes the component wake as if its scene had loaded.
        var holder = Scenes.Obj("Holder", null, false);
        var lib = Scenes.Library(holder);
        holder.SetActive(true);
        return lib;
    }

    [Fact]
    public void EveryListLoadsInKanjiMode()
    {
        Game.Start("Boot");
        GlobalData.isPro = true;
        StageConfig.KanjiMode = true;
        var lib = Wake();
        // The length floors only require each JLPT list to be non-trivially filled, not exact
        // counts, and N5 must be the list that is active by default.
        Assert.True(lib.DB5.Length >= 12 && lib.DB4.Length >= 10);
        Assert.True(lib.DB3.Length >= 8 && lib.DB2.Length >= 8 && lib.DB1.Length >= 11);
        Assert.Same(lib.DB5, lib.ActiveJLPT);
        Assert.All(lib.DB5.Concat(lib.DB1), k => Assert.NotEmpty(k.ConvertedMeaning));
        Assert.Equal("day", lib.GetKanji("日").Concise);
        Assert.NotNull(lib.GetKanji("亮"));
        Game.NoExceptions();
    }

    [Fact]
    public void KanaListFollowsKanaOpt()
    {
        Game.Start("Boot");
        StageConfig.KanaOpt = 1;
        // KanaOpt 1 gives a hiragana list whose readings are romaji, and KanaOpt 2 gives a
        // katakana list tagged with KanjiLvl -1 and CurrentJLPT 0.
        Assert.Contains(Wake().KDB, k => k.Kanji == "あ" && k.Reading == "a");
        StageConfig.KanaOpt = 2;
        var katakana = Wake();
        Assert.Contains(katakana.KDB, k => k.Kanji == "ア" && k.KanjiLvl == -1);
        Assert.Equal(0, katakana.CurrentJLPT);
        StageConfig.KanaOpt = 3;
        // KanaOpt 3 must produce a list as long as the katakana one.
        Assert.Equal(katakana.KDB.Length, Wake().KDB.Length);
        Game.NoExceptions();
    }

    [Fact]
    public void ConvertToRomajiHandlesSmallTsuContractionsLongVowelsAndKatakana()
    {
        Game.Start("Boot");
        var lib = Wake();
        // Small tsu doubles the next consonant, ょ contracts with the preceding kana, and ・ becomes
        // ", ".
        Assert.Equal("gakkou", lib.ConvertToRomaji("がっこう"));
        Assert.Equal("kyou, ichi", lib.ConvertToRomaji("きょう・いち"));
        // The katakana long-vowel mark is kept as "-", so コーヒー gives ko-hi- rather than a doubled
        // vowel.
        Assert.Equal("ko-hi-", lib.ConvertToRomaji("コーヒー"));
        Assert.Equal("shatsu", lib.ConvertToRomaji("シャツ"));
    }

    [Fact]
    public void GetWordWithKanjiFindsListedKanjiOnly()
    {
        Game.Start("Boot");
        StageConfig.KanjiMode = true;
        var lib = Wake();
        var word = lib.GetWordWithKanji("山");
        Assert.Contains("山", word.TheWord);
        Assert.Contains(word.Kanjis, k => k.Kanji == "山");
        // 龍 appears in no loaded word, so the lookup returns null instead of an arbitrary word.
        Assert.Null(lib.GetWordWithKanji("龍"));
        // A kanji is listed once however often the word shows it, and stays when the list is rebuilt.
        var twice = new WordData { TheWord = "日日" };
        twice.FilterKanjis();
        twice.FilterKanjis();
        Assert.Equal(new[] { "日" }, twice.Kanjis.Select(k => k.Kanji));
    }

    [Fact]
    public void AddKanjiStartsANewKanjiInTheReadingModesOwnScoreAsSaved()
    {
        Game.Start("Boot");
        StageConfig.KanjiMode = true;
        Wake();
        StageConfig.KanjiReading = true;
        StageConfig.ReadingOpt = 1;
        // With reading mode on and ReadingOpt 1, a new kanji starts at ROScore 1 and leaves RScore
        // at 0. After a reload it still counts once toward KanjiExpRO.
        KanjiLibrary.AddKanji("日");
        var score = GlobalData.KanjiScores.Single(k => k.Kanji == "日");
        Assert.Equal((1, 0), (score.ROScore, score.RScore));
        KanjiLibrary.LoadUpScores();
        Assert.Equal(1, GlobalData.KanjiScores.Single(k => k.Kanji == "日").ROScore);
        Assert.Equal(1, GlobalData.KanjiExpRO);
    }
}
