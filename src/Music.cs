using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// 플레이 씬의 시계. Time comes from the playing audio; heights are taken at the user's speed.
/// </summary>
public class Music : Singleton<Music>
{
    /// <summary>
    /// 배속 1에서 1초 동안 내려가는 높이
    /// </summary>
    public const float FIXED_BEAT_HEIGHT = 1000;

    public Sheet sheet { get; private set; }
    public bool isSetMusic { get; private set; } = false;
    /// <summary>
    /// 음악 길이 (초)
    /// </summary>
    public float maxTime { get; private set; }
    public int maxSample { get; private set; }
    public double endMilliSec { get; private set; }
    /// <summary>
    /// 16분 음표 하나의 길이 (ms)
    /// </summary>
    public double notePerMilliSec { get; private set; }

    public double currentMilliSec => audioSource.timeSamples * 1000d / audioSource.clip.frequency;
    public int currentSample => audioSource.timeSamples;

    private AudioSource audioSource;
    private VideoPlayer videoPlayer;
    private AudioClip clip;
    private double heightPerMilliSec;

    public void InitMusic(AudioSource audioSource, VideoPlayer videoPlayer)
    {
        this.audioSource = audioSource;
        this.videoPlayer = videoPlayer;
        // The chart may be set up first, while the scene is still waking.
        audioSource.clip = clip;
    }

    public void SetupMusic(MusicBundle bundle)
    {
        sheet = bundle.sheet;
        clip = bundle.clip;
        if (audioSource != null) audioSource.clip = clip;
        maxTime = bundle.clip.length;
        maxSample = bundle.clip.samples;
        endMilliSec = maxTime * 1000d;
        notePerMilliSec = 60000d / sheet.bpm / 4;
        CalculateSize();
        isSetMusic = true;
    }

    public void ClearMusic()
    {
        isSetMusic = false;
        sheet = null;
        clip = null;
        OnStopMusic();
    }

    public void OnPlayMusic()
    {
        audioSource.Play();
        videoPlayer.Play();
    }

    public void OnStopMusic()
    {
        if (audioSource == null) return;
        audioSource.Stop();
        videoPlayer.Stop();
    }

    /// <summary>
    /// 배속이 바뀌면 ms당 높이를 다시 계산함
    /// </summary>
    public void CalculateSize()
    {
        heightPerMilliSec = FIXED_BEAT_HEIGHT * User.Instance.UserSpeed / 1000d;
    }

    public float MilliSecToHeight(double milliSec) => (float)(milliSec * heightPerMilliSec);
}
