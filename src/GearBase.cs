/*
 * Holds a gear's lane buttons and writes the score and speed to its texts; the speed shows one
 * decimal, e.g. 3 as "3.0".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 기어 앞판: 레인 버튼, 점수, 배속
/// </summary>
public class GearBase : MonoBehaviour
{
    [SerializeField] private Toggle[] gearButtons;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private TMP_Text speedText;

    public Toggle[] GetGearButtons() => gearButtons;

    public void OnScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public void OnSpeed(float speed)
    {
        speedText.text = speed.ToString("0.0");
    }
}
