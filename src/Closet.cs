using UnityEngine;

/// <summary>
/// 플레이어의 선택: 스킨, 패턴, 노트 모양, 게임 모드
/// </summary>
[System.Serializable]
public class Closet
{
    /// <summary>
    /// RANDOM 스킨으로 뽑힌 스킨. The notes read it, so they wear the gear's skin.
    /// </summary>
    public static SKIN_MEMBER randomSkinID = SKIN_MEMBER.SkinA;

    public SKIN_MEMBER skinID;
    /// <summary>
    /// 플레이어가 가진 스킨
    /// </summary>
    public SKIN_MEMBER[] haveSkins = { SKIN_MEMBER.SkinA };
    public PATTERN pattern;
    public bool isCircleNote;
    public bool isShowRate;
    public GAMEMODE gameMode;

    public bool isPlusMode => gameMode == GAMEMODE.PLUS;

    public SKIN_MEMBER GetRandomHaveSkin()
    {
        randomSkinID = haveSkins[Random.Range(0, haveSkins.Length)];
        return randomSkinID;
    }

    /// <summary>
    /// 장착한 게임 모드가 해당 모드인지
    /// </summary>
    public bool IsEquipMode(GAMEMODE mode) => gameMode == mode;
}
