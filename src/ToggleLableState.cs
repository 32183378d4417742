/*
 * Colors a Text white when its toggle is on and black when off; the Text is cached in Awake, so
 * SetState depends on Awake having run.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ToggleLableState : MonoBehaviour
{
    private Text _text;

    private void Awake()
    {
        _text = GetComponent<Text>();
    }

    public void SetState(bool isOn)
    {
        _text.color = isOn ? Color.white : Color.black;
    }
}
