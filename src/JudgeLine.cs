/*
 * Represents one lane's judge line. It holds the queue of notes that Judgement fills and dequeues
 * from, and the key read from settings for this lane's index. It also holds a hit particle effect
 * placed at the hit pivot, and the pressed display, which it mirrors to an optional toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JudgeLine : MonoBehaviour
{
    /// <summary>
    /// 이 판정선의 메인 키
    /// </summary>
    public KeyCode mainKey { get; private set; }

    /// <summary>
    /// 이 판정선 리스트
    /// </summary>
    public Queue<Note> noteList { get; private set; } 

    [SerializeField] int index;
    [SerializeField] RectTransform lineRect;
    /// <summary>
    /// 보이는 부분을 활성/비활성화 시킴
    /// </summary>
    [SerializeField] Image lineImage;
    /// <summary>
    /// 연결된 기어 쏙 박힐 위치
    /// </summary>
    [SerializeField] RectTransform hitPivot;
    [SerializeField] ParticleSystem hitEffect;

    ParticleSystem effect;

    Toggle button;

    private void Awake()
    {
        lineImage.enabled = false;
    }

    private void Start()
    {
        // The queue is created here in Start, so anything that clears or enqueues notes on this
        // line needs Start to have run first.
        noteList = new Queue<Note>();

        //이펙트 생성
        effect = Instantiate(hitEffect);
        // The hit pivot's position is converted as a screen point into world space, and z is set
        // to 0 so the effect sits on that plane.
        Vector3 pos = Camera.main.ScreenToWorldPoint(hitPivot.position);
        pos.z = 0;
        effect.transform.position = pos;

        //판정선 활성화
        gameObject.SetActive(true);
        mainKey = Setting.Instance.GetKey(KEY.Key4, index, true);
    }

    private void OnDestroy()
    {
        // The effect was instantiated without a parent, so it is destroyed here explicitly along
        // with the line.
        if (effect != null)
            Destroy(effect.gameObject);
    }

    public void SetButton(Toggle button)
    {
        this.button = button;
    }

    public void Press(bool isOn)
    {
        lineImage.enabled = isOn;
        if (button != null)
            button.isOn = isOn;
    }

    public void HitEffect() => effect.Play();
}
