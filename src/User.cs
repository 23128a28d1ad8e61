/// <summary>
/// 유저의 배속, 싱크와 고른 곡
/// </summary>
public class User : Singleton<User>
{
    public const float MIN_USER_SPEED = 1.0f;
    public const float MAX_USER_SPEED = 10.0f;

    /// <summary>
    /// 판정 싱크 (ms)
    /// </summary>
    public static double SyncMilliSec = 0;
    /// <summary>
    /// 싱크바 기본 높이
    /// </summary>
    public static float NoteSyncHeight = 0;

    public float UserSpeed { get; set; } = 1;

    /// <summary>
    /// 플레이할 곡 (the play start sets it up)
    /// </summary>
    public MusicBundle selectedBundle { get; set; }
}
