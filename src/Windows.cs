/// <summary>
/// 창 (팝업)
/// </summary>
public static class Windows
{
    /// <summary>
    /// 창이 플레이를 가리고 있는지
    /// </summary>
    public static bool isShowing = false;
}
