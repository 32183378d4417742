using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the parent of a single-line Text: when the text is wider than the parent it scrolls
/// left, pauses at the end and starts over. UpdateText measures again after the text changed.
/// </summary>
public class TextScrollerController : MonoBehaviour
{
    [SerializeField] private float speed = 40f;
    [SerializeField] private float pause = 1.5f;

    private Text text;
    private RectTransform textRect;
    private float overflow;
    private float offset;
    private float wait;

    private void Awake()
    {
        text = GetComponentInChildren<Text>();
        textRect = text.rectTransform;
    }

    public void UpdateText()
    {
        if (text == null)
            Awake();
        overflow = Mathf.Max(0, text.preferredWidth - ((RectTransform)transform).rect.width);
        offset = 0;
        wait = pause;
        Move();
    }

    private void Update()
    {
        if (overflow <= 0)
            return;
        if (wait > 0)
        {
            wait -= Time.deltaTime;
            // After the pause at the end the text jumps back and waits at the start again.
            if (wait <= 0 && offset >= overflow)
            {
                offset = 0;
                wait = pause;
                Move();
            }
            return;
        }
        offset = Mathf.Min(overflow, offset + speed * Time.deltaTime);
        Move();
        if (offset >= overflow)
            wait = pause;
    }

    private void Move()
    {
        textRect.anchoredPosition = new Vector2(-offset, textRect.anchoredPosition.y);
    }
}
