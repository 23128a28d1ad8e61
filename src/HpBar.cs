/*
 * Fills the HP image to hp divided by maxHp and tints it by that ratio; for example, 35 of 100
 * gives 0.35, which falls in the warning band.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpBar : MonoBehaviour
{
    [SerializeField] Image hpImage;
    [SerializeField] Color safeColor;
    [SerializeField] Color warningColor;
    [SerializeField] Color dangerColor;

    public void UpdateHp(float hp, float maxHp)
    {
        float ratio = hp / maxHp;
        hpImage.fillAmount = ratio;
        if (ratio <= 0.3f)
            hpImage.color = dangerColor;
        else if (ratio <= 0.7f)
            hpImage.color = warningColor;
        else hpImage.color = safeColor;
    }
}
