using UnityEngine;

/// <summary>
/// 효과음
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public enum SE { SlideMove }

    [SerializeField] private AudioSource seSource;
    /// <summary>
    /// SE 순서의 효과음
    /// </summary>
    [SerializeField] private AudioClip[] seClips;

    public void PlaySe(SE se)
    {
        seSource.clip = seClips[(int)se];
        seSource.Play();
    }
}
