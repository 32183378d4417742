/*
 * Shows a ghost rider's name, avatar, distance ridden, gap to the local rider and speed, and fades
 * the ghost model as it moves away from the local player's model. It is used only in RoomManager
 * mode 4; in any other mode both Start and LoadData hide it. LoadData stores the ghost and fills
 * in name and avatar once. Update then refreshes the other values every frame while the ghost, the
 * local biker and the ghost model are present.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;
using Galvivio;
using RBLib.ExtensionMethods.ImageExtentions;
using CryingSnow.SpeedLines;
using Lean.Common;
using LucidSight.ColyseusSDK;

public class GhostInfoMainScreen : MonoBehaviour
{
    [SerializeField] private Text Name;
    [SerializeField] private Image avatar;
    [SerializeField] private Text roadPass;
    [SerializeField] private Text speed;

    [SerializeField] private Text distance;

    private BikePlayer ghost;

    private void Start()
    {
        if(RoomManager.mode!=4)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public void LoadData(BikePlayer ghost)
    {
        Debug.Log("<color=lime>Ghost load data</color>");
        if (RoomManager.mode!=4)
        {
            gameObject.SetActive(false);
            return;
        }
        Debug.Log("<color=lime>Ghost pass con</color>");

        gameObject.SetActive(true);
        this.ghost = ghost;
        // This check uses Unity's object test, so a missing or destroyed ghost is still stored but
        // leaves name and avatar unchanged.
        if (ghost)
        {
            SetAvatar();
            SetName();
            
        }
       
        
    }

    private void SetAvatar()
    {
        Player p = ghost.controller.Player;

        AssetModels.Instance.GetCharacterAvatarAsset(ghost.IndexAvatar);
        // With an icon URL, the sprite is downloaded, cropped to 70 by 70 and not cached. Without
        // one, the first built-in user icon is used.
        if (!string.IsNullOrEmpty(p.iconUrl))
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(p.iconUrl, (imgSprite, list) =>
                {
                    avatar.sprite = imgSprite;
                }
                , ImageAction.CROP, 70, 70, CacheType.None);
        else
        {
            avatar.sprite = AssetModels.Instance.UserIconList[0];
        }
    }

    private void SetName()
    {
        Player p = ghost.controller.Player;

        Name.text = p.name;
    }

    private void Update()
    {
        if (ghost==null || SingletonMonoBehaviour<PlayerManager>.Instance == null ||  SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker == null ||  !ghost.modelPlayer.customPlayer) return;

        UpdateRoadLength(ghost.CurrentLength);

        UpdateDistanceWithPlayer(ghost.CurrentLength - SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.CurrentLength);

        if (ghost.modelPlayer != null && ghost.modelPlayer.IsFinishRoad)
        {
            UpdateSpeed(0);
        }
        else
        {
            UpdateSpeed(ghost.Speed);
        }
        // Opacity uses the straight-line world distance between the two rider models, not the road
        // gap shown above.
        UpdateAlphaByDistance(Vector3.Distance(ghost.modelPlayer.customPlayer.transform.position,SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.playerModel.customPlayer.transform.position));
        Debug.LogError("LateUpdate ghost UpdateAlphaByDistance");
    }

    /// <summary>
    /// Update model, add alpha ghost near distance (Method when think about 3 distance)
    /// </summary>
    /// <param name="distance"></param>
    void UpdateAlphaByDistance(float distance)
    {
        // Example with CurrentNormalDistance 30: opacity is full up to 20, and at 25 it is 1 -
        // 5/10 = 0.5. From 30 onward, Clamp01 holds it at 0.
        float startAlphaDistance = (PlayerItem.CurrentNormalDistance / 3) * 2;
        float currentDistanceWithAlpha = (PlayerItem.CurrentNormalDistance / 3);
        if (distance > startAlphaDistance)
        {
            float alpha = Mathf.Clamp01(1 - ((distance - startAlphaDistance) / (currentDistanceWithAlpha)));
            ghost.modelPlayer.SetAlpha(alpha);
        }
        else
        {
            ghost.modelPlayer.SetAlpha(1);
        }
    }

    void UpdateRoadLength(float length)
    {
        // Example: 0 shows 0m, 523.456 shows 523.46m, and 1534 becomes 1.534, shown as 1.53km.
        if (length < 1000)
        {
            if (length == 0)
            {
                roadPass.text = length.ToString("0") + "m";
                return;
            }
            roadPass.text = length.ToString("0.00") + "m";
            return;
        }
        length = length / 1000;
        roadPass.text = length.ToString("0.00") + "km";
    }

    void UpdateDistanceWithPlayer(float length)
    {
        // A negative gap, meaning the ghost is behind, is shown as 0. The formatting then follows
        // the same rules as UpdateRoadLength.
        if (length < 0)
        {
            length = 0;
        }
        var tmpLength = Mathf.Abs(length);
        if (tmpLength < 1000)
        {
            if (tmpLength == 0)
            {

                distance.text = "ゴーストまでの距離 " + tmpLength.ToString("0") + "m";
                return;
            }
            distance.text = "ゴーストまでの距離 " + tmpLength.ToString("0.00") + "m";
            return;
        }
        tmpLength = tmpLength / 1000;
        distance.text = "ゴーストまでの距離  " + tmpLength.ToString("0.00") + "km";
    }

    void UpdateSpeed(float length)
    {

        // The value is printed without a fixed number of decimals, so 25.5 shows as 25.5km/h.
        speed.text = string.Format("{0}km/h", length);
    }
}
