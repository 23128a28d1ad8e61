using UnityEngine;

/// <summary>
/// 씬에 하나만 있는 컴포넌트. The one that wakes becomes Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this as T;
    }
}
