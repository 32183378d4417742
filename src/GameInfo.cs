/*
 * Shows the player count and, while another player is being inspected, that player's name. Start
 * subscribes to PlayerManager's count event and GameController's selection event, then sets the
 * count once. OnEnable hides the selected-player text in spectator course mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfo : MonoBehaviour
{
    [SerializeField]
    private Text txtNumberPlayer;
    [SerializeField]
    private Text txtSelectedPlayer;

    void Start()
    {
        SingletonMonoBehaviour<PlayerManager>.Instance.OnUpdateNumberPlayer += UpdateNumberPlayer;
        SingletonMonoBehaviour<GameController>.Instance.OnSelectPlayer += UpdateSelectedPlayer;
        // Sets the count once because the event only reports later changes.
        UpdateNumberPlayer();
    }

    void OnEnable()
    {
        if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == (int)jp.co.galvivio.Application.RoomManagement.CourseMode.Spectator)
        {
            txtSelectedPlayer.gameObject.SetActive(false);

            return;
        }

        txtSelectedPlayer.gameObject.SetActive(true);
    }

    void Update()
    {
    }

    public void UpdateNumberPlayer()
    {
        txtNumberPlayer.text = SingletonMonoBehaviour<PlayerManager>.Instance.GetNumberPlayer();
    }

    public void UpdateSelectedPlayer(bool isLocalPlayer, string playerName)
    {
        // For the local player the whole parent holder is hidden; otherwise a name "P2" shows as
        // "P2 " followed by StringManager.INSPECTING.
        if (isLocalPlayer)
        {
            txtSelectedPlayer.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            txtSelectedPlayer.transform.parent.gameObject.SetActive(true);
            txtSelectedPlayer.text = playerName + " " + StringManager.INSPECTING;
        }
    }

    void OnDestroy()
    {
        // Unity's object check skips unsubscribing when the manager is already destroyed, for
        // example during teardown.
        if (SingletonMonoBehaviour<PlayerManager>.Instance)
            SingletonMonoBehaviour<PlayerManager>.Instance.OnUpdateNumberPlayer -= UpdateNumberPlayer;
    }
}
