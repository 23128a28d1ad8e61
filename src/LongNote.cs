/*
 * Extends a note with a tail image and a line image that stretch from the head time to the tail
 * time. Setting the note picks the lane's sprites from the skin's gear bundle, circle or regular,
 * and starts unmaskable and white. A hit turns masking on, a failure turns it off and greys the
 * images, and the end of the hold hides the line and tail.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 롱노트
/// </summary>
public class LongNote : Note
{
    // 비활성화 시킬 색깔
    private Color disableColor = new Color(0.6f, 0.6f, 0.6f, 0.7f);
    [SerializeField] protected Image tailNoteImage;
    [SerializeField] protected Image lineImage;

    public override void SetNote(KEY key, NoteData data, bool isEditMode = false)
    {
        base.SetNote(key, data, isEditMode);
        SwitchMaskable(false);
        // The lane index picks from the skin's sprite arrays, so it must be within their range.
        SetNote(data.index);
        SwitchColor(true);
    }

    /// <summary>
    /// 해당 index에 스킨 적용
    /// </summary>
    /// <param name="index"></param>
    public void SetNote(int index)
    {
        SetNote(BundlePackage.closet.skinID, index);
    }

    /// <summary>
    /// 해당 스킨 id에 index의 스킨 적용
    /// </summary>
    /// <param name="id">스킨의 index 번호</param>
    /// <param name="index">스킨을 이루는 상하좌우 4방향 Rotation값. index가 0이면 ←, 1이면 ↓, 2면 ↑, 3이면 →로 표시됨</param>
    public void SetNote(SKIN_MEMBER id, int index)
    {
        GearBundle gearBundle = null;
        // For a RANDOM skin, the sprites come from Closet.randomSkinID rather than from a new
        // pick.
        if (id == SKIN_MEMBER.RANDOM)
            gearBundle = BundlePackage.resourceBundle.GetGearBundle(Closet.randomSkinID);
        else
            gearBundle = BundlePackage.resourceBundle.GetGearBundle(id);

        bool isC = BundlePackage.closet.isCircleNote;
        noteImage.sprite = isC ? gearBundle.singleNoteC[index] : gearBundle.singleNote[index];
        tailNoteImage.sprite = isC ? gearBundle.singleNoteC[index] : gearBundle.singleNote[index];
        lineImage.sprite = isC ? gearBundle.longNoteC[index] : gearBundle.longNote[index];
    }

    public override void UpdatePosition()
    {
        //기준 점 - 머리
        base.UpdatePosition();

        float headY = transform.localPosition.y;
        float tailY = Music.Instance.MilliSecToHeight(data.tailMilliSec);

        // The body height is tail minus head, e.g. head 200 and tail 500 give 300; Generator reads
        // this height to decide visibility.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, tailY - headY);
    }

    public override void HitSuccess()
    {
        base.HitSuccess();
        // Lets a parent mask clip the images once the note has been hit.
        SwitchMaskable(true);
    }

    public override void HitFail()
    {
        base.HitFail();
        SwitchMaskable(false);
        SwitchColor(false);
    }

    public override void OneAwayLongNote()
    {
        SwitchColor(false);
    }

    public override void HitEnd()
    {
        if (lineImage != null) lineImage.enabled = false;
        if (tailNoteImage != null) tailNoteImage.enabled = false;
    }

    public override void ResetNote()
    {
        base.ResetNote();

        // Re-enables the tail and line that HitEnd hid, so a reset note shows in full again.
        tailNoteImage.enabled = true;
        lineImage.enabled = true;

        SwitchMaskable(false);
        SwitchColor(true);
    }

    private void SwitchMaskable(bool isOn)
    {
        noteImage.maskable = isOn;
        tailNoteImage.maskable = isOn;
        lineImage.maskable = isOn;
    }

    private void SwitchColor(bool isAlive)
    {
        noteImage.color = isAlive ? Color.white : disableColor;
        tailNoteImage.color = isAlive ? Color.white : disableColor;
        lineImage.color = isAlive ? Color.white : disableColor;
    }
}
