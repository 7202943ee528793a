using UnityEngine;

/// <summary>
/// Full-screen fade between scenes and menus: fading out covers the screen (alpha 1), fading in
/// uncovers it (alpha 0).
/// </summary>
public class ScreenFadeManager : Singleton<ScreenFadeManager>
{
    public CanvasGroup canvasGroup;
    public float fadeTime = 0.5f;

    protected override void Awake()
    {
        base.Awake();
        if (canvasGroup == null)
            canvasGroup = GetComponentInChildren<CanvasGroup>();
    }

    public void AnimateFadeOut()
    {
        Animate(1f);
    }

    public void AnimateFadeIn()
    {
        Animate(0f);
    }

    void Animate(float to)
    {
        if (canvasGroup == null)
            return;

        LeanTween.cancel(canvasGroup.gameObject);
        LeanTween.alphaCanvas(canvasGroup, to, fadeTime);
    }
}
