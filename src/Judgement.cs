using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Wak.UserRecord;

public class Judgement : Singleton<Judgement>
{
    public static ScoreBase result = null;

    [Header("Event")]
    [SerializeField] private UnityEvent<JUDGE, int> onHitNote;
    [SerializeField] private UnityEvent onMissNote;
    [SerializeField] protected UnityEvent onEndJudge;


    protected Music music = null;

    private DirectWav hitSource = null;

    /// <summary>
    /// 자동 모드  
    /// </summary>
    [SerializeField] private bool isAutoPlay = false;

    [SerializeField] private bool isPlusMode = false;

    /// <summary>
    /// 하드 게이지 표기 여부
    /// </summary>
    private bool isShowRate = false;

    /* 채보 판정이 일어나는 판정선 */
    private JudgeLine[] judgeLines = null;

    /// <summary>
    /// 판정 타입 (JUDGE Enum) 배열
    /// </summary>
    private JUDGE[] judgeTypes = null;

    /// <summary>
    /// 기록
    /// </summary>
    private Record record = null;

    /* 계산 점수 UI */
    protected ComboUI comboUI = null;
    protected JudgeUI judgeUI = null;

    /// <summary>
    /// 채보에 노트들을 넣었는지 처리
    /// </summary>
    protected bool isSetupJudgement = false;

    /// <summary>
    /// 남아있는 노트들의 개수
    /// </summary>
    protected int remainingNote = 0;

    /// <summary>
    /// 노트가 모두 제거된 (곡이 끝나는) 시간
    /// </summary>
    private double lastNoteMilliSec = 0;

    /// <summary>
    /// 마지막 입력이 실행된 시간
    /// </summary>
    private double lastInputMilliSec = -9999;

    private int lastHitNoteIndex = -1;

    /* 판정을 받는 각 판정선 사이의 시간. 배속에 따라 조절됩니다. */
    public const double ONE_FRAME_MILLISEC = 16.67; // 1초 동안 60프레임, 1/60초 딜레이

    private double JUDGE_FRAME_MILLISEC = 0;
    /// <summary>
    /// Window multipliers, indexed by the JUDGE value, so the enum order must be Perfect, Good,
    /// Bad, Poor, Miss.
    /// </summary>
    private readonly double[] judgeRates = { /* Perfect */1, /* Good */1.3, /* Bad */2, /* Poor */2.3, /* Miss */2.5 };

    /// <summary>
    /// 해당 JUDGE 밀리초 계산
    /// </summary>
    private Dictionary<JUDGE, double> judgeMillSec = null;

    /// <summary>
    /// 현재 판정이 Miss로 간주될 최소판정으로 Bad가 될 수도 있음 
    /// </summary>
    protected JUDGE cutJudge = JUDGE.Miss;

    private double longNoteOffsetTime = 0;
    #region Method
    protected void Start()
    {
        music = Music.Instance;
        comboUI = ComboUI.Instance;
        judgeUI = JudgeUI.Instance;

        hitSource = DirectWav.Instance;

        result = new ScoreBase();

        judgeTypes = new JUDGE[5];
        for (int i = 0; i < judgeTypes.Length; i++)
            judgeTypes[i] = (JUDGE)(i);

        isShowRate = BundlePackage.closet.isShowRate;
    }

    public void Setup()
    {
           

        isPlusMode = BundlePackage.closet.isPlusMode;

        var gameMode = BundlePackage.closet.gameMode;
        switch (gameMode)
        {
            case GAMEMODE.OFF:
            case GAMEMODE.AUTO:
                // Base window for normal and auto play. Example: Miss = 71.681 × 2.5 ≈ 179 ms.
                JUDGE_FRAME_MILLISEC = 71.681;
                cutJudge = JUDGE.Miss;
                break;
            case GAMEMODE.PLUS:
                // PLUS has tighter windows, and Bad and worse count as a miss.
                JUDGE_FRAME_MILLISEC = 46.676;
                cutJudge = JUDGE.Bad;
                break;
        }

        //판정 딜레이 초기화
        judgeMillSec = new Dictionary<JUDGE, double>();
        // Any game mode not listed keeps the previous window and cut.
        for (int i = (int)JUDGE.Perfect; i < (int)JUDGE.Miss + 1; i++)
        {
            judgeMillSec.Add((JUDGE)i, JUDGE_FRAME_MILLISEC * judgeRates[i]);
        }

        // A held long note scores one extra combo tick every 4 × notePerMilliSec.
        longNoteOffsetTime = Music.Instance.notePerMilliSec * 4;
    }

    /// <summary>
    /// 악보를 시작하기전, 판정선을 세팅함
    /// </summary>
    public void SetupJudgeLine(JudgeLine[] judgeLines)
    {
        this.judgeLines = judgeLines;
    }

    public void SetupHellMode()
    {
        cutJudge = JUDGE.Good;
    }

    public void UpdateJudgeMillSecRate(float ratio)
    {
        addingRatio += ratio;
        for (int i = (int)JUDGE.Perfect; i < (int)JUDGE.Miss + 1; i++)
        {
            // addingRatio adds up over calls; each 1.0 adds 1% of the base frame to every window,
            // not to the rate.
            judgeMillSec[(JUDGE)i] = JUDGE_FRAME_MILLISEC * (judgeRates[i] + addingRatio * 0.01f);
        }
    }

    /// <summary>
    /// 낙하식 채보 노트를 판정선에 넣어주기
    /// </summary>
    /// <param name="notes"></param>
    public void SetupNote(List<Note> notes)
    {
        List<Note> sectionedNote = new List<Note>();

        //bundle에 져장된 악보의 노트 ms를 음악 중 ms로 변환 후 노트 출력되는 구간 지정
        double noteMax = (((double)music.currentSample / music.maxSample) * music.maxTime) * 1000; // ms

        foreach (Note note in notes)
        {
            // Keeps only notes that can still be judged, meaning not past the Miss window, and
            // that do not start after the end time, so a mid-song start skips earlier notes.
            if (noteMax - note.data.headMilliSec <= judgeMillSec[JUDGE.Miss]
                && note.data.headMilliSec <= music.endMilliSec)
            {
                sectionedNote.Add(note);
            }
        }

        //재 선언
        notes = sectionedNote;


        foreach (JudgeLine jl in judgeLines)
            jl.noteList.Clear();

        foreach (Note note in notes)
        {
            int index = note.data.index;
            // Each lane keeps its notes in queue order, so the notes must already be sorted by
            // time, which CreateNote ensures.
            judgeLines[index].noteList.Enqueue(note);
        }


        int comboLength = notes.Select(n => n.comboCount).Sum();
        bool hasEquipMode;
        try
        {
            hasEquipMode = BundlePackage.closet.IsEquipMode(User.Instance.selectedBundle.sheet.mode);
        }
        catch
        {
            hasEquipMode = false;
        }

        record = new Record(cutJudge, notes.Count, comboLength, hasEquipMode);
        record.rootFileName = Generator.playMusicName;

        /* 마지막 노트 지정만하고 플래그 Bool이 없어서 곡 끝나는 판정이 난다면 End로 전환되는 로직 */
        double maxMilliSec = music.maxTime * 1000;
        double lastNoteTime = -2000;
        for (int i = 0; i < notes.Count; i++)
        {
            if (lastNoteTime < notes[i].data.tailMilliSec)
                lastNoteTime = notes[i].data.tailMilliSec;
        }
        // The end of judging is the last tail plus two Miss windows, as long as a held long note is
        // still judged, capped at the clip length. With no notes judging ends immediately.
        if (lastNoteTime > maxMilliSec)
            lastNoteMilliSec = maxMilliSec;
        else
            lastNoteMilliSec = lastNoteTime + judgeMillSec[JUDGE.Miss] * 2;

        isSetupJudgement = true;

        //해당 채보에 등록된 노트들 개수도 판정선에 설정함.
        remainingNote = notes.Count;

        lastInputMilliSec = -9999;
        lastHitNoteIndex = -1;
    }

    /// <summary>
    /// 오토 판정 스위치
    /// </summary>
    /// <param name="isAutoPlay"></param>
    public void SwitchAutoPlay(bool isAutoPlay) => this.isAutoPlay = isAutoPlay;

    /// <summary>
    /// 플러스모드 판정 스위치
    /// </summary>
    /// <param name="isPlusMode"></param>
    public void SwitchPlusMode(bool isPlusMode)
    {
        this.isPlusMode = isPlusMode;
        BundlePackage.closet.gameMode = isPlusMode ? GAMEMODE.PLUS : GAMEMODE.OFF;
    }

    /// <summary>
    /// 퍼펙트 시간 반환
    /// </summary>
    public double GetPerfectJudgeMilliSec()
    {
        try
        {
            return judgeMillSec[JUDGE.Perfect];
        }
        catch (System.Exception)
        {
            return 0;
        }
    }

    protected void LateUpdate()
    {
        /* 예외처리 */
        if (!music.isSetMusic || Windows.isShowing) return;

        UserInput();
        MissCheck();
        EndJudgeCheck();
    }

    /* 곡 끝나는 판정 */
    protected void EndJudgeCheck()
    {
        if (!isSetupJudgement) return;

        if (lastNoteMilliSec <= music.currentMilliSec)
        {
            isSetupJudgement = false;
            onEndJudge?.Invoke();
        }
    }

    /// <summary>
    /// 채보에서 판정 처리된 노트들을 전부 제거함. 노트가 다 지워졌으면 사용자의 기록을 기록 리스트에 넘겨줌 (해당 기록 생성되었으면 Save 함수 호출시킴)
    /// </summary>
    private void RemoveRemaining(Note note, bool isMiss = false)
    {
        /* 모든 노트가 판정처리 되었을 때 모든 노트를 제거하는게 아니라, 카운트만 감소시킴 (또한, 롱노트를 판정처리 안하고 Miss여도 노트 카운트 감소함) */
        remainingNote--;
        // When the last note resolves, the end time moves up to that note, so EndJudgeCheck fires
        // on the next frame and the result is filled in.
        if (remainingNote <= 0) //남은 노트가 0일때 스코어 결산함
        {
            if (note.type == NOTE.Long)
            {
                lastNoteMilliSec = note.data.tailMilliSec;
            }
            else if (note.type == NOTE.Single)
            {
                lastNoteMilliSec = note.data.headMilliSec;
            }
            result.Setup(record.GetScoreBase());
        }
    }

    /// <summary>
    /// JUDGE 값, UnityEvent 받아 처리함
    /// </summary>
    protected virtual void HitNote(JUDGE judge, JUDGE recordJudge)
    {
        //판정 처리함
        record.AddJudge(judge, recordJudge);

        //점수 계산
        if (judge >= cutJudge)  //Miss
        {
            onMissNote?.Invoke();
        }
        else  //Perfect ~ Poor
        {
            onHitNote?.Invoke(judge, record.Combo);
        }

        //콤보 처리함
        comboUI.OnCombo(record.Combo);

        //게이지 처리
        Generator.Instance.OnGetScore(record.noteScore.score);

        if (isShowRate) comboUI.OnRate(record.noteScore.rate);

        //판정 UI 처리함
        judgeUI.OnJudge(judge);
    }

    /// <summary>
    /// 현재 시간과 노트 시간을 비교해서 판정 결과물을 뱉어냄.
    /// </summary>
    /// <returns></returns>
    protected virtual JUDGE TryJudge(double noteTime, double ratio = 1)
    {
        double realTime = music.currentMilliSec;
        JUDGE result = JUDGE.None;

        for (int i = (int)JUDGE.Perfect; i < (int)JUDGE.Miss + 1; i++)
        {
            /* 판정 시간 */
            double underMS = noteTime - judgeMillSec[(JUDGE)i] * ratio * 0.92;
            double upperMS = noteTime + judgeMillSec[(JUDGE)i] * ratio * 1.08;

            if (underMS <= realTime && realTime <= upperMS)
            {
                result = (JUDGE)i;
                break;
            }
        }
        
        /* NoobPro기믹 */
        if(result >= cutJudge && noobProPersent > 0 && Random.value * 100 < noobProPersent)
        {
            result = JUDGE.Perfect;
            NoteGenerator.Instance.ActiveCard(noobProCard);
        }

        // Autoplay always forces Perfect, even outside every window.
        if (isAutoPlay) result = JUDGE.Perfect;

        return result;
    }

    /// <summary>
    /// 본격적인 롱노트 판정 코루틴
    /// </summary>
    /// <param name="line"></param>
    /// <param name="key"></param>
    /// <param name="longNote"></param>
    /// <returns></returns>
    private IEnumerator IELongNote(Note longNote, JudgeLine line, JUDGE hitJudge, KeyCode key)
    {
        // 처음 누른 경우 판정 크게
        HitNote(hitJudge, JUDGE.None);

        // The head already used one combo, so the ticks cover the rest. The final Perfect carries
        // hitJudge as its recorded grade; -1 marks ticks that are not recorded as a grade.
        int hitCount = longNote.comboCount - 1;
        /* 시간 계산 */
        double time = longNote.data.headMilliSec;
        double tailMilliSec = longNote.data.tailMilliSec;
        double nextHitTime = time + longNoteOffsetTime;
        double lastMilliSec = tailMilliSec + judgeMillSec[JUDGE.Miss] * 2;
        // In PLUS mode one tick is kept back, so the release must be judged to earn it.
        int lastPressHitCount = isPlusMode ? 1 : 0;

        bool isMiss = false;
        /* 채보 시작 즉시 노트 누르거나 자동으로 누르거나 */
        while (hitCount > 0)
        {
            if (!Generator.isPauseGame)
            {
                double realTime = music.currentMilliSec;

                /* PLUS모드가 아니라면 */
                if (hitCount > lastPressHitCount)
                {
                    /* Long, 시간이 됐을 때 */
                    if (realTime >= tailMilliSec || realTime >= nextHitTime)
                    {
                        hitCount--;
                        nextHitTime += longNoteOffsetTime;

                        // 체크할때마다 다음 체크시간 설정
                        HitNote(JUDGE.Perfect, hitCount <= 0 ? hitJudge : (JUDGE)(-1));
                        line.HitEffect();
                    }
                }

                /* 롱 노트 뗐을 때 꼬리 체크 */
                bool isNoteEnd = false;
                if (isAutoPlay && tailMilliSec <= realTime)
                	isNoteEnd = true;
                else if (!isAutoPlay)
	                isNoteEnd = !Input.GetKey(key);
                    
                if (isNoteEnd)
                {
                    // In PLUS mode the release window is 1.6 times wider. Releasing outside every
                    // window is a miss and drops the remaining ticks.
                    if (TryJudge(tailMilliSec, isPlusMode ? 1.6f : 1) == JUDGE.None)
                    {
                        HitNote(JUDGE.Miss, JUDGE.Miss);
                        isMiss = true;
                        /* 롱노트 끝판정 실패시 노트를 비활성 색으로 표시 */
                        longNote.OneAwayLongNote();
                        break;
                    }

                    // A release on time pays out all remaining ticks at once.
                    for (int j = 0; j < hitCount; j++)
                    {
                        // 판정 갱신
                        HitNote(JUDGE.Perfect, j == hitCount - 1 ? hitJudge : (JUDGE)(-1));
                    }

                    // 처리 완료 했으면 히트 이펙트
                    line.HitEffect();
                    longNote.HitEnd();
                    break;//HitNote 했으면 탈출
                }
                else // 계속 눌렀는데 꼬리 안뗐으면
                {
                    // A key held more than two Miss windows past the tail is counted as a miss.
                    if (realTime > lastMilliSec) // 롱노트 끝판정이 지난다면 판정하고 탈출
                    {
                        HitNote(JUDGE.Miss, JUDGE.Miss);
                        isMiss = true;
                        break;//HitNote 했으면 탈출
                    }
                }
            }
            yield return null;
        }

        // Counted exactly once per long note, whichever way the loop ends.
        RemoveRemaining(longNote, isMiss);
    }

    private float addingRatio = 0;
    /* 각 판정 라인에 해당하는 키 입력됨 */
    protected void UserInput()
    {
        double realTime = music.currentMilliSec;

        for (int i = 0; i < judgeLines.Length; i++)
        {
            JudgeLine line = judgeLines[i];
            line.Press(!isAutoPlay && Input.GetKey(line.mainKey));

            /* 해당 판정선에 존재하는 노트 활성화 되고 */
            if (line.noteList.Count > 0)
            {
                bool isInput = false;
                double noteTime = line.noteList.Peek().data.headMilliSec;
                if (isAutoPlay && noteTime <= realTime)
                {
                    isInput = true;
                }
                else if (!isAutoPlay)
                {
                    isInput = Input.GetKeyDown(line.mainKey);
                }

                if (isInput)
                {
                    Note note = line.noteList.Peek();
                    /* 판정됨 */
                    JUDGE hitJudge = TryJudge(noteTime);
                    if (hitJudge != JUDGE.None)
                    {
                        bool isNormal = note.data.type == NOTE.Single;
                        note = line.noteList.Dequeue();
                        /* 몇몇은 Miss 처리임 */
                        if (hitJudge >= cutJudge)
                        {
                            HitNote(hitJudge, hitJudge);
                            note.HitFail();
                            RemoveRemaining(note);
                        }
                        else
                        {
                            bool isSameIndex = lastHitNoteIndex == note.noteIndex;
                            float inputDiffMilliSec = Mathf.Abs((float)(realTime - lastInputMilliSec));
                            // The hit sound plays only for a note index not older than the last
                            // one heard, and at least 70 ms apart on the same index or 30 ms on a
                            // different one, so chords and rolls do not stack sounds.
                            if (note.noteIndex >= lastHitNoteIndex)
                            {
                                if (isSameIndex && inputDiffMilliSec >= 70 || !isSameIndex && inputDiffMilliSec >= 30)
                                    hitSource.Play();
                                lastHitNoteIndex = note.noteIndex;
                            }
                            lastInputMilliSec = realTime;

                            note.HitSuccess();
                            line.HitEffect();
                            //단타라면 바로 Hit 이펙트
                            if (isNormal)
                            {
                                HitNote(hitJudge, hitJudge);
                                RemoveRemaining(note);
                            }
                            else//장타라면 판정 시작
                                StartCoroutine(IELongNote(note, line, hitJudge, line.mainKey));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 시간안에 노트가 판정선에 들어오지 않았다면 자동으로 놓침 (SINGLE만)
    /// </summary>
    protected void MissCheck()
    {
        for (int i = 0; i < judgeLines.Length; i++)
        {
            /* 해당 판정선에 존재하는 노트 활성화 되고 */
            if (judgeLines[i].noteList.Count > 0)
            {
                JudgeLine line = judgeLines[i];
                Note note = line.noteList.Peek();
                // Only the head is checked; a long note that has started has already left the
                // queue.
                double miss = note.data.headMilliSec;
                if (music.currentMilliSec - miss > judgeMillSec[JUDGE.Miss])
                {
                    note = line.noteList.Dequeue();
                    note.HitFail();
                    HitNote(JUDGE.Miss, JUDGE.Miss);
                    RemoveRemaining(note);
                }
            }
        }
    }
    #endregion Method

    /* NoobPro 기믹 */
    private CARD noobProCard = CARD.None;
    
    /// <summary>
    /// NoobPro기를 설정합니다.
    /// </summary>
    /// <param name="noobProCard"> 카드 표시 </param>
    /// <param name="noobProPersent"> 1~100 , PureMiss 방지 확률</param>
    public void AddNoobProCard(CARD noobProCard , int noobProPersent)
    {
        this.noobProCard = noobProCard;
        this.noobProPersent = noobProPersent;
    }
    private int noobProPersent = 0;
}
