using UnityEngine;

public static class InputPressed
{
    /// <summary>
    /// Alt를 누른 채 이번 프레임에 누른 배속 키 (Alpha1, Alpha2), 없으면 None
    /// </summary>
    public static KeyCode UpdateSpeed()
    {
        if (!Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt)) return KeyCode.None;
        if (Input.GetKeyDown(KeyCode.Alpha1)) return KeyCode.Alpha1;
        if (Input.GetKeyDown(KeyCode.Alpha2)) return KeyCode.Alpha2;
        return KeyCode.None;
    }
}
