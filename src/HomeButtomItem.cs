/*
 * Tints a home menu button's icon and label, either with one shared color or with separate image
 * and text colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeButtomItem : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Text text;

    #region 1 col

    public void SetColor(Color c)
    {
        _image.color = c;
        text.color = c;
    }

    #endregion

    #region 2 col

    public void SetColor(Color image, Color text)
    {
        _image.color = image;
        this.text.color = text;
    }

    #endregion
}
