using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 단노트. It stands in its lane at the height of its head time and wears the equipped skin.
/// </summary>
public class Note : MonoBehaviour
{
    /// <summary>
    /// 레인 하나의 폭
    /// </summary>
    private const float LANE_WIDTH = 100;

    [SerializeField] protected Image noteImage;

    public NoteData data { get; private set; }
    public NOTE type => data.type;
    /// <summary>
    /// 이 노트의 콤보 수: 1, or for a long note its head plus one tick per long-note interval
    /// </summary>
    public int comboCount { get; private set; }
    /// <summary>
    /// 시간 순서. Notes that start together share it; it is not the lane.
    /// </summary>
    public int noteIndex => (int)data.headMilliSec;
    public RectTransform rectTransform => transform as RectTransform;

    public virtual void SetNote(KEY key, NoteData data, bool isEditMode = false)
    {
        this.data = data;
        comboCount = 1;
        if (data.type == NOTE.Long)
        {
            // Judgement ticks a held long note every 4 × notePerMilliSec.
            double interval = Music.Instance.notePerMilliSec * 4;
            comboCount = Mathf.Max(2, 1 + (int)((data.tailMilliSec - data.headMilliSec) / interval));
        }

        SKIN_MEMBER id = BundlePackage.closet.skinID == SKIN_MEMBER.RANDOM ? Closet.randomSkinID : BundlePackage.closet.skinID;
        GearBundle gearBundle = BundlePackage.resourceBundle.GetGearBundle(id);
        noteImage.sprite = BundlePackage.closet.isCircleNote ? gearBundle.singleNoteC[data.index] : gearBundle.singleNote[data.index];
        UpdatePosition();
    }

    public virtual void UpdatePosition()
    {
        transform.localPosition = new Vector3(LANE_WIDTH * (data.index - 1.5f), Music.Instance.MilliSecToHeight(data.headMilliSec), 0);
    }

    /// <summary>
    /// 스크롤러가 다시 맞춰졌을 때, 현재 배속의 높이에 다시 놓음
    /// </summary>
    public void ResyncPosition(double milliSec, Vector3 parentPosition)
    {
        UpdatePosition();
    }

    public virtual void HitSuccess()
    {
        noteImage.enabled = false;
    }

    /// <summary>
    /// 놓친 단노트는 그대로 지나감
    /// </summary>
    public virtual void HitFail() { }

    public virtual void OneAwayLongNote() { }

    public virtual void HitEnd() { }

    public virtual void ResetNote()
    {
        noteImage.enabled = true;
    }
}
