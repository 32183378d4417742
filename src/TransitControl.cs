/*
 * Controller for the top menu screen. Start shows the resolved background and avatar icon sprites
 * and the saved nickname, and wires the watch, ride and exit buttons to scene loads or quitting.
 * On application quit it saves, for the current user, the store item ids, the equipped garage
 * items and the daily mission ids to their repositories.
 */
using UnityEngine;
using RBLib.ExtensionMethods;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;
using Zenject;

public class TransitControl : MonoBehaviour
{   
    public Button btnWatch, btnRide, btnExit;
    [SerializeField] Text playerName;
    [SerializeField] Image imgIcon, topBG;
    /// <summary>
    /// Zenject fills these fields, and Start and OnApplicationQuit use them without null checks.
    /// </summary>
    [Inject] private readonly RemoteResourceResolver remoteResourceResolver;
    [Inject] private readonly StoreNewStatusRepository m_storeNewStatusRepository;
    [Inject] private readonly GarageNewStatusRepository m_garageNewStatusRepository;
    [Inject] private readonly MissionNewStatusRepository m_misssionNewStatusRepository;

    // Start is called before the first frame update
    void Start()
    {
        remoteResourceResolver.TopBackgroundProperty.Subscribe(bg => {
            // Null sprites are ignored and the current image is kept; topBG may also be
            // unassigned.
            if (bg != null && topBG != null)
            {
                topBG.sprite = bg;
            }
        });

        remoteResourceResolver.AvatarIconProperty.Subscribe(icon => {
            if (icon != null && imgIcon != null)
            {
                imgIcon.sprite = icon;
            }
        });
        btnWatch.onClick.AddListener(Watch);
        btnRide.onClick.AddListener(Ride);
        btnExit.onClick.AddListener(Quit);
        // Empty when no NICKNAME has been saved.
        playerName.text = PlayerPrefs.GetString("NICKNAME", "");
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void Watch()
    {
        Debug.Log("========================================================= Watch");
        SceneManager.LoadScene("LiveStreamScene");
    }

    private void Ride()
    {
        Debug.Log("========================================================= Ride");
         SceneManager.LoadScene("HomeScene");
    }

    private void Quit() {
        // Application.Quit is ignored in the Unity Editor, so this does nothing there.
        Application.Quit();
    }

    private void OnApplicationQuit() {
        // Each store type saves the ids of every item in its runtime store list, keyed by user id.
        m_storeNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Bicycle, RuntimeData.bicycleStores.Select(x => x.id));
        m_storeNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Avatar, RuntimeData.avatarStores.Select(x => x.id));
        m_storeNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Helmet, RuntimeData.helmetStores.Select(x => x.id));

        // The garage saves only the one equipped id per type.
        m_garageNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Bicycle, RuntimeData.user.info.garage.bicycleId);
        m_garageNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Avatar, RuntimeData.user.info.garage.avatarId);
        m_garageNewStatusRepository.Save(RuntimeData.user.info.userId, StoreItemType.Helmet, RuntimeData.user.info.garage.helmetId);
        
        m_misssionNewStatusRepository.Save(RuntimeData.user.info.userId, RuntimeData.dailyPlayerMissions.Select(x => x.missionId).ToArray());
    }

}
