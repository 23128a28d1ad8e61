/// <summary>
/// 악보의 노트 하나. A value type: notes with the same values compare equal (Distinct), and a copy
/// edited by the generator leaves the sheet's own note unchanged.
/// </summary>
[System.Serializable]
public struct NoteData
{
    public NOTE type;
    /// <summary>
    /// 레인 (0 ~ 3)
    /// </summary>
    public int index;
    public double headMilliSec;
    public double tailMilliSec;
}
