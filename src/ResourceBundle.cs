using UnityEngine;

/// <summary>
/// 스킨마다 기어와 노트 그림
/// </summary>
[System.Serializable]
public class ResourceBundle
{
    /// <summary>
    /// SKIN_MEMBER 순서
    /// </summary>
    public GearBundle[] gearBundles;

    public GearBundle GetGearBundle(SKIN_MEMBER id) => gearBundles[(int)id];
}

/// <summary>
/// 스킨 하나의 기어 프리팹과 레인별 (←, ↓, ↑, →) 노트 그림
/// </summary>
[System.Serializable]
public class GearBundle
{
    public GearBack gearBasement;
    public GearBase gearBase;
    public Sprite[] singleNote;
    public Sprite[] singleNoteC;
    public Sprite[] longNote;
    public Sprite[] longNoteC;
}
