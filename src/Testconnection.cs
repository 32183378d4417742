/*
 * Test client that joins a FREERIDE game room named after the entered map id. Once the room is
 * ready it sends ready and start and creates a player entity. It then sends a random speed and an
 * entity update about every 0.1 seconds.
 */
using System.Collections.Generic;
using Colyseus;
using Colyseus.Schema;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Testconnection : MonoBehaviour
{
	public InputField txtName;
	public InputField avatarid;
	public InputField mapid;
	private float stepTimeSendSyncData = 0.1f;
	private float timeSendSyncData;
	private int speed;
	private bool started = false;
	Entity entity;
	// Start is called before the first frame update
	void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
		if (started){
			timeSendSyncData += Time.deltaTime;
			if (timeSendSyncData >= stepTimeSendSyncData)
			{
				// Subtracting the step rather than zeroing keeps the leftover time, so sends
				// average ten per second.
				timeSendSyncData -= stepTimeSendSyncData;
			
				UpdatePlayerState data = new UpdatePlayerState();
				// Integer Random.Range excludes its maximum, so speed drifts by -2 to 2 per send
				// and is clamped to 0..40.
				speed += Random.Range(-2, 3);
				speed = speed < 0 ? 0 : speed;
				speed = speed > 40 ? 40 : speed;
				data.speed = speed;
				RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.UPDATE_POSITION.ToString(), data);
				UpdateEntity();
			}
		}
    }
	private void OnGameRoomReady()
	{
		//gui state ready
		RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
		//gui state start
		RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.START.ToString(), true);

		//game start
		started = true;
		CreateEntity();
	}
	public void Connect()
	{

		//test connect vao map
		var options = new Dictionary<string, object>
		{
			{"name", txtName.text},
			{"userId", -1},
			{"clientType", "PLAYER"},
		};
		string roomname = "FREERIDE_" + mapid.text;
		// The callback is registered before connecting so it is already in place when the room
		// becomes ready.
		RoomManager.OnGameRoomReady = OnGameRoomReady; 
		RoomManager.QuickConnect(roomname, options, jp.co.galvivio.Application.RoomManagement.Room.GAME_ROOM);
	}
	
	void CreateEntity()
	{
		this.entity = new Entity();
		// The entity id is "Player_" followed by this client's session id.
		this.entity.id = string.Format("Player_{0}", RoomManager.Instance.GameRoom.GetSessionId());
		this.entity.type = RoomConfig.SyncEntity.SYNC_OBJECT.ToString();

		this.entity.AddAttributeValue(RoomConfig.EntityAttribute.IS_RUNNING.ToString(), RoomConfig.SyncDataType.BOOL.ToString(), true);
		//add attribute avardar
        this.entity.AddAttributeValue(RoomConfig.EntityAttribute.AVATAR.ToString(), RoomConfig.SyncDataType.STRING.ToString(), this.avatarid.text);

		RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.CREATE_ENTITY.ToString(), this.entity.OptimizeDataToSend());
	}

	/// <summary>
	/// Needs CreateEntity to have run first. Resends both attributes: IS_RUNNING as the string
	/// "true" and the current avatar id text.
	/// </summary>
	public void UpdateEntity()
	{
        //UPDATE TT
        this.entity.UpdateAttribute(RoomConfig.EntityAttribute.IS_RUNNING.ToString(), "true");
        this.entity.UpdateAttribute(RoomConfig.EntityAttribute.AVATAR.ToString(), avatarid.text);

        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.UPDATE_ENTITY.ToString(), this.entity.OptimizeDataToSend());
	}
}
