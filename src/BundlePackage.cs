/// <summary>
/// 씬 사이에 유지되는 플레이어의 선택과 리소스
/// </summary>
public static class BundlePackage
{
    public static Closet closet;
    public static ResourceBundle resourceBundle;
}
