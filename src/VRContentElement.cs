/*
 * Holds the UI pieces of one content entry. The index, course data, and join and download buttons
 * are public so the owner can wire them up, and the setters fill in the thumbnail and overview
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class VRContentElement : MonoBehaviour
{
    public int index;

    [SerializeField]
    private Image thumbnail;

    [SerializeField]
    private Text overview;

    public Button join;

    public Button downloadSource;

    public CourseInfo course;
    
    /// <summary>
    /// A null overview leaves the existing text unchanged.
    /// </summary>
    public void SetInfor(string overview = null)
    {
        if (overview != null)
        {
            this.overview.text = overview;
        }
    }

    public void SetImage(Sprite sp)
    {
        thumbnail.sprite = sp;
    }
}
