/*
 * A logo cell that also shows the asset's name; selection swaps the button's sprite between
 * imageNomarl and imageHighlight instead of toggling a highlight object.
 */
using jp.co.galvivio.Mobile.OniLand;
using UnityEngine;
using UnityEngine.UI;

public class LogoItemV2 : MonoBehaviour
{
    [SerializeField] public Button btnClick;
    [SerializeField] Image imgLogo;
    [SerializeField] GameObject bg;
    [SerializeField] Text nameTeam;
    [SerializeField] Sprite imageNomarl;
    [SerializeField] Sprite imageHighlight;

    public int index;

    void Start()
    {

    }

    public void SetData(int index)
    {
        var acc = AssetModels.Instance.GetCharacterAvatarAsset(index);
        imgLogo.sprite = acc.Logo;
        this.index = index;
        nameTeam.text = acc.Name;
        // bg is shown for index 5 alone and hidden for every other index.
        bg.SetActive(index == 5);
    }

    public void UnSelect()
    {
        btnClick.image.sprite = imageNomarl;
    }

    public void Select()
    {
        btnClick.image.sprite = imageHighlight;
    }

}
