/*
 * Shows one player's marker on the map. SetData turns on the highlight only when isMe is true and
 * swaps the logo. UpdateAvatar replaces the logo either with a given sprite or with one taken from
 * AssetModels' icon list.
 */
using UnityEngine;
using UnityEngine.UI;

public class PosPlayerOnMapComponent : MonoBehaviour
{
    [SerializeField]
    GameObject localPlayerHighlight;
    [SerializeField]
    Image logo;

    [SerializeField]
    Sprite glowSprite;
    void Start()
    {

    }


    public void SetData(bool isMe, Sprite logo, Color color)
    {
        // The highlight is reset first, so a marker reused for another player drops an earlier
        // highlight.
        localPlayerHighlight.SetActive(false);

        if (isMe)
        {
            localPlayerHighlight.SetActive(true);
        }

        // A null logo keeps the current sprite.
        if (logo)
        {
            this.logo.sprite = logo;
        }
    }


    public void UpdateAvatar(int indexAvatar)
    {
        // indexAvatar must be a valid index into UserIconList.
        var sprite = AssetModels.Instance.UserIconList[indexAvatar];
        logo.sprite = sprite;
    }

    public void UpdateAvatar(Sprite sprite)
    {
        logo.sprite = sprite;
    }


    public void UpdateAnimator(bool enable)
    {

    }
}
