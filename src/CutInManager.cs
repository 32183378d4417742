/*
 * Plays a cut-in by loading the image from a URL, setting the message, then firing the animator's
 * isShow trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutInManager : MonoBehaviour
{
    [SerializeField] LoadOnlineImageToCanvas image;
    [SerializeField] Text messageText;
    [SerializeField] Animator anim;

    public void ShowCutIn(string imageUrl, string mess){
        image.SetImage(imageUrl);
        messageText.text = mess;
        anim.SetTrigger("isShow");
    }
}
