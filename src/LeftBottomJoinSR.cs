/*
 * Acts as a three-tab bar for players, garage and device on the home screen. Each button resets
 * all three items to the default color. It then toggles the main panel, the garage screen and the
 * device popup through ScreenManager, highlights its own item and raises its public Action for
 * outside listeners. Enabling the object simulates a players click, so that tab is selected
 * whenever the bar appears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeftBottomJoinSR : MonoBehaviour
{
    [SerializeField] private Button        btnPlayers;
    [SerializeField] private Button        btnGarage;
    [SerializeField] private Button        btnDevice;
    [SerializeField] private HomeButtomItem itemPlayers;
    [SerializeField] private HomeButtomItem itemGarage;
    [SerializeField] private HomeButtomItem itemDevice;
    [SerializeField] private GameObject    main;
    [SerializeField] private Color         defaults;
    [SerializeField] private Color         chooseImage;
    [SerializeField] private Color         chooseText;
    
    public Action OnClickBtnPlayers;
    public Action OnClickBtnGarage;
    public Action OnClickBtnDevices;

    void Awake()
    {
        // Each handler calls HideAll before highlighting its own item; in the other order, the
        // highlight would be reset to the default color.
        btnDevice.onClick.AddListener(() =>
        {
            HideAll();
            main.SetActive(false);
            // The device tab closes the garage before opening the popup, while the garage handler
            // closes the popup before opening the garage.
            ScreenManager.Instance.OpenGarageScreen(false);
            ScreenManager.Instance.OpenConnectDevicePopup(true);
            itemDevice.SetColor(chooseImage, chooseText);
            
            OnClickBtnDevices?.Invoke();
        });
        
        btnPlayers.onClick.AddListener(() =>
        {
            HideAll();
            main.SetActive(true);
            ScreenManager.Instance.OpenGarageScreen(false);
            ScreenManager.Instance.OpenConnectDevicePopup(false);
            itemPlayers.SetColor(chooseImage, chooseText);
            
            OnClickBtnPlayers?.Invoke();
        });
        
        btnGarage.onClick.AddListener(() =>
        {
            HideAll();
            main.SetActive(false);
            ScreenManager.Instance.OpenConnectDevicePopup(false);
            ScreenManager.Instance.OpenGarageScreen(true);
            itemGarage.SetColor(chooseImage, chooseText);
            
            OnClickBtnGarage?.Invoke();
        });
    }

    void Update()
    {
        
    }

    private void OnEnable()
    {
        // Invoke runs the listener added in Awake, which Unity calls before OnEnable on the same
        // object, so the players tab is active on every enable.
        btnPlayers.onClick.Invoke();
    }

    void HideAll()
    {
        itemDevice.SetColor(defaults);
        itemGarage.SetColor(defaults);
        itemPlayers.SetColor(defaults);
    }
}
