/// <summary>
/// 노트 종류
/// </summary>
public enum NOTE { Single, Long }

/// <summary>
/// 악보의 키 모드
/// </summary>
public enum KEY { Key4 }

/// <summary>
/// 판정. judgeRates, judgeKorea and the loops index by it, so the order stays.
/// </summary>
public enum JUDGE { Perfect, Good, Bad, Poor, Miss, None }

/// <summary>
/// 게임 중 발동하는 카드
/// </summary>
public enum CARD { None, NoobPro }

public enum GAMEMODE { OFF, AUTO, PLUS }

/// <summary>
/// 기어 스킨. RANDOM picks one of the skins the player has.
/// </summary>
public enum SKIN_MEMBER { SkinA, SkinB, SkinC, RANDOM }

/// <summary>
/// 레인 배치 패턴
/// </summary>
public enum PATTERN { DEFAULT, MIRROR, RANDOM }
