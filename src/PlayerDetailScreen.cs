/*
 * Navigation hub: each method opens another screen through the ScreenManager singleton, and every
 * one except OpenGarage also hides this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDetailScreen : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenProfile()
    {
        var sm = SingletonMonoBehaviour<ScreenManager>.Instance;
        sm.OpenProfileScreen(true);
        // Hidden after the profile opens, whereas the other hiding methods deactivate this screen
        // first.
        gameObject.SetActive(false);
    }

    public void OpenGarage()
    {
        var screenManager = SingletonMonoBehaviour<ScreenManager>.Instance;
        // This screen stays active while the garage opens.
        screenManager.OpenGarageScreen(true);
    }

    public void OpenHome()
    {
        gameObject.SetActive(false);
        var scM = SingletonMonoBehaviour<ScreenManager>.Instance;
        scM.OpenHomeScreen(true);
    }

    public void OpenFriend()
    {
        gameObject.SetActive(false);
        var scM = SingletonMonoBehaviour<ScreenManager>.Instance;
        scM.OpenFriendScreen(true);
    }

    public void OpenCheckData()
    {
        gameObject.SetActive(false);
        var scM = SingletonMonoBehaviour<ScreenManager>.Instance;
        scM.OpenCheckDataScreen(true);
    }
}
