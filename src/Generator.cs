using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Base for the note scrollers: swaps in the equipped gear skin, builds notes from a chart, scrolls
/// the parent down at the user's speed and toggles only notes inside the visible band.
/// </summary>
public abstract class Generator : MonoBehaviour
{
    #region 변수 , 프로퍼티
    public static Generator Instance { get; private set; }
    public static bool isPauseGame { get; protected set; } = false;

    [Header("Video")]
    [SerializeField] private AudioSource musicAudio;
    [SerializeField] private VideoPlayer musicVideo;

    [Header("Note")]
    [SerializeField] protected Transform noteParent;
    [SerializeField] protected Note notePrefab;
    [SerializeField] protected LongNote longNotePrefab;

    [Header("Beat")]
    [SerializeField] protected RectTransform syncPivot;
    [SerializeField] protected BeatBarManager beatManager;
    [SerializeField] protected float heightOffset;


    /// <summary>
    /// 플레이 중인 음악 이름 (SetupGenerator에서 초기화, 중첩으로 쓸 경우 조심해야함)
    /// </summary>
    public static string playMusicName { get; private set; } = null;


    [Header("Gear")]//기어모양에 따라 바꿔야할 변수
    [SerializeField] protected Transform gearBackPivot;
    [SerializeField] protected GearBack gearBack;


    [SerializeField] protected Transform gearBasePivot;
    [SerializeField] protected GearBase gearBase;

    [Header("Judgement")]//기어모양에 따라 바꿔야할 변수
    [SerializeField] protected Judgement judgement;

    /// <summary>
    /// 씬에 생성된 노트 리스트
    /// </summary>
    protected List<Note> noteList;

    /// <summary>
    /// 음악의 정보를 가져오기 위한 스크립트
    /// </summary>
    protected Music music;
    /// <summary>
    /// 유저의 정보를 가져오기 위한 스크립트
    /// </summary>
    protected User user;

    /// <summary>
    /// 노트가 생성될 좌표
    /// </summary>
    protected Transform transform;
    protected RectTransform rect;

    /// <summary>
    /// 게임 도중 배속을 바꿀 수 없도록 잠구는 변수
    /// </summary>
    protected bool isLockChangeSpeed = false;

    /// <summary>
    /// 에디터 모드인지 아닌지?
    /// </summary>
    protected bool isEditMode = false;

    private Vector3 notePivotPos;

    #endregion 변수
    #region Initialize
    /// <summary>
    /// Start 마지막에 호출되어 각 Generator를 시작함.
    /// </summary>
    protected abstract void StartGenerator();

    /// <summary>
    /// 유니티에서 게임이 처음 시작됬을 때 호출됨.
    /// </summary>
    protected void Awake()
    {
        // The last Generator to wake becomes the shared instance, and Judgement reports scores
        // through it.
        Instance = this;
        DirectWav.isMute = false;
        isPauseGame = false;
        user = User.Instance;
        music = Music.Instance;

        //관련된 모든 Note와 Music을 초기화합니다.
        music.ClearMusic();
        Singleton<DirectWav>.Instance.ChangeCurrent();

        // The scene's placeholder gears are destroyed before the skin gears are created, so the
        // judge lines must come from the new gearBack and not the serialized one.
        Destroy(gearBack.gameObject);
        Destroy(gearBase.gameObject);

        SKIN_MEMBER skin = BundlePackage.closet.skinID;
        // A RANDOM skin choice is resolved once here, so the back and the base use the same skin.
        if (skin == SKIN_MEMBER.RANDOM)
            skin = BundlePackage.closet.GetRandomHaveSkin();

        gearBack = Instantiate(BundlePackage.resourceBundle.GetGearBundle(skin).gearBasement, gearBackPivot);
        gearBase = Instantiate(BundlePackage.resourceBundle.GetGearBundle(skin).gearBase, gearBasePivot);

        gearBack.Setup(false);
        gearBack.SetupButtons(gearBase.GetGearButtons());
        judgement.SetupJudgeLine(gearBack.GetJudgeLines());
        // Created in Awake rather than Start because SetupGenerator clears them and may be called
        // before Start runs.
        noteList = new List<Note>();
        showingNote = new List<Note>();
    }

    protected void Start()
    {
        music.InitMusic(musicAudio, musicVideo);
        // Caches the real transform in the field that hides Component.transform; Start must run
        // before any movement or visibility method uses it.
        transform = base.transform;
        rect = GetComponent<RectTransform>();
        notePrefab.gameObject.SetActive(false);
        // Places the sync bar before the first frame, because the subclass start may depend on it.
        OnApplyChangeSync();
        StartGenerator();
    }

    protected void OnDestroy()
    {
        DirectWav.isMute = false;
    }

    /// <summary>
    /// 게임을 실행하기 전에 에디터에서 해당 악보를 사용할 수 있도록 설정함.
    /// (BGM, BGA, 악보 노트 데이터)
    /// </summary>
    /// <param name="bundle"></param>
    public virtual void SetupGenerator(MusicBundle bundle)
    {
        // Static, so a second Generator running at the same time overwrites the name Judgement
        // records.
        playMusicName = bundle.rootFileName;
        showingNote.Clear();
        music.SetupMusic(bundle);
        beatManager.Setup();
        Judgement.Instance.Setup();

        foreach (Note n in noteList)
            Destroy(n.gameObject);
        noteList.Clear();

        //기어 대칭 패턴 반영코드
        int[] keys = new[] { 0, 1, 2, 3 };
        PATTERN p = BundlePackage.closet.pattern;
        switch (p)
        {
            case PATTERN.MIRROR:
                keys = new[] { 3, 2, 1, 0 };
                break;
            case PATTERN.RANDOM:
                Tool.Shuffle(keys);
                break;
        }

        //노트 그림 반영
        bool isC = BundlePackage.closet.isCircleNote;

        //중복된 채보 삭제
        NoteData[] distinctNote = bundle.sheet.notes.Distinct().ToArray();
        if (bundle.sheet.notes.Length != distinctNote.Length)
        {
            bundle.sheet.notes = distinctNote;
        }

        for (int i = 0; i < bundle.sheet.notes.Length; i++)
        {
            NoteData nd = bundle.sheet.notes[i];

            //롱노트지만, 시작 끝 노트가 일치하는 경우.
            if (nd.type == NOTE.Long && (int)nd.headMilliSec == (int)nd.tailMilliSec)
            {
                nd.type = NOTE.Single;
                nd.tailMilliSec = nd.headMilliSec;
            }

            // Assumes nd.index is 0 to 3; any other value throws on the remap table.
            nd.index = keys[nd.index];
            CreateNote(nd.type == NOTE.Single ? notePrefab : longNotePrefab, nd);
        }

        bundle.sheet.OnEndLoad();
        music.OnStopMusic();
    }

    /// <summary>
    /// 프리팹에서 노트를 생성함.
    /// </summary>
    /// <param name="data"></param>
    protected virtual void CreateNote(Note notePrefab, NoteData data, bool isEditMode = false)
    {
        //음수 노트는 제거합니다.
        if (data.headMilliSec < 0)
        {
            data.tailMilliSec -= data.headMilliSec;
            data.headMilliSec = 0;
        }

        Note newNote = Instantiate(notePrefab, noteParent);
        //해당 노트 설정
        newNote.gameObject.SetActive(true);
        newNote.SetNote(music.sheet.key, data, isEditMode);
        noteList.Add(newNote);
        showingNote.Add(newNote);

        //정렬 패치
        var ns = noteList.ToArray();
        Sort.QuickSort(ns);
        foreach (var n in ns)
        {
            n.transform.SetAsLastSibling();
        }
        noteList = ns.ToList();
    }
    #endregion
    #region Updater
    private double moveMilliSec = 0;
    /// <summary>
    /// Sheet Editor에서는 Generator의 Update 사용이 안되므로, 프레임 조절 코루틴으로 대신 사용합니다.
    /// </summary>
    protected void UpdateMove()
    {
        moveMilliSec += Time.deltaTime * 1000;
        // Scroll rate is FIXED_BEAT_HEIGHT times UserSpeed per second. It is frame based, so it
        // drifts from audio time until SetPositionForce resyncs it.
        transform.localPosition += Vector3.down * (Music.FIXED_BEAT_HEIGHT * User.Instance.UserSpeed * Time.deltaTime);

        beatManager.OnMove();
    }

    /// <summary>
    /// Generator의 Transform 및 Note Transform을 강제로 Update함
    /// </summary>
    protected void SetPositionForce()
    {
        if (!music.isSetMusic) return;

        double time = music.currentMilliSec;
        moveMilliSec = time;
        // Absolute position taken from audio time. Example: 2000 ms at speed 3 gives 6 beat
        // heights down.
        transform.localPosition = Vector3.down * (float)(Music.FIXED_BEAT_HEIGHT * User.Instance.UserSpeed * (time / 1000));

        //재생중인 낙하 노트 NoteData 및 transform 재설정
        foreach (var note in showingNote)
        {
            note.ResyncPosition(moveMilliSec, transform.localPosition);
        }

        beatManager.OnMove();
    }

    private List<Note> showingNote = null;
    /// <summary>
    /// 노트 활성/비활성화
    /// </summary>
    protected void ShowingNote()
    {
        // Visible band in note-parent space: from the parent's scroll plus an offset, up to 1080
        // units past it plus the sync bar height.
        float minPosY = -rect.localPosition.y + heightOffset;
        float maxPosY = minPosY + 1080 + syncPivot.localPosition.y;

        foreach (var note in noteList)
        {
            float minNotePosY = note.rectTransform.localPosition.y;
            float maxNotePosY = minNotePosY + note.rectTransform.sizeDelta.y;

            // A note is shown when any part of its rect, including a long note's tail, overlaps
            // the band.
            bool shouldShow = minNotePosY < maxPosY
                            && (maxNotePosY) > minPosY;

            //이전 상태와 다른 경우에만 수정함.
            if (note.gameObject.activeSelf != shouldShow)
            {
                if (shouldShow)
                {
                    // Resynced before it becomes active, so a note that was off while the scroller
                    // moved appears at the right spot.
                    note.ResyncPosition(moveMilliSec, transform.localPosition);
                    note.gameObject.SetActive(true);
                    showingNote.Add(note);
                }
                else
                {
                    note.gameObject.SetActive(false);
                    showingNote.Remove(note);
                }
            }
        }
    }

    #endregion
    #region Score
    public void OnGetScore(int score)
    {
        gearBase.OnScore(score);
    }
    #endregion
    #region ChangeHeighSpeed
    /// <summary>
    /// 유저에게 1 키 또는 2 키를 입력받았다면 낙하 속도 변경시킴
    /// </summary>

    protected virtual void ChangeSpeed()
    {
        int add = InputChangeSpeed();

        if (add != 0)
        {
            // Speed changes in steps of 0.1 and is clamped. Exact equality at the limits only
            // skips the sound and refresh when nothing would change.
            if (add < 0 && User.Instance.UserSpeed == User.MIN_USER_SPEED) return; //최소 속도
            if (add > 0 && User.Instance.UserSpeed == User.MAX_USER_SPEED) return; //최대 속도

            user.UserSpeed = Mathf.Clamp(user.UserSpeed + 0.1f * add, User.MIN_USER_SPEED, User.MAX_USER_SPEED);

            if (!isEditMode)
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);

            OnApplyChangeSpeed();
        }
    }

    protected virtual void OnApplyChangeSpeed()
    {
        gearBase.OnSpeed(user.UserSpeed);

        //Speed 텍스트 갱신 및 모든 Transform 갱신
        music.CalculateSize();
        foreach (Note note in noteList)
        {
            note.UpdatePosition();
        }
        beatManager.Setup();

        SetPositionForce();

        OnApplyChangeSync();

    }

    /// <summary>
    /// 실제 배속 변경 (alt + 1, alt + 2) 키 입력받았는지 반환함
    /// </summary>
    /// <returns></returns>
    protected virtual int InputChangeSpeed()
    {
        // Even while the speed is locked, the speed option panel's state follows the lock every
        // frame while a window is showing.
        if (Windows.isShowing && Singleton<OptionSpeed>.Instance != null)
            Singleton<OptionSpeed>.Instance.OnSwitchActive(!isLockChangeSpeed);
        if (isLockChangeSpeed) return 0;

        if (Input.GetKey(KeyCode.Alpha1) || Input.GetKey(KeyCode.Alpha2))
        {
            KeyCode updatedSpeed = InputPressed.UpdateSpeed();
            switch (updatedSpeed)
            {
                case KeyCode.Alpha1:
                    return -1;
                case KeyCode.Alpha2:
                    return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 배속 변경됬을 때 싱크바 위치 바꾸는 함수
    /// </summary>
    protected virtual void OnApplyChangeSync()
    {
        // Sync offset expressed as height. Example: 50 ms at speed 2 with a beat height of 1000
        // gives 100 plus NoteSyncHeight.
        float height = (float)((User.SyncMilliSec / 1000) * Music.FIXED_BEAT_HEIGHT * user.UserSpeed) + User.NoteSyncHeight;
        syncPivot.localPosition = new Vector3(0, height, 0);
    }
    #endregion
    #region Methods
    private void Swap<T>(T[] array)
    {
        int a = UnityEngine.Random.Range(0, array.Length);
        int b = UnityEngine.Random.Range(0, array.Length);
        T temp = array[a];
        array[a] = array[b];
        array[b] = temp;
    }
    #endregion
}
