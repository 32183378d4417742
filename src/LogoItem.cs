/*
 * A selectable logo cell: SetData shows the logo of the character avatar asset at an index from
 * AssetModels and keeps that index, and Select or UnSelect shows or hides the highlight image.
 */
using jp.co.galvivio.Mobile.OniLand;
using UnityEngine;
using UnityEngine.UI;

public class LogoItem : MonoBehaviour
{
    [SerializeField] public Button btnClick;
    [SerializeField] Image imgLogo;
    [SerializeField] Image imgHighlight;

    public int index;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(int index)
    {
        imgLogo.sprite = AssetModels.Instance.GetCharacterAvatarAsset(index).Logo;
        this.index = index;
    }

    public void UnSelect()
    {
        imgHighlight.gameObject.SetActive(false);
    }
    
    public void Select()
    {
        imgHighlight.gameObject.SetActive(true);
    }

}
