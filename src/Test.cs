using UnityEngine;
using UnityEngine.Networking;

using jp.co.galvivio.Application.RoomManagement;
/// <summary>
/// Connects to the game room as soon as the scene starts.
/// </summary>
public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Both connection arguments are passed as null.
        RoomManager.QuickConnect(null, null, Room.GAME_ROOM);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
