using System.Collections;
using UnityEngine;

public class LoadingFader : Singleton<LoadingFader>
{
    /// <summary>
    /// 뒷배경 색깔
    /// </summary>
    [SerializeField] private LoadingPanel panel;

    /// <summary>
    /// 페이드아웃 그룹
    /// </summary>
    [SerializeField] private CanvasGroup group;

    private void Start()
    {
        panel.gameObject.SetActive(false);
    }

    public void Setup()
    {
        panel.Setup();
        panel.UpdateSlider(1);
    }

    /// <summary>
    /// BGM 끝나고 다른 씬으로 넘어갈때 호출함.
    /// </summary>
    public void Active()
    {
        panel.ActiveBackground();
        panel.gameObject.SetActive(true);
        // Kept across the scene load so the panel covers the transition; FadeOut must be called to
        // destroy it.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 1.5초 동안 페이드 이펙트 넣은 다음 삭제함.
    /// </summary>
    public void FadeOut()
    {
        StartCoroutine(IEFadeOut());
    }

    private IEnumerator IEFadeOut()
    {
        float max = 1.5f;

        float time = max;
        while (time > 0)
        {
            // The alpha falls linearly from 1 to 0 over 1.5 s of unpaused time.
            time = Mathf.Clamp(time -= Time.deltaTime, 0, max);
            group.alpha = time / max;
            yield return null;
        }

        Destroy(gameObject);
    }
}
