/*
 * Loading screen. Setup hides the background and empties the slider, UpdateSlider sets its fill
 * from 0 to 1, and ActiveBackground shows the background.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 로딩 화면: 배경과 진행 슬라이더
/// </summary>
public class LoadingPanel : MonoBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private Image slider;

    public void Setup()
    {
        background.enabled = false;
        slider.fillAmount = 0;
    }

    public void UpdateSlider(float value)
    {
        slider.fillAmount = value;
    }

    public void ActiveBackground()
    {
        background.enabled = true;
    }
}
