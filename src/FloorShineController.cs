using System.Collections;
using UnityEngine;

/// <summary>
/// Added to a room's floor. StartShine plays a short shine over the floor when the room has just
/// been cleaned: the floor materials' "_Shine" value rises to 1 and falls back to 0.
/// </summary>
public class FloorShineController : MonoBehaviour
{
    public float duration = 1f;

    public void StartShine()
    {
        StopAllCoroutines();
        StartCoroutine(Shine());
    }

    IEnumerator Shine()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            // 0 -> 1 -> 0 over the duration.
            SetShine(renderers, 1f - Mathf.Abs(2f * Mathf.Clamp01(t / duration) - 1f));
            yield return null;
        }
        SetShine(renderers, 0f);
    }

    void SetShine(Renderer[] renderers, float value)
    {
        foreach (Renderer r in renderers)
        {
            if (r) r.material.SetFloat("_Shine", value);
        }
    }
}
