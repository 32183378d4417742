/*
 * Drives one rider in a networked bike room. It binds a server Player record and a sync Entity to
 * a BikePlayer, and for the local rider it sends stats and appearance to the room about every
 * tenth of a second. SetPlayer must run before Init, because Init reads the player's session id.
 * For the local rider, Init then creates and sends the entity; remote riders get theirs through
 * SetEntity and follow server changes through handlers. Item speed modifiers are kept per item
 * type and applied to the speed that is sent, and whichever rider is selected takes over the view
 * through AddView.
 */
using System;
using jp.co.galvivio.Application.RoomManagement;
using Mirabo.SDK.Network.Colyseus;
using UnityEngine;
using UniRx;
using System.Threading;
using Cysharp.Threading.Tasks;

//Player controller is for instantiate player and update player state
public class PlayerController : MonoBehaviour
{
	// The three lanes of the road, left to right; lane lists and lane changes index them.
	public enum BikeLane
	{
		Lane0,
		Lane1,
		Lane2
	}

	#region Public API

	public BikePlayer CurrentBikePlayer => bikePlayer;
	public Player Player => player;

	/// <summary>
	/// Each item type has its own slot, so a boost and a slowdown can be active together;
	/// UpdatePlayerState adds them up. Item types other than the three listed are ignored.
	/// </summary>
	public void SetItemPercentSpeed (float percentSpeed, WELVOVEX.MasterItemType masterItemType)
	{
		switch (masterItemType)
		{
			case WELVOVEX.MasterItemType.Boost:
				boostPercentSpeed = percentSpeed;
				break;
			case WELVOVEX.MasterItemType.SlowDown:
				slowDownPercentSpeed = percentSpeed;
				break;
			case WELVOVEX.MasterItemType.SlowDown1st:
				slowDown1stPercentSpeed = percentSpeed;
				break;
		}
	}
	/// <summary>
	/// Zeroes only the slot for the given type and leaves any other active modifier in place.
	/// </summary>
	public void ResetItemPercentSpeed (WELVOVEX.MasterItemType masterItemType)
	{
		switch (masterItemType)
		{
			case WELVOVEX.MasterItemType.Boost:
				boostPercentSpeed = 0;
				break;
			case WELVOVEX.MasterItemType.SlowDown:
				slowDownPercentSpeed = 0;
				break;
			case WELVOVEX.MasterItemType.SlowDown1st:
				slowDown1stPercentSpeed = 0;
				break;
		}
	}
	#endregion
	private BikePlayer bikePlayer;
	private ModelPlayerComponent modelPlayerComponent;
	private string playerID;
	CancellationTokenSource m_cts = new CancellationTokenSource();

	private float timeSendSyncData;
	/// <summary>
	/// Send interval in seconds for the local rider's entity and state messages, giving about ten
	/// sends per second.
	/// </summary>
	private float stepTimeSendSyncData = 0.1f;
	/// <summary>
	/// Guards AddView so that the view switch runs once per selection instead of every frame; it is
	/// cleared while the rider is not selected.
	/// </summary>
	private bool addedView = false;

	Entity entity;
	Player player;
	float boostPercentSpeed = 0, slowDownPercentSpeed = 0, slowDown1stPercentSpeed = 0;

	EnergyConvertHandler m_energyConvert;

	private void Awake ()
	{
		bikePlayer = GetComponent<BikePlayer>();
		modelPlayerComponent = GetComponent<ModelPlayerComponent>();

		EnergyConvertHandler.ActivityType activity = EnergyConvertHandler.ActivityType.General;
		// Picks the activity for the energy model from the room mode: 1 and 4 use FreeRide, 2, 3
		// and 6 use Race, and any other mode keeps General.
		switch (RoomManager.mode)
		{
			case 1:
			case 4:
				activity = EnergyConvertHandler.ActivityType.FreeRide; break;
			case 2:
			case 3:
			case 6:
				activity = EnergyConvertHandler.ActivityType.Race; break;
		}
		m_energyConvert = new EnergyConvertHandler(RuntimeData.user.info.weight, activity, EnergyConvertHandler.GeometryType.PavedRoad);
		m_energyConvert.KcalProperty.Subscribe(UpdateKcal, true);
	}

	// Update is called once per frame
	private void Update ()
	{
		if (player != null && player.isLocalPlayer)
		{
			timeSendSyncData += Time.deltaTime;
			if (timeSendSyncData >= stepTimeSendSyncData)
			{
				// Subtracting the interval keeps the remainder instead of dropping it. At 0.016 s
				// per frame, the seventh frame reaches 0.112, sends, and keeps 0.012, so the
				// average rate stays at the interval.
				timeSendSyncData -= stepTimeSendSyncData;
				// The trainer's readings are the local rider's stats; in demo mode the demo buttons set the speed.
				if (!BLEManager.Instance.IsDemo)
				{
					GameController.playerStats.Speed = BLEManager.Instance.GetCycleSpeed();
					GameController.playerStats.Cadence = BLEManager.Instance.GetCadence();
					GameController.playerStats.HeartRate = BLEManager.Instance.GetHeartRate();
					GameController.playerStats.power = BLEManager.Instance.GetWatt() ?? 0;
				}
				m_energyConvert.Update(GameController.Instance.TimeCount, player.speed, player.cadence, BLEManager.Instance.IsDemo);
				// Both sends need the entity that Init creates for the local rider, so Init must
				// have run before the first interval elapses.
				UpdateEntity();
				UpdatePlayerState();
			}
		}

		// Runs for every rider, local or remote, so any rider selected on the server becomes the
		// viewed one here.
		if (bikePlayer != null)
		{
			if (player.selected)
			{
				AddView();
				UpdateStats();
			}
			else
			{
				addedView = false;
			}
		}
	}

	private void OnDestroy()
	{
		m_cts.Cancel();
	}

	/// <summary>
	/// Pushes the server-side values of the selected rider to the stats listeners, so the display
	/// shows whoever is viewed; calories are truncated to an int.
	/// </summary>
	private void UpdateStats()
	{
		if (GameController.playerStats == null || player == null)
			return;

		GameController.playerStats.OnSpeedChange?.Invoke(player.speed);
		GameController.playerStats.OnCadenceChange?.Invoke(player.cadence);
		GameController.playerStats.OnCaloChange?.Invoke((int)player.calories);
		GameController.playerStats.OnHeartRateChange?.Invoke(player.heartRate);
	}

	void UpdateKcal(float kcal)
	{
		// The inverse of the factor in UpdatePlayerState. For example, kcal 100 gives Watt 116
		// after truncation, and 116 × 0.8598452 = 99.74 is sent as calories 99.
		GameController.playerStats.Watt = (int)((kcal / 0.8598452f));
	}

	public void Init(int indexInList)
	{
		Debug.LogError(indexInList);
		// The local rider's object is named playerID, and DestroyPlayer removes the minimap marker
		// by the object name.
		playerID = string.Format("Player_{0}", player.sessionId);
		if (player.isLocalPlayer)
		{
			name = playerID;
			bikePlayer.PlayerSetting(indexInList);
			CreateEntity();
		}
		else
		{
			name = "OtherPlayer_" + player.sessionId + "_" + player.name;
			bikePlayer.PlayerOtherSetting(indexInList);
		}
	}

	private void OnDisable()
	{
		
	}

	public void DestroyPlayer()
	{
		// Removes this rider's minimap marker and its entry in the map follower before the biker
		// itself is destroyed.
		FindObjectOfType<MinimapPlayers>().destroyMarker(name);
		FindObjectOfType<MapFollowLocalPlayer>().removeBikePlayer(this);
		bikePlayer.DestroyBiker();
	}

	#region Send Data
	void CreateEntity()
	{
		entity = new Entity();
		entity.id = playerID;
		entity.type = RoomConfig.SyncEntity.SYNC_OBJECT.ToString();
		// The first appearance comes from the BikePlayer's own settings; later ticks resend it
		// from the user's garage through UpdateEntity.
		entity.AddAttributeValue(RoomConfig.EntityAttribute.AVATAR.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.IndexAvatar.ToString());
		entity.AddAttributeValue(RoomConfig.EntityAttribute.BICYCLE.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.IndexBicycle.ToString());
		entity.AddAttributeValue(RoomConfig.EntityAttribute.BICYCLECOLOR.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.BicycleColor);
		entity.AddAttributeValue(RoomConfig.EntityAttribute.GENDER.ToString(), RoomConfig.SyncDataType.STRING.ToString(), bikePlayer.BikerGender.ToString());
		RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.CREATE_ENTITY.ToString(), entity.OptimizeDataToSend());
	}

	public void UpdateEntity()
	{
		int indexAvatar = RuntimeData.user.info.garage.useAvatarId;
		int indexBicycle = RuntimeData.user.info.garage.useBicycleId;
		int bikerGender = RuntimeData.user.info.gender;
		entity.UpdateAttribute(RoomConfig.EntityAttribute.AVATAR.ToString(), indexAvatar.ToString());
		entity.UpdateAttribute(RoomConfig.EntityAttribute.BICYCLE.ToString(), indexBicycle.ToString());
		entity.UpdateAttribute(RoomConfig.EntityAttribute.BICYCLECOLOR.ToString(), RuntimeData.user.info.garage.bicycleFrameColor);
		entity.UpdateAttribute(RoomConfig.EntityAttribute.GENDER.ToString(), bikerGender.ToString());
		RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.UPDATE_ENTITY.ToString(), entity.OptimizeDataToSend());
	}

	public void UpdatePlayerState()
	{
		UpdatePlayerState playerState = new UpdatePlayerState();
		// Only the x, y and z components of the rotation quaternion are copied; w is not part of
		// the message.
		playerState.rotation.x = transform.rotation.x;
		playerState.rotation.y = transform.rotation.y;
		playerState.rotation.z = transform.rotation.z;
		playerState.power = GameController.playerStats.power;
		playerState.calories = (int)(GameController.playerStats.Watt * 0.8598452f);
		playerState.cadence = GameController.playerStats.Cadence;
		playerState.heartRate = GameController.playerStats.heartRate;
		// No connected device reads lactic acid, so 0 is sent, as heart rate is without its sensor.
		playerState.lacticAcid = 0;
		playerState.pwr = GameController.playerStats.GetPWR(RuntimeData.user.info.weight);
		// Modifiers are fractions added to 1, so a slowdown only lowers speed when its value is
		// negative. For example, 21.3 × (1 + 0.1) = 23.43 rounds to 23.
		playerState.speed = (float)Math.Round(GameController.playerStats.Speed * (1 + boostPercentSpeed + slowDown1stPercentSpeed + slowDownPercentSpeed), MidpointRounding.AwayFromZero);
		RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.UPDATE_POSITION.ToString(), playerState);
	}
	#endregion
	
	#region Server Data Sync
	public void SetEntity(Entity entity)
	{
		// Binds only remote riders, and only once. A null entity leaves the field null, so a later
		// call can still bind.
		if (!player.isLocalPlayer && this.entity == null)
		{
			Debug.LogError("SetEntity : " + entity + "   " + player.isLocalPlayer);
			this.entity = entity;
			if (entity == null)
				return;

			// The handlers read the captured entity argument, which is the same object as the
			// field, and rebuild the whole look whenever any one of the attributes changes.
			this.entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].OnChange += (changes) => {
				if (bikePlayer != null)
				{
					bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
				}
			};
			this.entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].OnChange += (changes) => {
				if (bikePlayer != null)
				{
					bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
				}
			};
			this.entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].OnChange += (changes) => {
				if (bikePlayer != null)
				{
					bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
				}
			};
			this.entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].OnChange += (changes) => {
				if (bikePlayer != null)
				{
					// A gender change alone calls SetBikerGender rather than reloading the full
					// avatar.
					bikePlayer.SetBikerGender(entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
				}
			};
			// The handlers hear only later changes, and a rider sends the same attributes on every tick: its model loads from them now.
			bikePlayer.SetIndexAvatar(entity.attributes[RoomConfig.EntityAttribute.AVATAR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLE.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.BICYCLECOLOR.ToString()].dataValue, entity.attributes[RoomConfig.EntityAttribute.GENDER.ToString()].dataValue);
		}
	}

	public void SetPlayer(Player player)
	{
		this.player = player;
		Debug.Log("SetPlayer: " + player.name);
		// Server position changes move the bike and can hand the view to this rider when it is
		// selected, independently of Update.
		this.player.position.OnChange += (changes) =>
		{
			if (bikePlayer != null)
			{
				bikePlayer.UpdatePlayerState(player);
				if (player.selected)
				{
					AddView();
				} else
				{
					addedView = false;
				}
			}
		};

		// Distance, road index and position are applied once here from the initial record; later
		// moves arrive through the handler above.
		bikePlayer.CurrentLength = player.distance;
		bikePlayer.IndexRoad = player.indexRoad;
		Vector3 position = new Vector3(player.position.x, player.position.y, player.position.z);
		transform.localPosition = position;
	}
	#endregion

	public bool IsFinishRoad()
	{
		return bikePlayer.IsFinishRoad;
	}

	public bool HasEntity()
	{
		return entity != null;
	}

	public int GetPlayerRank()
	{
		return player.rank;
	}

	/// <summary>
	/// User type 1 never switches view. Otherwise, the previous LocalBiker loses its model,
	/// animator, effects and lane before this rider becomes LocalBiker and gets the camera view.
	/// </summary>
	void AddView()
	{
		if (RuntimeData.user.type == 1)
			return;
		if (addedView)
			return;
		addedView = true;
		PlayerManager.Instance.LocalBiker.ShowModel(false);
		PlayerManager.Instance.LocalBiker.UpdateAnimator(false);
		PlayerManager.Instance.LocalBiker.EnableEffect(false);
		PlayerManager.Instance.LocalBiker.SetLane(false);

		PlayerManager.Instance.LocalBiker = bikePlayer;
		GameController.Instance.AddViewForPlayer(transform, player);
		bikePlayer.ShowModel(true);
		bikePlayer.UpdateAnimator(true);
		bikePlayer.EnableEffect(true);
		PlayerManager.Instance.LocalBiker.SetLane(true);

	}

	public string getSessionId()
	{
		return player.sessionId;
	}

	public bool IsSelected()
	{
		return player.selected;
	}

	public bool IsLocalPlayer()
	{
		return player.isLocalPlayer;
	}

	public bool IsRunning()
	{
		// IsRunning and IsFinish compare the raw state string, so any other state returns false
		// from both.
		return player.state == "playing";
	}

	public bool IsFinish()
	{
		return player.state == "finish";
	}

	public string GetPlayerName()
	{
		return player.name;
	}

}

/// <summary>
/// Payload of the UPDATE_POSITION message; the constructor creates rotation so its fields can be
/// set directly.
/// </summary>
public class UpdatePlayerState
{
	public float speed;
	public float power;
	public float calories;
	public float cadence;
	public float heartRate;
	public float lacticAcid;
	public float pwr;
	public PlayerRotation rotation;

	public UpdatePlayerState()
	{
		rotation = new PlayerRotation();
	}
}
