/*
 * Shows the running combo and the accuracy in two texts, and hides the combo at zero.
 */
using TMPro;
using UnityEngine;

public class ComboUI : Singleton<ComboUI>
{
    [SerializeField] private TMP_Text comboText;
    [SerializeField] private TMP_Text rateText;

    /// <summary>
    /// 콤보 표시, 0이면 숨김
    /// </summary>
    public void OnCombo(int combo)
    {
        comboText.text = combo.ToString();
        // The text is still written when the combo is 0; only its display is turned off.
        comboText.enabled = combo > 0;
    }

    public void OnRate(float rate)
    {
        rateText.text = rate.ToString("0.00") + "%";
    }
}
