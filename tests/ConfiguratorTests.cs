/*
 * Checks how the configurator's review toggles change StageConfig.ReviewOpt and which marker
 * objects they show or hide. The marks are plain GameObjects placed in the configurator's fields,
 * so their active state can be read after each call.
 */
using UnityEngine;
using Xunit;

public class ConfiguratorTests
{
    static GameObject Mark(string name) { return new GameObject(name); }

    [Fact]
    public void ReviewTogglesMoveReviewOptAndMarks()
    {
        Game.Start("Boot");
        StageConfig.Reset();
        var config = new GameObject("Configurator").AddComponent<Configurator>();
        config.ReviewSheetCheck = Mark("ReviewSheetCheck");
        config.ReadingCheck = Mark("ReadingCheck");
        config.MeaningCheck = Mark("MeaningCheck");

        // From the reset state, KanjiCheckReview turns review off, and the second call turns it
        // back on as meaning review, option 2.
        config.KanjiCheckReview();
        Assert.Equal(0, StageConfig.ReviewOpt);
        Assert.False(config.ReviewSheetCheck.activeSelf);
        config.KanjiCheckReview();
        Assert.Equal(2, StageConfig.ReviewOpt);
        Assert.True(config.MeaningCheck.activeSelf);

        // The expected values step as if reading toggles 1 and meaning toggles 2: 2, 3, 1, 0, 1,
        // 0.
        config.KanjiCheckRevReading();
        Assert.Equal(3, StageConfig.ReviewOpt);
        config.KanjiCheckRevMeaning();
        Assert.Equal(1, StageConfig.ReviewOpt);
        Assert.True(config.ReviewSheetCheck.activeSelf);
        config.KanjiCheckRevReading();
        Assert.Equal(0, StageConfig.ReviewOpt);
        Assert.False(config.ReviewSheetCheck.activeSelf);
        config.KanjiCheckRevReading();
        Assert.Equal(1, StageConfig.ReviewOpt);
        config.KanjiCheckRevReading();
        Assert.Equal(0, StageConfig.ReviewOpt);
    }
}
