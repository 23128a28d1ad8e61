using UnityEngine;

/// <summary>
/// 키 설정
/// </summary>
public class Setting : Singleton<Setting>
{
    private readonly KeyCode[] mainKeys = { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K };
    // LongNote's lane order: ←, ↓, ↑, →
    private readonly KeyCode[] arrowKeys = { KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.RightArrow };

    /// <summary>
    /// 레인의 키. D F J K when isMain, else the arrows.
    /// </summary>
    public KeyCode GetKey(KEY key, int index, bool isMain) => isMain ? mainKeys[index] : arrowKeys[index];
}
