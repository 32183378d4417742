using System.Collections;
using UnityEngine;

/// <summary>
/// The team emblem behind the model on the character select screens: it fades in when shown, and
/// onFadeout fades it out over interval seconds (the caller destroys it afterwards).
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class WELVOVEX_teamSelEmb : MonoBehaviour
{
    public float interval = 0.3f;

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        StartCoroutine(Fade(0f, 1f));
    }

    public void onFadeout()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(spriteRenderer.color.a, 0f));
    }

    private IEnumerator Fade(float from, float to)
    {
        for (float t = 0; t < interval; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, t / interval));
            yield return null;
        }
        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        var color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }
}
