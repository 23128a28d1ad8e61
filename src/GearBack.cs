using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 기어 뒷판: 레인의 판정선들
/// </summary>
public class GearBack : MonoBehaviour
{
    /// <summary>
    /// 레인 순서, matching each line's index
    /// </summary>
    [SerializeField] private JudgeLine[] judgeLines;

    /// <summary>
    /// 에디터에서는 판정선을 끔
    /// </summary>
    public void Setup(bool isEditMode)
    {
        foreach (JudgeLine line in judgeLines)
            line.gameObject.SetActive(!isEditMode);
    }

    public void SetupButtons(Toggle[] buttons)
    {
        for (int i = 0; i < judgeLines.Length; i++)
            judgeLines[i].SetButton(buttons[i]);
    }

    public JudgeLine[] GetJudgeLines() => judgeLines;
}
