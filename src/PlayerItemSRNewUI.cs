/*
 * Overrides PlayerItem's name hooks to write into this layout's own nickname label, passing 9 to
 * MyUtils.TruncateText.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerItemSRNewUI : PlayerItem
{
    [SerializeField] 
    private Text nicknameTxt;
    
    protected override  void SetNamePlayer(string name)
    {
        nicknameTxt.text = MyUtils.TruncateText(name, 9, true);
    }

    protected override void SetColorNamePlayer(Color32 color)
    {
        nicknameTxt.color = color;
    }
}
