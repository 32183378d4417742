/*
 * Drives a Unity demo screen for a voice-call service over HTTP and a Colyseus room connection.
 * Start refills the username and password fields from PlayerPrefs and wires the buttons. Login
 * posts the credentials, keeps the returned access token and then fetches the profile. Joining a
 * room needs that token and profile: it joins a Colyseus room, spawns a voice-call controller from
 * a prefab and attaches it to the room. Keyboard keys mute or unmute the local microphone through
 * the WebGL voice support singleton.
 */
using Colyseus;
using Colyseus.Schema;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.WebRTC.Unity;
using Mirabo.VoiceCall;
using Mirabo.VoiceCall.WebGL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VoiceRoom.Schemas;

public class WELVOVEXDemo : MonoBehaviour
{
    [SerializeField]
    private InputField _usernameInputField;

    [SerializeField]
    private InputField _passwordInputField;

    [SerializeField]
    private Text _statusText;

    [SerializeField]
    private Button _loginButton;

    [SerializeField]
    private InputField _roomIdInputField;

    [SerializeField]
    private Button _joinRoomButton;

    [SerializeField]
    private Button _createRoomButton;
    /// <summary>
    /// Set once login returns a response and never cleared, so a later login click is ignored.
    /// </summary>
    private bool _signedIn = false;
    /// <summary>
    /// True only while LoginAsync runs, so repeated clicks can't start overlapping logins.
    /// </summary>
    private bool _connecting = false;

    private ColyseusClient _syncClient;
    private ColyseusRoom<VoiceRoomState> _room;

    private UserInfo _userInfo;
    private WELVOVEXLoginResponse _loginResponse;

    /// <summary>
    /// Instance made from _voiceCallPrefab on each join; the previous one is destroyed first.
    /// </summary>
    private WELVOVEXVoiceCallController _voiceCallController;

    [SerializeField]
    private WELVOVEXVoiceCallController _voiceCallPrefab;
    private WELVOVEXPeerHandlerFactory _handlerFactory;

    [SerializeField] private string _apiUrl = "https://api.voice-demo.example";
    [SerializeField] private string _syncUrl = "wss://signal.voice-demo.example";
    private bool _joinedRoom;
    private bool _joiningRoom;

    private void Start()
    {
        _usernameInputField.text = PlayerPrefs.GetString("username");  
        _passwordInputField.text = PlayerPrefs.GetString("password");

        _loginButton.onClick.AddListener(OnLoginButtonClicked);

        _joinRoomButton.onClick.AddListener(OnJoinRoomButtonClicked);
        _createRoomButton.onClick.AddListener(OnCreateRoomButtonClicked);
    }

    private void Update()
    {
        // The return after M means pressing M and U in the same frame leaves the user muted.
        if (Input.GetKeyDown(KeyCode.M))
        {
            VoiceCallSupportWebGL.Instance.MuteSelf(true);
            return;
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            VoiceCallSupportWebGL.Instance.MuteSelf(false);
        }
    }
    private void OnLoginButtonClicked()
    {

        // The discard starts the async work without waiting, so the click handler returns at once.
        _ = LoginAsync();
    }

    private void OnJoinRoomButtonClicked()
    {
        _ = JoinRoomAsync();
    }

    private void OnCreateRoomButtonClicked()
    {
        _ = CreateRoomAsync();
    }

    /// <summary>
    /// Reads the token with the null-forgiving operator, so it throws if read before a login
    /// response is stored.
    /// </summary>
    public string Authorization => "Bearer " + _loginResponse!.AccessToken;

    private async UniTaskVoid LoginAsync()
    {
        // Skips a new attempt while one is in flight or after a response has been received.
        if (_signedIn == true || _connecting)
        {
            return;
        }

        _statusText.color = Color.yellow;
        _statusText.text = $"Connecting";

        _connecting = true;

        try
        {
            var loginRequestInfo = new WELVOVEXLoginRequest()
            {
                Username = _usernameInputField.text.Trim(),
                Password = _passwordInputField.text.Trim()
            };

            // The trimmed values are saved so Start can fill the fields on the next launch.
            PlayerPrefs.SetString("username", loginRequestInfo.Username);
            PlayerPrefs.SetString("password", loginRequestInfo.Password);
            PlayerPrefs.Save();

            var jsonString = JsonConvert.SerializeObject(loginRequestInfo);
            Debug.Log(loginRequestInfo.Username);

            //login
            var loginRequest = UnityWebRequest.Post(_apiUrl + "/api/login", default(string));
            loginRequest.SetRequestHeader("Content-Type", "application/json");
            loginRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonString));

            // With UniTask, an awaited request that ends in an error throws, and the catch block
            // shows its message.
            var loginResponse = await loginRequest.SendWebRequest();

            _loginResponse = JsonConvert.DeserializeObject<WELVOVEXLoginResponse>(loginResponse.downloadHandler.text);
            Debug.LogError("Login succeeded");

            _statusText.text = $"Login result : {JsonConvert.SerializeObject(_loginResponse)}";
            _statusText.color = Color.green;
            // Marked signed in before the profile call, so a profile failure still blocks another
            // login.
            _signedIn = true;

            //profile
            var profileRequest = UnityWebRequest.Get(_apiUrl + "/api/profile");
            profileRequest.SetRequestHeader("Content-Type", "application/json");
            profileRequest.SetRequestHeader("Authorization", "Bearer " + _loginResponse.AccessToken);

            var profileResponse = await profileRequest.SendWebRequest();
            _userInfo = JsonConvert.DeserializeObject<UserInfo>(profileResponse.downloadHandler.text);
            Debug.LogError(JsonConvert.SerializeObject(_userInfo));
        }
        catch (Exception ex)
        {
            _statusText.text = ex.Message;
            _statusText.color = Color.red;
        }
        finally
        {
            // Clearing the flag here lets the user retry after a failed request.
            _connecting = false;
        }
    }

    /// <summary>
    /// Decodes the middle segment of a dot-separated token, such as a JWT payload, into text. It
    /// returns an empty string when the token has fewer than three segments.
    /// </summary>
    public static string Base64Encode(string token)
    {
        string[] arr = token.Split('.');

        if (arr.Length > 2)
        {
            string head = arr[1];
            // Pads to a multiple of four. A 10-character segment gives 4 - 2 = 2, so "==" is
            // added. An 8-character segment gives 4, which adds nothing.
            int mod = 4 - head.Length % 4;
            if (mod < 4)
            {
                head += new string('=', mod);
            }

            byte[] b = Convert.FromBase64String(head);
            return Encoding.ASCII.GetString(b);
        }
        return "";
    }

    private async UniTaskVoid JoinRoomAsync()
    {
        // Only the login response is checked; the profile fields read below come from _userInfo.
        if (_loginResponse == null)
        {
            return;
        }

        // A new client is made on every join, replacing any earlier one.
        _syncClient = new ColyseusClient(_syncUrl);

        //destroy previous VoiceCallController
        if (_voiceCallController != null)
        {
            Destroy(_voiceCallController.gameObject);
        }

        // A room id of "42" gives the room name "Room-42".
        var roomName = "Room-" + _roomIdInputField.text;

        //create options
        var options = new Dictionary<string, object>();

        options.Add("userId", _userInfo.userId);
        options.Add("name", _userInfo.nickname);
        options.Add("roomName", roomName);
        options.Add("userToken", _loginResponse.AccessToken);


        // The room must be joined before the controller exists, because Attach below takes the
        // joined room.
        _room = await _syncClient.Join<VoiceRoomState>(roomName, options);

        //instantiate
        _voiceCallController = WELVOVEXVoiceCallController.Instantiate(_voiceCallPrefab);
        _handlerFactory = _voiceCallController.GetComponent<WELVOVEXPeerHandlerFactory>();

        //attach
        await _voiceCallController.Attach(_room);

        _statusText.text = $"SessionId: {_room.SessionId}";
        _statusText.color = Color.blue;

        // The error handler is added only after Attach finishes, so errors raised before that
        // don't reach the status text.
        _room.OnError += (code, msg) =>
        {
            _statusText.text = $"Room error : {msg}";
            _statusText.color = Color.red;
        };
    }

    private async UniTaskVoid CreateRoomAsync()
    {
        // Int32.Parse throws on an empty or non-numeric room id. The room size is fixed at 10
        // visitors.
        var roomInfo = new WELVOVEXCreateRoomRequest()
        {
            VisitorNumber = 10,
            Type = "voice",
            Id = Int32.Parse(_roomIdInputField.text),
        };
        var jsonString = JsonConvert.SerializeObject(roomInfo);
        var url = "https://rooms.voice-demo.example:2600/rooms";
        var loginRequest = UnityWebRequest.Post(url, default(string));
        loginRequest.SetRequestHeader("Content-Type", "application/json");
        // Needs a completed login, because the token is read from _loginResponse.
        loginRequest.SetRequestHeader("Authorization", "Bearer " + _loginResponse.AccessToken);
        loginRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonString));

        var response = await loginRequest.SendWebRequest();
        Debug.LogError("CreateRoomAsync: " + response.downloadHandler.text);
    }

    /// <summary>
    /// Unhooks the login and join listeners and leaves the room, if one was joined, when the object
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (_loginButton != null)
        {
            _loginButton.onClick.RemoveListener(OnLoginButtonClicked); ;
        }

        if (_joinRoomButton != null)
        {
            _joinRoomButton.onClick.RemoveListener(OnJoinRoomButtonClicked); ;
        }

        if (_room != null)
        {
            _room.Leave();
        }
    }

    /// <summary>
    /// Profile returned by the profile endpoint. userId and nickname become the join options.
    /// </summary>
    public class UserInfo
    {
        public string tid;
        public int userId;
        public string iconUrl;
        public string username;
        public string nickname;
    }
}

public class WELVOVEXLoginRequest
{
    /// <summary>
    /// The username field is sent under the JSON key "email".
    /// </summary>
    [JsonProperty("email")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }
}

public class WELVOVEXCreateRoomRequest
{
    [JsonProperty("visitorNumber")]
    public int VisitorNumber { get; set; }
    [JsonProperty("type")]
    public string Type { get; set; }
    [JsonProperty("id")]
    public int Id { get; set; }
}

/// <summary>
/// Only AccessToken is used here, as the bearer token for the profile request, room creation and
/// joining.
/// </summary>
public class WELVOVEXLoginResponse
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }
    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; }
}
