/*
 * Replays one recorded play without a player. PlayFile.Read turns JSON into the player's choices,
 * speed, music length, chart and key events. Build clears the scene and registers blank gear skins
 * and silent clips. It then wires the scene's components by reflection under an inactive root,
 * which is switched on last. Run steps fixed frames and feeds each key event to Input once the
 * music clock reaches it. The Judgement events append printed lines and set isEnd, and Result
 * formats the final score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Wak.UserRecord;

/// <summary>
/// A key pressed (down) or released at a music time.
/// </summary>
public class KeyEvent
{
    /// <summary>
    /// Music time in milliseconds, compared against Music.currentMilliSec in Run; the file may list
    /// events in any order.
    /// </summary>
    public double ms;
    public KeyCode key;
    public bool down;
}

/// <summary>
/// The input file: the player's choices, the user speed, the music's length in seconds, the chart and the key events.
/// </summary>
public class PlayFile
{
    public Closet closet;
    public float speed;
    public float musicLength;
    public MusicBundle bundle;
    public KeyEvent[] keys;

    /// <summary>
    /// Fields, not properties, are read (IncludeFields), and enums such as KeyCode may be written
    /// by name, e.g. "key": "D".
    /// </summary>
    public static PlayFile Read(string json) => JsonSerializer.Deserialize<PlayFile>(json,
        new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } });
}

/// <summary>
/// The engine's part: builds the play scene in code as the scene file would, and runs its frames.
/// </summary>
public class PlayScene
{
    public const float FRAME = 1f / 60;
    /// <summary>
    /// Sample rate of every generated clip, so one second is 44100 samples.
    /// </summary>
    const int FREQUENCY = 44100;

    /// <summary>
    /// A line a judgement, as it happened.
    /// </summary>
    public readonly List<string> lines = new List<string>();
    public Action<string> print;
    /// <summary>
    /// Set by the onEndJudge listener; Run stops on the next loop check.
    /// </summary>
    public bool isEnd;
    public Transform gearBackPivot, gearBasePivot;
    public AudioSource hitSound, seSound;

    KeyEvent[] keys;
    /// <summary>
    /// Index of the first sorted key event not yet given to Input.
    /// </summary>
    int nextKey;
    float musicLength;

    public GearBack gearBack => gearBackPivot.GetChild(0).GetComponent<GearBack>();
    public GearBase gearBase => gearBasePivot.GetChild(0).GetComponent<GearBase>();

    public static PlayScene Build(PlayFile file)
    {
        Engine.ClearScene();
        // OrderBy is stable, so two events at the same ms, such as a release and a press of one
        // key, keep their file order.
        var scene = new PlayScene { keys = file.keys.OrderBy(k => k.ms).ToArray(), musicLength = file.musicLength };

        // Prefab assets sit under an inactive object, so they never wake.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        BundlePackage.closet = file.closet;
        // GetGearBundle indexes this array by (int)SKIN_MEMBER; dropping RANDOM, the last value,
        // keeps SkinA at 0, SkinB at 1 and SkinC at 2.
        BundlePackage.resourceBundle = new ResourceBundle
        {
            gearBundles = Enum.GetValues<SKIN_MEMBER>().Where(s => s != SKIN_MEMBER.RANDOM).Select(s => Gear(s, prefabs)).ToArray()
        };
        // The chart's clip is silence as long as musicLength, e.g. 90.5 s gives 3,991,050 samples,
        // so Music's length and clock follow the file.
        file.bundle.clip = Clip(file.bundle.rootFileName, file.musicLength);

        // The scene's objects wake together once their fields are set, the managers first.
        var root = new GameObject("PlayScene", typeof(RectTransform));
        root.SetActive(false);
        Transform r = root.transform;
        Make<Camera>(r, "Main Camera");
        Music music = Make<Music>(r, "Music");
        User user = Make<User>(r, "User");
        // These are set before activation because the generator reads selectedBundle when it
        // starts.
        user.UserSpeed = file.speed;
        user.selectedBundle = file.bundle;
        Make<Setting>(r, "Setting");
        scene.hitSound = Make<AudioSource>(r, "HitSound");
        Make<DirectWav>(r, "DirectWav", ("source", scene.hitSound), ("hitClip", Clip("hit", 1)));
        scene.seSound = Make<AudioSource>(r, "SE");
        Make<AudioManager>(r, "AudioManager", ("seSource", scene.seSound), ("seClips", new[] { Clip("slide", 1) }));
        // Five default colours, one for each judge from Perfect to Miss.
        Make<JudgeUI>(r, "JudgeUI", ("judgeText", Make<TMP_Text>(r, "JudgeText")), ("anim", Make<Animation>(r, "JudgeAnimation")),
            ("judgeColors", new JudgeUI.JudgeColor[5]));
        Make<ComboUI>(r, "ComboUI", ("comboText", Make<TMP_Text>(r, "Combo")), ("rateText", Make<TMP_Text>(r, "Rate")));

        var onHitNote = new UnityEvent<JUDGE, int>();
        onHitNote.AddListener((judge, combo) => scene.Print(judge, combo));
        var onMissNote = new UnityEvent();
        onMissNote.AddListener(() => scene.Print(JUDGE.Miss, 0));
        var onEndJudge = new UnityEvent();
        onEndJudge.AddListener(() => scene.isEnd = true);
        // The field names must match Judgement's fields, since Set looks them up by name.
        Judgement judgement = Make<Judgement>(r, "Judgement", ("onHitNote", onHitNote), ("onMissNote", onMissNote), ("onEndJudge", onEndJudge));

        Note note = Make<Note>(prefabs, "Note");
        Set(note, ("noteImage", note.gameObject.AddComponent<Image>()));
        note.rectTransform.sizeDelta = new Vector2(100, 50);
        LongNote longNote = Make<LongNote>(prefabs, "LongNote");
        Set(longNote, ("noteImage", longNote.gameObject.AddComponent<Image>()), ("tailNoteImage", Make<Image>(longNote.transform, "Tail")),
            ("lineImage", Make<Image>(longNote.transform, "Line")));

        NoteGenerator generator = Make<NoteGenerator>(r, "NoteGenerator");
        Transform g = generator.transform;
        scene.gearBackPivot = Child(r, "GearBackPivot");
        scene.gearBasePivot = Child(r, "GearBasePivot");
        // The pivots exist before this call because the placeholder gears are made inside them.
        Set(generator, ("musicAudio", music.gameObject.AddComponent<AudioSource>()), ("musicVideo", music.gameObject.AddComponent<VideoPlayer>()),
            ("noteParent", Child(g, "Notes")), ("notePrefab", note), ("longNotePrefab", longNote), ("syncPivot", Child(r, "SyncBar")),
            ("beatManager", Make<BeatBarManager>(r, "BeatBarManager", ("beatBarPrefab", Child(prefabs, "BeatBar")), ("beatBarParent", Child(g, "BeatBars")))),
            ("gearBackPivot", scene.gearBackPivot), ("gearBack", Make<GearBack>(scene.gearBackPivot, "Placeholder")),
            ("gearBasePivot", scene.gearBasePivot), ("gearBase", Make<GearBase>(scene.gearBasePivot, "Placeholder")),
            ("judgement", judgement));
        // Activating the root wakes every object under it; Start runs only on the first
        // Engine.Frame.
        root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Runs frames of 1/60 s, pressing and releasing keys at the first frame at or past their music time,
    /// until judging ends or the music reaches untilMilliSec.
    /// </summary>
    public void Run(double untilMilliSec = double.MaxValue)
    {
        Music music = Music.Instance;
        // The loop has a hard limit of five seconds past the music, e.g. 90 s of music allows
        // about 5700 frames if judging never ends.
        for (int frame = 0; !isEnd && frame * FRAME < musicLength + 5; frame++)
        {
            // Until the generator has set the music up, keys wait, so none are lost before play
            // starts.
            if (music.isSetMusic)
            {
                // Returns before feeding keys, so an event at exactly untilMilliSec is not
                // pressed.
                if (music.currentMilliSec >= untilMilliSec) return;
                // Keys are fed before Engine.Frame so this frame's Update sees them; Press marks a
                // key as down only if it was not already held, and Frame clears the down set at
                // its end.
                for (; nextKey < keys.Length && keys[nextKey].ms <= music.currentMilliSec; nextKey++)
                    if (keys[nextKey].down) Input.Press(keys[nextKey].key);
                    else Input.Release(keys[nextKey].key);
            }
            Engine.Frame(FRAME);
        }
    }

    public string Result()
    {
        ScoreBase result = Judgement.result;
        int[] count = result.judgeCounts;
        // Invariant culture keeps '.' as the decimal mark; the count indices follow the JUDGE
        // order.
        return FormattableString.Invariant($"result {result.rootFileName} score {result.score} rate {result.rate:0.##} maxCombo {result.maxCombo} Perfect {count[0]} Good {count[1]} Bad {count[2]} Poor {count[3]} Miss {count[4]} speed {User.Instance.UserSpeed:0.##}");
    }

    void Print(JUDGE judge, int combo)
    {
        // The clock is read when the event fires and rounded to a whole millisecond.
        string line = FormattableString.Invariant($"judge {Music.Instance.currentMilliSec:0} {judge} combo {combo}");
        lines.Add(line);
        print?.Invoke(line);
    }

    // A gear skin: the back with four judge lines, the base with four lane buttons, and blank sprites named for skin and lane.
    static GearBundle Gear(SKIN_MEMBER skin, Transform prefabs)
    {
        // One hit effect is shared by all four judge lines of this skin.
        ParticleSystem hitEffect = Make<ParticleSystem>(prefabs, "HitEffect");
        GearBack back = Make<GearBack>(prefabs, $"{skin} GearBack");
        GearBase gearBase = Make<GearBase>(prefabs, $"{skin} GearBase");
        var judgeLines = new JudgeLine[4];
        var buttons = new Toggle[4];
        // Four lanes, matching KEY.Key4 and the four keys Setting maps.
        for (int i = 0; i < 4; i++)
        {
            JudgeLine line = judgeLines[i] = Make<JudgeLine>(back.transform, $"JudgeLine{i}");
            Set(line, ("index", i), ("lineRect", line.transform), ("lineImage", line.gameObject.AddComponent<Image>()),
                ("hitPivot", Child(line.transform, "HitPivot")), ("hitEffect", hitEffect));
            buttons[i] = Make<Toggle>(gearBase.transform, $"Button{i}");
        }
        Set(back, ("judgeLines", judgeLines));
        Set(gearBase, ("gearButtons", buttons), ("scoreText", Make<TMP_Text>(gearBase.transform, "Score")),
            ("speedText", Make<TMP_Text>(gearBase.transform, "Speed")));
        // The sprites carry only a name, four for each kind, which Note.SetNote picks by lane
        // index.
        Sprite[] Sprites(string kind) => Enumerable.Range(0, 4).Select(i => new Sprite { name = $"{skin} {kind} {i}" }).ToArray();
        return new GearBundle
        {
            gearBasement = back, gearBase = gearBase,
            singleNote = Sprites("single"), singleNoteC = Sprites("singleC"), longNote = Sprites("long"), longNoteC = Sprites("longC")
        };
    }

    static RectTransform Child(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return (RectTransform)go.transform;
    }

    /// <summary>
    /// The component is added to a new RectTransform child, and then its fields are filled.
    /// </summary>
    public static T Make<T>(Transform parent, string name, params (string field, object value)[] fields) where T : Component
    {
        T component = Child(parent, name).gameObject.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    // Sets serialized fields, private ones included, as the scene file would.
    public static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            FieldInfo info = null;
            // DeclaredOnly makes each type in the chain answer for itself, so private fields of
            // base classes are found; a name that no class declares ends in a
            // NullReferenceException once BaseType returns null.
            for (Type t = target.GetType(); info == null; t = t.BaseType)
                info = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.SetValue(target, value);
        }
    }

    /// <summary>
    /// Mono, not streamed; the sample count is truncated, e.g. 1 s gives 44100.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * FREQUENCY), 1, FREQUENCY, false);
}
