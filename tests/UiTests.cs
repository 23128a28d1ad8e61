/*
 * Builds a loading fader and an HP bar by hand, filling their fields through PlayScene.Set, and
 * checks what they show.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    [Fact]
    public void LoadingFaderOutlivesTheSceneAndFadesOutOverOneAndAHalfSeconds()
    {
        Engine.ClearScene();
        var go = new GameObject("LoadingFader");
        // The object stays inactive while built so AddComponent does not wake the behaviours;
        // SetActive(true) then runs their Awake once every field is set.
        go.SetActive(false);
        Image background = PlayScene.Make<Image>(go.transform, "Background"), slider = PlayScene.Make<Image>(go.transform, "Slider");
        LoadingPanel panel = PlayScene.Make<LoadingPanel>(go.transform, "Panel", ("background", background), ("slider", slider));
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        LoadingFader fader = go.AddComponent<LoadingFader>();
        PlayScene.Set(fader, ("panel", panel), ("group", group));
        go.SetActive(true);
        Engine.Frame(PlayScene.FRAME);

        fader.Setup();
        fader.Active();
        // Clearing the scene after Active must leave the fader alive with its panel showing.
        Engine.ClearScene();
        Assert.True(fader != null && panel.gameObject.activeSelf && background.enabled);
        Assert.Equal(1, slider.fillAmount);

        fader.FadeOut();
        // 44 plus 47 frames is 91, just past the 90 frames of 1.5 s, after which the fader has
        // been destroyed.
        for (int i = 0; i < 44; i++) Engine.Frame(PlayScene.FRAME);
        Assert.Equal(0.5f, group.alpha, 3);
        for (int i = 0; i < 47; i++) Engine.Frame(PlayScene.FRAME);
        Assert.True(fader == null);
    }

    [Theory]
    [InlineData(30, 0)]
    [InlineData(70, 1)]
    [InlineData(71, 2)]
    public void HpBarColoursDangerWarningAndSafe(float hp, int band)
    {
        Color[] colors = { new Color(1, 0, 0, 1), new Color(1, 1, 0, 1), new Color(0, 1, 0, 1) };
        var go = new GameObject("HpBar");
        Image image = go.AddComponent<Image>();
        HpBar bar = go.AddComponent<HpBar>();
        PlayScene.Set(bar, ("hpImage", image), ("dangerColor", colors[0]), ("warningColor", colors[1]), ("safeColor", colors[2]));
        // The cases put 30 in the danger colour, exactly 70 still in warning and 71 in safe; fill
        // is hp / 100.
        bar.UpdateHp(hp, 100);
        Assert.Equal(hp / 100, image.fillAmount);
        Assert.Equal(colors[band], image.color);
    }
}
