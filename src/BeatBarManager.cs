/*
 * Lays one bar per beat across the whole song and hides bars whose time has passed. Setup rebuilds
 * the bars and sets the beat length that OnMove needs, so it must run first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 박자마다 놓이는 마디선
/// </summary>
public class BeatBarManager : MonoBehaviour
{
    [SerializeField] private RectTransform beatBarPrefab;
    [SerializeField] private Transform beatBarParent;

    private readonly List<RectTransform> beatBars = new List<RectTransform>();
    private double beatMilliSec;

    /// <summary>
    /// 음악 전체에 박자마다 선을 놓음 (again after a speed change)
    /// </summary>
    public void Setup()
    {
        Music music = Music.Instance;
        // Removing the old bars first lets Setup run again without leaving duplicates.
        foreach (RectTransform bar in beatBars)
            Destroy(bar.gameObject);
        beatBars.Clear();

        // At 120 bpm this is 500 ms, so bars sit at 0, 500, 1000 ms and so on, up to and including
        // endMilliSec.
        beatMilliSec = 60000d / music.sheet.bpm;
        for (double ms = 0; ms <= music.endMilliSec; ms += beatMilliSec)
        {
            RectTransform bar = Instantiate(beatBarPrefab, beatBarParent);
            bar.localPosition = new Vector3(0, music.MilliSecToHeight(ms), 0);
            beatBars.Add(bar);
        }
    }

    /// <summary>
    /// 지나간 선을 숨김
    /// </summary>
    public void OnMove()
    {
        double now = Music.Instance.currentMilliSec;
        for (int i = 0; i < beatBars.Count; i++)
            beatBars[i].gameObject.SetActive(i * beatMilliSec >= now);
    }
}
