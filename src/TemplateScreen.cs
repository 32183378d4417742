/*
 * Drives a shared header bar: it fills nickname, point and level texts and the avatar icon, shows
 * mail and friend badge counts, and routes navigation buttons to other screens or scenes. Start
 * wires the button listeners, reads the current user from RuntimeData, subscribes to the avatar
 * icon, the rank level and, when a store screen exists, store points, and picks which buttons show
 * from the active scene name. SetupScreen can later override that layout by room mode and scene,
 * and Update maps the Android back key onto the back buttons. Most values are written twice, once
 * to a main text and once to its Template twin.
 */
using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Sprite = UnityEngine.Sprite;

public class TemplateScreen : MonoBehaviour
{
    // The screen titles once lived here; they are the top-level ScreenName now.
    public class ScreenName : global::ScreenName { }

    [SerializeField]
    private Text txtNickname;

    /// <summary>
    /// Receives the same nickname as txtNickname in Start and updateData, and is the only nickname
    /// text that OnTopMapInitialized refreshes.
    /// </summary>
    [SerializeField]
    private Text txtNicknameTemplate;

    [SerializeField]
    private GameObject txtNumberMail;

    [SerializeField]
    private GameObject txtNumberMailSubmenu;

    [SerializeField]
    private GameObject txtNumberFriend;

    [SerializeField]
    private GameObject txtNumberFriendSubmenu;

    [SerializeField]
    private UnityEngine.UI.Button btnMail;

    [SerializeField]
    private UnityEngine.UI.Button btnFriend;

    [SerializeField]
    private UnityEngine.UI.Button btnSetting;

    [SerializeField]
    private UnityEngine.UI.Button btnBackTop;

    [SerializeField]
    private UnityEngine.UI.Button btnBackToTop;

    [SerializeField]
    private UnityEngine.UI.Button btnBackToHome;

    [SerializeField]
    private UnityEngine.UI.Button btnMenu;

    [SerializeField]
    private UnityEngine.UI.Button btnHome;

    [SerializeField]
    private Image imgIcon;

    [SerializeField]
    private Image imgIconTemplate;

    [SerializeField]
    private GameObject rightComponent;

    [SerializeField]
    private Text point;

    [SerializeField]
    private Text pointTemplate;

    [SerializeField]
    private Text txtLevel;

    [SerializeField]
    public Text txtLevelTemplate;

    [SerializeField]
    private GameObject TopPanel;

    [SerializeField]
    public Text txtRegistedCount;
    [SerializeField]
    public Text txtHostCount;

    [SerializeField]
    private GameObject Top;

    [SerializeField]
    private GameObject createSRPanel;

    [SerializeField]
    private GameObject settingPanel;

    [SerializeField]
    private GameObject selectPanel;

    [SerializeField]
    private GameObject joinSRPanel;

    [SerializeField]
    private CreateShareRideController createSRController;

    private OnStartListenerComponent topMapComponent;
    
    [Inject]
    private readonly UserRankResolver rankingPointResolver;
    
    [Inject]
    private readonly RemoteResourceResolver remoteResourceResolver;
    private void Start()
    {
        // Each of these three buttons asks the ScreenManager singleton to open its screen, passing
        // true.
        btnMail.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenMailboxScreen(true);
        });
        btnFriend.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenFriendScreen(true);
        });
        btnSetting.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenOptionScreen(true);
        });
        // This is the default home action. In GameScene and in the last branch of SetupScreen its
        // listeners are cleared and replaced with the end-confirmation dialog.
        btnHome.onClick.AddListener(() =>
        {
            SceneManager.LoadScene("TopScene");
            SoundManager.Instance.PlayBackgroundMusic((int)SoundManager.Song.BGM_Top);
        });

        // The Unity object test is false for an unassigned or destroyed button, so scenes without
        // these back buttons skip their listeners.
        if (btnBackToHome)
        {
            btnBackToHome.onClick.AddListener(() =>
            {
                // Back steps out one level at a time. An open settings panel returns to the select
                // panel and its navigation buttons first; otherwise an open join or create panel
                // is closed. Only when none of these is open does it load HomeScene.
                if (settingPanel.activeInHierarchy)
                {
                    settingPanel.SetActive(false);
                    selectPanel.SetActive(true);
                    createSRController.SetUpNaviButtons(true);
                }
                else if (joinSRPanel.activeInHierarchy || createSRPanel.activeInHierarchy)
                {
                    joinSRPanel.SetActive(false);
                    createSRPanel.SetActive(false);
                }
                else
                {
                    SceneManager.LoadScene("HomeScene");
                }
            
            });
        }

        if (btnBackTop)
        {
            btnBackTop?.onClick.AddListener(() =>
            {
                SceneManager.LoadScene("TopScene");
                SoundManager.Instance.PlayBackgroundMusic((int)SoundManager.Song.BGM_Top);
            });
        }

        if (btnBackToTop)
        {
            btnBackToTop?.onClick.AddListener(() =>
            {
                SceneManager.LoadScene("TopScene");
                SoundManager.Instance.PlayBackgroundMusic((int)SoundManager.Song.BGM_Top);
            });
        }

        txtNickname.text = RuntimeData.user.info.nickname;
        txtNicknameTemplate.text = RuntimeData.user.info.nickname;

        var path = PlayerPrefs.GetString("AvaIconPath", "");
        // A null icon is ignored, so the previous sprite stays. Each image is null-checked on its
        // own, so a header with only one of them still gets the icon.
        remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
        {
            if (icon != null)
            {
                if (imgIcon != null)
                {
                    imgIcon.sprite = icon;
                }

                if (imgIconTemplate != null)
                {
                    imgIconTemplate.sprite = icon;
                }
            }
        });
        
        // N0 formats with culture group separators and no decimals, so 1234567 shows as 1,234,567
        // under an English culture.
        point.text = RuntimeData.user.info.point.ToString("N0");
        pointTemplate.text = RuntimeData.user.info.point.ToString("N0");

        // Layout by scene name: HomeScene shows the mail and back-to-top groups and hides friend,
        // home and menu. GameScene hides back-to-top, the right component and menu, and shows
        // home. Any other scene hides back-to-top, mail and home, and shows the menu.
        if (SceneManager.GetActiveScene().name == "HomeScene")
        {
            btnMail.transform.parent.gameObject.SetActive(true);
            btnBackTop?.transform.parent.gameObject.SetActive(true);
            btnFriend.transform.parent.gameObject.SetActive(false);
            btnHome.gameObject.SetActive(false);
            btnMenu.gameObject.SetActive(false);
        }
        else if (SceneManager.GetActiveScene().name == "GameScene")
        {
            btnBackTop?.transform.parent.gameObject.SetActive(false);
            btnHome.gameObject.SetActive(true);
            rightComponent.SetActive(false);
            btnMenu.gameObject.SetActive(false);
            // Clearing first drops the TopScene handler added above, so in a game the home button
            // only opens the Menu's end confirmation. RemoveAllListeners leaves listeners set in
            // the Inspector in place.
            btnHome.onClick.RemoveAllListeners();

        btnHome.onClick.AddListener(() =>
        {
            // FindObjectOfType without the includeInactive flag finds only active Menu objects;
            // SetupScreen's call also searches inactive ones.
            FindObjectOfType<Menu>().showConfirmEnd();
        });

       }
        else
        {
            btnBackTop?.transform.parent.gameObject.SetActive(false);
            btnMail.transform.parent.gameObject.SetActive(false);
            btnHome.gameObject.SetActive(false);
            btnMenu.gameObject.SetActive(true);
        }

        // Rebuilding now makes the nickname's layout reflect its new text size in this frame
        // rather than at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(txtNickname.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(txtNicknameTemplate.GetComponent<RectTransform>());
        topMapComponent = TopPanel.GetComponent<OnStartListenerComponent>();
        // When the top panel's component raises its start event, the template nickname is
        // refreshed.
        topMapComponent.OnStartEvent += OnTopMapInitialized;

        rankingPointResolver.RankLevelReactiveProperty.Subscribe(UpdateLevel);
        
        // Points follow the store's live value only when a store screen exists; otherwise the text
        // keeps the value read above. The store's value before it opens is skipped, so the text
        // keeps the value read above until the store sets one. Only the main point text is
        // updated, not the template.
        if (SingletonMonoBehaviour<ScreenManager>.Instance.StoreScreen != null)
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.StoreScreen.PointProperty.Subscribe(pointValue =>
            {
                point.text = pointValue.ToString("N0");
            }, true);
        }
    }

    private void OnDisable()
    {
     
        topMapComponent.OnStartEvent -= OnTopMapInitialized;   
    }

    private void OnTopMapInitialized()
    {
        // The 0.1 s delay is tied to this object's lifetime: if the object is destroyed first, the
        // delay is cancelled and the refresh does not run.
        UniTask.Delay(TimeSpan.FromSeconds(0.1f), cancellationToken: this.GetCancellationTokenOnDestroy())
            .ContinueWith(() =>
            {
                // Clearing first makes the next assignment a real change for the Text, so it marks
                // itself dirty even when the nickname is unchanged.
                txtNicknameTemplate.text = string.Empty;
        
                txtNicknameTemplate.text = RuntimeData.user.info.nickname;
                LayoutRebuilder.ForceRebuildLayoutImmediate(txtNicknameTemplate.GetComponent<RectTransform>());
            });
    }

    private void Update()
    {
        // The Android back key acts as a back button. With no btnBackToHome it uses btnBackToTop,
        // with an active btnBackToHome it uses that, and otherwise it falls back to btnBackToTop.
        // onClick.Invoke runs the listeners even when the button is not interactable.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            if (btnBackToHome == null)
            {
                if (btnBackToTop != null) btnBackToTop.onClick.Invoke();
            }
            else if (btnBackToHome.gameObject.activeInHierarchy)
            {
                btnBackToHome.onClick.Invoke();
            }
            else
            {
                if (btnBackToTop != null) btnBackToTop.onClick.Invoke();
            }
        }
    
    }

    private void UpdateLevel(int rank)
    {
        txtLevel.text = rank.ToString();
        txtLevelTemplate.text = rank.ToString();
    }

    public void updateData()
    {
        // Re-reads nickname and points from RuntimeData for callers that changed the cached user
        // after Start; the level is left alone because it follows the rank resolver.
        txtNickname.text = RuntimeData.user.info.nickname;
        txtNicknameTemplate.text = RuntimeData.user.info.nickname;
        point.text = RuntimeData.user.info.point.ToString("N0");
        pointTemplate.text = RuntimeData.user.info.point.ToString("N0");

        LayoutRebuilder.ForceRebuildLayoutImmediate(txtNickname.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(txtNicknameTemplate.GetComponent<RectTransform>());
    }
    public void updateMail(int numOfMail)
    {
        // Zero or negative counts hide both badges and leave their old text in place.
        if (numOfMail <= 0)
        {
            txtNumberMail.SetActive(false);
            txtNumberMailSubmenu.SetActive(false);
            return;
        }
        // Counts below 99 show as they are and larger ones are capped: 98 shows 98, while 99 and
        // 150 both show +99. The true argument lets GetComponentInChildren find the Text while the
        // badge is still inactive.
        txtNumberMail.GetComponentInChildren<Text>(true).text = numOfMail < 99 ? numOfMail.ToString() : "+99";
        txtNumberMailSubmenu.GetComponentInChildren<Text>(true).text = numOfMail < 99 ? numOfMail.ToString() : "+99";
        txtNumberMail.SetActive(true);
        txtNumberMailSubmenu.SetActive(true);
    }
    public void updateFriend(int numOfReq)
    {
        if (numOfReq <= 0)
        {
            txtNumberFriend.SetActive(false);
            txtNumberFriendSubmenu.SetActive(false);
            return;
        }
        txtNumberFriend.GetComponentInChildren<Text>(true).text = numOfReq < 99 ? numOfReq.ToString() : "+99";
        txtNumberFriendSubmenu.GetComponentInChildren<Text>(true).text = numOfReq < 99 ? numOfReq.ToString() : "+99";
        txtNumberFriend.SetActive(true);
        txtNumberFriendSubmenu.SetActive(true);
    }

    public void SetupScreen(string screenName)
    {
        // Nearby room mode is checked before the scene, so it applies in every scene: the mail and
        // setting groups show, while friend, home and menu are hidden.
        if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == jp.co.galvivio.Application.RoomManagement.Define.ROOMTYPE.NEARBY)
        {
            btnMail.transform.parent.gameObject.SetActive(true);
            btnFriend.transform.parent.gameObject.SetActive(false);
            btnSetting.transform.parent.gameObject.SetActive(true);
            btnHome.gameObject.SetActive(false);
            btnMenu.gameObject.SetActive(false);
            return;
        }

        // In HomeScene the home button is shown with TopPanel but keeps whatever listeners it
        // already has.
        if (SceneManager.GetActiveScene().name == "HomeScene")
        {
            btnMail.transform.parent.gameObject.SetActive(false);
            btnFriend.transform.parent.gameObject.SetActive(false);
            btnSetting.transform.parent.gameObject.SetActive(false);
            btnHome.gameObject.SetActive(true);
            btnMenu.gameObject.SetActive(false);
            TopPanel.SetActive(true);
            Debug.Log("CHECK SETING");
            return;
        }


        // Any other scene gets the same visible set, but the home button is rewired to the end
        // confirmation and the Top object is hidden.
        btnMail.transform.parent.gameObject.SetActive(false);
        btnFriend.transform.parent.gameObject.SetActive(false);
        btnSetting.transform.parent.gameObject.SetActive(false);
        btnHome.gameObject.SetActive(true);
        btnMenu.gameObject.SetActive(false);
        TopPanel.SetActive(true);
        btnHome.onClick.RemoveAllListeners();

        btnHome.onClick.AddListener(() =>
        {
            FindObjectOfType<Menu>(true).showConfirmEnd();
        });
        Top.SetActive(false);
    }
    
    public void ShowNickname(bool show)
    {
    }
}
