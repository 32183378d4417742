using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Signs the user out: the server is told, the saved address and password are forgotten so that
/// the title asks for a sign-in, and the title scene opens. When the server does not answer (for example after the
/// account was deleted) the app signs out locally all the same.
/// </summary>
public class WELVOVEX_quit : MonoBehaviour
{
    public void Logout()
    {
        PlayerPrefs.DeleteKey("USER_ID");
        PlayerPrefs.DeleteKey("USER_PASSWORD");
        PlayerPrefs.Save();
        Networking.Api.Auth.Logout(onError: _ =>
        {
            RuntimeData.user = null;
            SceneManager.LoadScene(0);
        });
    }
}
