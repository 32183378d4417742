/*
 * Keeps an OnlineMaps minimap following the selected bike player along the course and points a
 * marker toward the next course point. Update runs MinimapUpdate, AngleCalculate and MoveMap in
 * that order. MinimapUpdate picks the target point and a time to reach it, AngleCalculate turns
 * the current-to-target direction into a heading, and MoveMap advances the shared lng/lat at a
 * speed chosen to arrive in that time. For users whose type is not 0, this runs only while the
 * GameController has a current view, and the marker is hidden otherwise. Travelled and remaining
 * path lines go to MinimapRacingPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapFollowLocalPlayer : MonoBehaviour
{
    private OnlineMaps Map;
    public Transform Marker;

    public List<PlayerController> bikePlayers;

    /// <summary>
    /// Map centre owned by this component: moved by MoveMap each frame and reset by CurrentPosition
    /// when the selected player changes.
    /// </summary>
    private Double lng = 0;
    private Double lat = 0;
    private Double targetLng;
    private Double targetLat;

    [SerializeField] private bool isOverViewMode = true;

    private float rotation = 0;
    private double MapSpeed = 0;
    private double MoveTime = 0;
    private double Realspeed = 0;
    private double RealDistance = 0;

    [SerializeField] private Image TargetImage;
    [SerializeField] private Button place1Button;
    [SerializeField] private Camera mapCamera;
    [SerializeField] RectTransform CanvasRect;

    string CurrentPlayerName;

    OnlineMapsTileSetControl zoomControl;
    GameController gameController;

    private MinimapRacingPath minimapRacingPath;

    void Start()
    {
        bikePlayers = new List<PlayerController>();
        Map = GetComponent<OnlineMaps>();

        GetBikePlayers();

        zoomControl = Map.GetComponent<OnlineMapsTileSetControl>();
        gameController =  FindObjectOfType<GameController>();

        minimapRacingPath = FindObjectOfType<MinimapRacingPath>();
    }

    // Update is called once per frame
    void Update()
    {
        if (RuntimeData.user.type == 0)
        {
            if (bikePlayers == null) return;

            MinimapUpdate();
            AngleCalculate();
            MoveMap();

            // Zoom is allowed only while the pointer is over a UI object with MouseTargetUI.
            zoomControl.allowZoom = isMouseOverUI();
        }
        else
        {
            zoomControl.allowZoom = isMouseOverUI();
            if (gameController.currentView == null)
            {
                if (Marker.gameObject.activeInHierarchy)
                {
                    Marker.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!Marker.gameObject.activeInHierarchy)
                {
                    Marker.gameObject.SetActive(true);
                }

                MinimapUpdate();
                AngleCalculate();
                MoveMap();
            }
        }
    }

    bool isMouseOverUI()
    {

        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointerEventData, results);

        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].gameObject.GetComponent<MouseTargetUI>() != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Centres the map on the first MarkerFollowPlayer whose player's bike has the same name,
    /// copying its position into lng and lat so MoveMap continues from there; with no match they
    /// keep their values.
    /// </summary>
    private void CurrentPosition(BikePlayer newplayer)
    {
        //绑定Marker
        MarkerFollowPlayer[] markers = FindObjectsOfType<MarkerFollowPlayer>();
        foreach (MarkerFollowPlayer m in markers)
        {
            if (m.Player.CurrentBikePlayer.name == newplayer.name)
            {
                Debug.Log("Get player");
                m.GetMarkerPosition(out lng, out lat);
                Map.SetPosition(lng, lat);
                return;
            }
        }
    }

    private void MoveMap()
    {
        // The step is MapSpeed times frame time over 3600, taken along rotation + 180 degrees, and
        // it uses the speed from the previous frame.
        OnlineMapsUtils.GetCoordinateInDistance(lng, lat, (float)MapSpeed * Time.deltaTime / 3600, rotation + 180, out lng, out lat);

        double ddx, ddy;
        OnlineMapsUtils.DistanceBetweenPoints(lng, lat, targetLng, targetLat, out ddx, out ddy);

        // Speed is the remaining distance over MoveTime, so at this rate the gap closes in
        // MoveTime × 3600 seconds; e.g. MoveTime 0.025 gives 90 seconds.
        if (MoveTime > 0)
        {
            MapSpeed = Math.Sqrt(ddx * ddx + ddy * ddy) / MoveTime;
        }
        else
        {
            MapSpeed = 0;
        }
        Map.SetPosition(lng, lat);
        minimapRacingPath.UpdatePath(lng, lat);

        // Within 0.001 of the target the speed is zeroed, so the next frame's step is zero.
        if (Math.Sqrt(ddx * ddx + ddy * ddy) <= 0.001)
        {
            MapSpeed = 0;
        }
    }

    /// <summary>
    /// Example: RealDistance 0.5 and Realspeed 20 give MoveTime 0.025; zero or negative speed gives
    /// 0, which makes MoveMap set MapSpeed to 0.
    /// </summary>
    private void TimeCalculate()
    {
        if (Realspeed > 0)
        {
            MoveTime = RealDistance / Realspeed;
        }
        else
        {
            MoveTime = 0;
        }
    }

    private void MinimapUpdate()
    {
        foreach (PlayerController bikePlayer in bikePlayers)
        {
            if (bikePlayer.IsSelected())
            {
                //若选择玩家改变，则更新
                BikePlayer CurrentBikePlayer = bikePlayer.CurrentBikePlayer;
                if (CurrentPlayerName != CurrentBikePlayer.name)
                {
                    CurrentPlayerName = CurrentBikePlayer.name;
                    CurrentPosition(CurrentBikePlayer);
                    // Returning here leaves the previous target in place for this frame and skips
                    // the remaining players.
                    return;
                }
                else
                {
                    // At the final point speed is set to zero and no IndexRoad + 1 lookup happens.
                    if (CurrentBikePlayer.IndexRoad < CurrentBikePlayer.DataCourse.courseInfo.GeometryList.Count - 1)
                    {
                        // Only latitude is compared, so the paths are rebuilt when the next
                        // point's latitude differs from the stored target.
                        if (targetLat != CurrentBikePlayer.DataCourse.courseInfo.GeometryList[CurrentBikePlayer.IndexRoad + 1].Latitude)
                        {
                            targetLng = CurrentBikePlayer.DataCourse.courseInfo.GeometryList[CurrentBikePlayer.IndexRoad + 1].Longitude;
                            targetLat = CurrentBikePlayer.DataCourse.courseInfo.GeometryList[CurrentBikePlayer.IndexRoad + 1].Latitude;

                            List<GeometryInfo> geometries = new List<GeometryInfo>();
                            // Travelled path holds points 0 through IndexRoad, then IndexRoad
                            // again, e.g. IndexRoad 2 gives 0, 1, 2, 2.
                            for (int i = 0; i <= CurrentBikePlayer.IndexRoad; i++)
                            {
                                geometries.Add(CurrentBikePlayer.DataCourse.courseInfo.GeometryList[i]);
                            }
                            geometries.Add(CurrentBikePlayer.DataCourse.courseInfo.GeometryList[CurrentBikePlayer.IndexRoad]);
                            minimapRacingPath.LoadPath(geometries);

                            List<GeometryInfo> Overviewgeometries = new List<GeometryInfo>();
                            // Remaining path runs from the last point back to IndexRoad + 1, e.g.
                            // 6 points with IndexRoad 2 give 5, 4, 3.
                            for (int i = CurrentBikePlayer.DataCourse.courseInfo.GeometryList.Count - 1; i > CurrentBikePlayer.IndexRoad; i--)
                            {
                                Overviewgeometries.Add(CurrentBikePlayer.DataCourse.courseInfo.GeometryList[i]);
                            }
                            minimapRacingPath.LoadOverviewPath(Overviewgeometries);
                        }

                        // Distance left to the next point divided by 1000, e.g. next Distance 1500
                        // and CurrentLength 1000 give 0.5.
                        RealDistance = (CurrentBikePlayer.DataCourse.courseInfo.GeometryList[CurrentBikePlayer.IndexRoad + 1].Distance - CurrentBikePlayer.CurrentLength) / 1000f;
                        Realspeed = CurrentBikePlayer.Speed;
                    }
                    else
                    {
                        Realspeed = 0;
                    }

                    TimeCalculate();
                }
            }

            if (bikePlayer.IsLocalPlayer())
            {
                if (bikePlayer.IsFinish())
                {
                    // Deactivating the root also stops this component's Update.
                    transform.root.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Raises TargetImage's alpha, waits one second, then sets it to 0.
    /// </summary>
    IEnumerator Loading(BikePlayer bikeplayer)
    {
        Color tempColor = TargetImage.color;
        tempColor.a = 232f;
        TargetImage.color = tempColor;

        yield return new WaitForSeconds(1);

        tempColor.a = 0f;
        TargetImage.color = tempColor;
    }

    private void AngleCalculate()
    {
        double currentX, currentY;
        Map.projection.CoordinatesToTile(lng, lat, Map.zoom, out currentX, out currentY);

        double targetX, targetY;
        Map.projection.CoordinatesToTile(targetLng, targetLat, Map.zoom, out targetX, out targetY);

        // Heading is the 2D angle between the two tile positions minus 90, while the marker's z
        // rotation is minus that angle minus 90.
        rotation = (float)OnlineMapsUtils.Angle2D(currentX, currentY, targetX, targetY) - 90;

        Marker.eulerAngles = new Vector3(0, 0, -(float)OnlineMapsUtils.Angle2D(currentX, currentY, targetX, targetY) - 90);
    }

    /// <summary>
    /// Adds every PlayerController in the scene whose name is not already listed, so repeated calls
    /// only add new names.
    /// </summary>
    public void GetBikePlayers()
    {
        PlayerController[] players = FindObjectsOfType<PlayerController>();
        foreach (PlayerController player in players)
        {
            if (bikePlayers.Count == 0)
            {
                bikePlayers.Add(player);
            }
            else if (!CheckListPlayers(player))
            {
                 bikePlayers.Add(player);
            }
        }
    }
    

    public void removeBikePlayer(PlayerController player)
    {
        bikePlayers.Remove(player);
    }

    /// <summary>
    /// Matches by GameObject name, so two players with the same name count as one.
    /// </summary>
    bool CheckListPlayers(PlayerController player)
    {
        foreach (PlayerController p in bikePlayers)
        {
            if (player.name == p.name)
                return true;
        }
        return false;
    }
}
