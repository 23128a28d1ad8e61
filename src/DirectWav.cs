/*
 * Plays the hit sound through one source. ChangeCurrent stops the source and loads the hit clip,
 * and Play does nothing while the static isMute is set.
 */
using UnityEngine;

/// <summary>
/// 타격음
/// </summary>
public class DirectWav : Singleton<DirectWav>
{
    public static bool isMute = false;

    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip hitClip;

    /// <summary>
    /// 씬의 타격음으로 준비함
    /// </summary>
    public void ChangeCurrent()
    {
        source.Stop();
        source.clip = hitClip;
    }

    public void Play()
    {
        if (!isMute) source.Play();
    }
}
