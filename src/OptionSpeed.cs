using UnityEngine;

/// <summary>
/// 배속 옵션 패널
/// </summary>
public class OptionSpeed : Singleton<OptionSpeed>
{
    [SerializeField] private CanvasGroup group;

    public void OnSwitchActive(bool isActive)
    {
        group.interactable = isActive;
    }
}
