using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Signs the user out: the server is told, the saved password is forgotten so that no automatic
/// login follows, and the title scene opens. When the server does not answer (for example after the
/// account was deleted) the app signs out locally all the same.
/// </summary>
public class WELVOVEX_quit : MonoBehaviour
{
    public void Logout()
    {
        PlayerPrefs.DeleteKey("USER_PASSWORD");
        PlayerPrefs.Save();
        Networking.Api.Auth.Logout(onError: _ =>
        {
            RuntimeData.user = null;
            SceneManager.LoadScene(0);
        });
    }
}
