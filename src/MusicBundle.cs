using UnityEngine;

/// <summary>
/// 곡 하나: 파일 이름, 악보, 음악
/// </summary>
[System.Serializable]
public class MusicBundle
{
    public string rootFileName;
    public Sheet sheet;
    public AudioClip clip;
}

/// <summary>
/// 악보
/// </summary>
[System.Serializable]
public class Sheet
{
    public NoteData[] notes;
    public KEY key;
    public float bpm;
    /// <summary>
    /// 악보가 만들어진 게임 모드
    /// </summary>
    public GAMEMODE mode;

    /// <summary>
    /// 씬에 노트를 모두 깔았는지
    /// </summary>
    public bool isEndLoad { get; private set; } = false;

    public void OnEndLoad()
    {
        isEndLoad = true;
    }
}
