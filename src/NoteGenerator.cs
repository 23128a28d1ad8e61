using System.Collections;
using UnityEngine;

/// <summary>
/// 플레이 씬의 노트 스크롤러. Play starts one frame after Start, once every Start has run.
/// </summary>
public class NoteGenerator : Generator
{
    public static new NoteGenerator Instance => Generator.Instance as NoteGenerator;

    protected override void StartGenerator()
    {
        StartCoroutine(IEStartGenerator());
    }

    private IEnumerator IEStartGenerator()
    {
        // The judge lines make their queues in Start, in no given order with this one.
        yield return null;

        SetupGenerator(User.Instance.selectedBundle);
        judgement.SetupNote(noteList);
        judgement.SwitchAutoPlay(BundlePackage.closet.gameMode == GAMEMODE.AUTO);
        music.OnPlayMusic();
    }

    private void Update()
    {
        if (!music.isSetMusic) return;

        UpdateMove();
        ShowingNote();
        ChangeSpeed();
    }

    /// <summary>
    /// 발동한 카드 표시
    /// </summary>
    public void ActiveCard(CARD card)
    {
        Debug.Log($"card {card}");
    }
}
