using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using jp.co.galvivio.Application.RoomManagement;

public class DisconnectScreen : MonoBehaviour
{
    [SerializeField] private Button btnReconnect;
    // Start is called before the first frame update
    void Start()
    {
        btnReconnect.onClick.AddListener(Reconnect);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The returned task is not awaited, so the button gives no feedback on success or failure.
    /// </summary>
    private void Reconnect()
    {
        RoomManager.ReconnectGameRoomAsync();
    }
}
