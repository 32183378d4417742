/*
 * Map marker component that lets callers set its text-mesh label and UI image sprite, and flag it
 * as a start point.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [SerializeField] TextMesh _textMesh;
    [SerializeField] UnityEngine.UI.Image _image;
    
    bool isStartPoint;
    public bool IsStartPoint { get => isStartPoint; set => isStartPoint = value; }

    public void SetTextMesh(string text)
    {
        _textMesh.text = text;
    }

    public void SetImage(Sprite img)
    {
        _image.sprite = img;
        
    }
}
