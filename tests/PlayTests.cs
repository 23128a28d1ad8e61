/*
 * Plays charts end to end: each test builds a chart and timed key events, lets PlayScene run frame
 * by frame, then compares the logged lines "judge <ms> <grade> combo <n>" or the result line with
 * expected text. Logged times are frame times, so a key at 2080 ms is judged at the 2083 ms frame.
 * Singletons such as User.Instance and Judgement.result are read only after each test has built
 * its own scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world: scenes play one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays scenes built as the example host builds them, at 1/60 s a frame.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Single notes reuse their head time as tail; in normal play lanes 0 to 3 answer D, F, J and
    /// K, as the tests below press them.
    /// </summary>
    static NoteData Single(int lane, double ms) => new NoteData { type = NOTE.Single, index = lane, headMilliSec = ms, tailMilliSec = ms };
    static NoteData Long(int lane, double head, double tail) => new NoteData { type = NOTE.Long, index = lane, headMilliSec = head, tailMilliSec = tail };
    static KeyEvent Key(double ms, KeyCode key, bool down = true) => new KeyEvent { ms = ms, key = key, down = down };
    static readonly KeyEvent[] NoKeys = new KeyEvent[0];

    /// <summary>
    /// Every chart here runs at bpm 120 under the bundle name "test", which the result lines echo
    /// along with the chosen speed.
    /// </summary>
    static PlayScene Play(NoteData[] notes, KeyEvent[] keys, Closet closet = null, float speed = 3) => PlayScene.Build(new PlayFile
    {
        closet = closet ?? new Closet(), speed = speed, musicLength = 6, keys = keys,
        bundle = new MusicBundle { rootFileName = "test", sheet = new Sheet { notes = notes, bpm = 120 } }
    });

    static JudgeLine[] Lines(PlayScene scene) => scene.gearBack.GetJudgeLines();

    [Fact]
    public void ExampleFileGradesEachPressAndFillsTheResult()
    {
        // Each Miss resets combo to 0, so maxCombo is the 7 reached before the 3683 ms Miss; lines
        // are logged per judged tick but counted per note, hence six Perfect lines against Perfect
        // 4.
        PlayScene scene = PlayScene.Build(PlayFile.Read(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "play.json"))));
        scene.Run();
        Assert.Equal(new[]
        {
            "judge 17 Perfect combo 1", "judge 1000 Perfect combo 2", "judge 1583 Good combo 3", "judge 1883 Bad combo 4",
            "judge 2667 Poor combo 5", "judge 3000 Perfect combo 6", "judge 3500 Perfect combo 7", "judge 3683 Miss combo 0",
            "judge 4000 Perfect combo 1", "judge 4500 Perfect combo 2",
        }, scene.lines);
        Assert.Equal("result example score 720000 rate 72 maxCombo 7 Perfect 4 Good 1 Bad 1 Poor 1 Miss 1 speed 3", scene.Result());
    }

    [Fact]
    public void SetupGeneratorBuildsTheChartsNotesInTimeOrderOnTheirLanes()
    {
        // A duplicate, a long note with head and tail equal, a note before 0 ms, and lane 0 out of order.
        PlayScene scene = Play(new[] { Single(0, 1000), Long(1, 3000, 4000), Single(0, 1000), Long(2, 2000, 2000), Single(3, -200), Single(0, 500) }, NoKeys);
        scene.Run(0);
        Note[][] lanes = Lines(scene).Select(line => line.noteList.ToArray()).ToArray();
        // The duplicate 1000 ms note appears once, lane 0 comes out sorted, and each note lies at
        // y = ms × speed (500 × 3 = 1500); the -200 ms note is moved to 0 with its tail.
        Assert.Equal("500@1500 1000@3000 | 3000@9000 | 2000@6000 | 0@0",
            string.Join(" | ", lanes.Select(lane => string.Join(" ", lane.Select(n => $"{n.data.headMilliSec}@{n.transform.localPosition.y}")))));
        Assert.Equal(NOTE.Single, lanes[2][0].type);
        Assert.Equal(0, lanes[3][0].data.tailMilliSec);
        // The body is (4000 - 3000) × 3 = 3000 high; comboCount 3 matches the three ticks a 1000
        // ms long note pays in the tick test: head, 500 ms on, tail.
        Assert.Equal(3000, lanes[1][0].rectTransform.sizeDelta.y);
        Assert.Equal(3, lanes[1][0].comboCount);
    }

    [Fact]
    public void SetupGeneratorBeforeStartStillPlaysTheChart()
    {
        PlayScene scene = Play(new[] { Single(0, 1000) }, new[] { Key(1000, KeyCode.D) });
        // A second SetupGenerator before the first frame must not double the chart: the note is
        // judged once.
        Generator.Instance.SetupGenerator(User.Instance.selectedBundle);
        Engine.Frame(PlayScene.FRAME);
        scene.Run();
        Assert.Equal(new[] { "judge 1000 Perfect combo 1" }, scene.lines);
    }

    [Fact]
    public void ShowingNoteShowsANoteOnlyInsideTheBand()
    {
        PlayScene scene = Play(new[] { Single(0, 3000) }, NoKeys, speed: 1);
        scene.Run(0);
        Note note = Lines(scene)[0].noteList.Peek();
        bool ShownAt(double ms)
        {
            scene.Run(ms);
            return note.gameObject.activeSelf;
        }
        // At speed 1 the 3000 ms note is hidden 2000 ms early, shown 500 ms early and hidden again
        // 300 ms late.
        Assert.False(ShownAt(1000));
        Assert.True(ShownAt(2500));
        Assert.False(ShownAt(3300));
    }

    [Fact]
    public void RandomSkinDressesTheGearAndTheNotesAlike()
    {
        var closet = new Closet { skinID = SKIN_MEMBER.RANDOM, haveSkins = new[] { SKIN_MEMBER.SkinB, SKIN_MEMBER.SkinC }, isCircleNote = true };
        PlayScene scene = Play(new[] { Single(0, 1000), Long(1, 1000, 2000) }, NoKeys, closet);
        scene.Run(0);
        // RANDOM stores its pick from haveSkins in the static Closet.randomSkinID; gear objects
        // and circle sprites (singleC or longC plus lane index) are named after it.
        SKIN_MEMBER skin = Closet.randomSkinID;
        Assert.Contains(skin, closet.haveSkins);
        Assert.Equal($"{skin} GearBack", scene.gearBack.gameObject.name);
        Assert.Equal($"{skin} GearBase", scene.gearBase.gameObject.name);
        Assert.Equal($"{skin} singleC 0", Lines(scene)[0].noteList.Peek().GetComponent<Image>().sprite.name);
        Assert.Equal($"{skin} longC 1", Lines(scene)[1].noteList.Peek().transform.GetChild(1).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void MirrorPatternPutsLaneZeroUnderK()
    {
        PlayScene scene = Play(new[] { Single(0, 1000) }, new[] { Key(1000, KeyCode.K) }, new Closet { pattern = PATTERN.MIRROR });
        scene.Run();
        Assert.Equal(new[] { "judge 1000 Perfect combo 1" }, scene.lines);
    }

    [Fact]
    public void HeldKeyLightsItsLineAndButton()
    {
        PlayScene scene = Play(new[] { Single(0, 3000) }, new[] { Key(500, KeyCode.F), Key(800, KeyCode.F, false) });
        // Four judge-line images, then four gear-button toggles: F is lane 1, so entries 1 and 5
        // are lit while it is held from 500 to 800 ms.
        bool[] Lit() => Lines(scene).Select(line => line.GetComponent<Image>().enabled).Concat(scene.gearBase.GetGearButtons().Select(b => b.isOn)).ToArray();
        scene.Run(600);
        Assert.Equal(new[] { false, true, false, false, false, true, false, false }, Lit());
        scene.Run(900);
        Assert.DoesNotContain(true, Lit());
    }

    [Fact]
    public void LongNotePaysTicksWhileHeldAndMissesOnEarlyRelease()
    {
        PlayScene scene = Play(new[] { Long(0, 1000, 2000), Long(1, 1000, 2000) },
            new[] { Key(1000, KeyCode.D), Key(1000, KeyCode.F), Key(1300, KeyCode.D, false) });
        scene.Run();
        // Lane 0's early release at 1300 ms resets the combo while lane 1 keeps ticking at 1500
        // and 2000; judgeCounts, ordered Perfect, Good, Bad, Poor, Miss, count each note once.
        Assert.Equal(new[]
        {
            "judge 1000 Perfect combo 1", "judge 1000 Perfect combo 2", "judge 1300 Miss combo 0",
            "judge 1500 Perfect combo 1", "judge 2000 Perfect combo 2",
        }, scene.lines);
        Assert.Equal(new[] { 1, 0, 0, 0, 1 }, Judgement.result.judgeCounts);
    }

    [Fact]
    public void AutoplayPlaysEveryNotePerfect()
    {
        PlayScene scene = Play(new[] { Single(0, 1000), Single(2, 1200), Long(3, 1500, 2500) }, NoKeys, new Closet { gameMode = GAMEMODE.AUTO });
        scene.Run();
        // Two singles and the long note's three ticks give maxCombo 5; Perfect counts notes, so 3.
        Assert.Equal("result test score 1000000 rate 100 maxCombo 5 Perfect 3 Good 0 Bad 0 Poor 0 Miss 0 speed 3", scene.Result());
    }

    [Fact]
    public void PlusModeNarrowsTheWindowsAndCountsBadAsAMiss()
    {
        // 50 ms early and 83 ms late: Perfect and Good in normal play; the long note's last tick waits for its release.
        PlayScene scene = Play(new[] { Single(0, 1000), Single(1, 2000), Long(2, 3000, 4000) },
            new[] { Key(950, KeyCode.D), Key(2080, KeyCode.F), Key(3000, KeyCode.J), Key(4050, KeyCode.J, false) },
            new Closet { gameMode = GAMEMODE.PLUS });
        scene.Run();
        // The 2080 ms press is judged at the 2083 ms frame: its line reads Miss and resets the
        // combo, yet judgeCounts below put it in the Bad slot.
        Assert.Equal(new[]
        {
            "judge 950 Good combo 1", "judge 2083 Miss combo 0",
            "judge 3000 Perfect combo 1", "judge 3500 Perfect combo 2", "judge 4050 Perfect combo 3",
        }, scene.lines);
        Assert.Equal(new[] { 1, 1, 1, 0, 0 }, Judgement.result.judgeCounts);

        // The last long note held past its tail and one Miss window is still judged before the end.
        scene = Play(new[] { Long(0, 1000, 2000) }, new[] { Key(1000, KeyCode.D), Key(2150, KeyCode.D, false) }, new Closet { gameMode = GAMEMODE.PLUS });
        scene.Run();
        Assert.Equal("result test score 1000000 rate 100 maxCombo 3 Perfect 1 Good 0 Bad 0 Poor 0 Miss 0 speed 3", scene.Result());
    }

    [Theory]
    [InlineData("hell", 1080, "judge 1083 Miss combo 0")]
    [InlineData("wide", 1080, "judge 1083 Perfect combo 1")]
    [InlineData("noobPro", 700, "judge 700 Perfect combo 1")]
    [InlineData("plus", 1080, "judge 1083 Miss combo 0")]
    public void CardGimmicksChangeTheJudging(string card, double pressMilliSec, string line)
    {
        // Without a card the press judged at 1083 would be Good, per the PLUS test; hell and plus
        // make it a Miss, UpdateJudgeMillSecRate(50) a Perfect, and noobPro makes a press 300 ms
        // early Perfect. Plus is switched before the first frame, the rest after Run(0).
        PlayScene scene = Play(new[] { Single(0, 1000) }, new[] { Key(pressMilliSec, KeyCode.D) });
        Judgement judgement = Judgement.Instance;
        if (card == "plus") judgement.SwitchPlusMode(true);
        scene.Run(0);
        if (card == "hell") judgement.SetupHellMode();
        if (card == "wide") judgement.UpdateJudgeMillSecRate(50);
        if (card == "noobPro") judgement.AddNoobProCard(CARD.NoobPro, 100);
        scene.Run();
        Assert.Equal(new[] { line }, scene.lines);
    }

    [Fact]
    public void HitSoundSkipsChordsAndRollsButNotALaterNote()
    {
        // Two notes that start together pressed 50 ms apart, a roll 17 ms later, and a note 500 ms later.
        PlayScene scene = Play(new[] { Single(0, 1000), Single(1, 1000), Single(2, 1067), Single(3, 1500) },
            new[] { Key(1000, KeyCode.D), Key(1050, KeyCode.F), Key(1067, KeyCode.J), Key(1500, KeyCode.K) });
        // 44100 / 60 = 735 samples per frame. At 1070 ms the hit sound holds five frames' worth,
        // 3675, from the 1000 ms press, so the 1050 and 1067 presses did not restart it; at 1510
        // the 1500 ms press has restarted it.
        int frameSamples = 44100 / 60;
        scene.Run(1070);
        Assert.Equal(5 * frameSamples, scene.hitSound.timeSamples);
        scene.Run(1510);
        Assert.Equal(frameSamples, scene.hitSound.timeSamples);
    }

    [Fact]
    public void AltTwoRaisesTheSpeedAndLaysTheNotesAgain()
    {
        PlayScene scene = Play(new[] { Single(0, 2000) }, new[] { Key(400, KeyCode.LeftAlt), Key(500, KeyCode.Alpha2), Key(2000, KeyCode.D) });
        scene.Run(1000);
        Assert.Equal(3.1f, User.Instance.UserSpeed);
        // Alt held from 400 ms with Alpha2 at 500 ms raises speed 3 by 0.1; the waiting note moves
        // to 2000 × 3.1 = 6200, compared to one decimal place.
        Assert.Equal(6200, Lines(scene)[0].noteList.Peek().transform.localPosition.y, 1);
        Assert.True(scene.seSound.isPlaying);
        scene.Run();
        Assert.Equal(new[] { "judge 2000 Perfect combo 1" }, scene.lines);
    }

    [Fact]
    public void AltOneAtTheMinimumLeavesTheSpeed()
    {
        PlayScene scene = Play(new[] { Single(0, 2000) }, new[] { Key(400, KeyCode.LeftAlt), Key(500, KeyCode.Alpha1) }, speed: User.MIN_USER_SPEED);
        scene.Run(1000);
        Assert.Equal(User.MIN_USER_SPEED, User.Instance.UserSpeed);
        Assert.False(scene.seSound.isPlaying);
    }
}
