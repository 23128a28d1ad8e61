/*
 * Shows the latest judgement as text with a two-color vertical gradient and plays an animation. A
 * 1.5-second timer then hides the text, and it only counts down while the game is not paused.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class JudgeUI : Singleton<JudgeUI>
{
    [SerializeField] private TMP_Text judgeText;
    [SerializeField] private Animation anim;
    [SerializeField] JudgeColor[] judgeColors;

    //판정 유지 시간
    private float showTime;

    private void Start()
    {
        StartCoroutine(ShowTime());
    }

    private IEnumerator ShowTime()
    {
        while (true)
        {
            if (!Generator.isPauseGame)
            {
                // Clamped to 0..10 so the timer never goes negative; the text stays enabled while
                // any time remains.
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0, 10);
                judgeText.enabled = showTime > 0f ? true : false;
            }
            yield return null;
        }
    }
    #region Method
    public void OnJudge(JUDGE judge)
    {
        // The JUDGE value indexes both the label array and judgeColors, so both need an entry for
        // every value that gets shown.
        int index = (int)judge;

        judgeText.text = judgeKorea[index];
        judgeText.enabled = true;
        anim.Play();
        
        JudgeColor judgeColor = judgeColors[index];
        judgeText.colorGradient = new VertexGradient(judgeColor.upColor, judgeColor.upColor, judgeColor.downColor, judgeColor.downColor);

        showTime = 1.5f;
    }
    #endregion Method

    [System.Serializable]
    public struct JudgeColor{
        public Color upColor;
        public Color downColor;
    };

    string[] judgeKorea = { "레게노", "킹아", "굳", "수듄", "응 아니야" };
}
