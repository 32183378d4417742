/*
 * Moves a map marker along a rider's course so that it follows the PlayerController whose name
 * matches this GameObject. Start finds the map and the player, then drops the marker at the
 * rider's current distance along the current road segment. Each frame, GetPlayerPos takes the
 * segment's end point and turns the remaining distance and the rider's speed into a travel time.
 * AngleCalculate then aims at that end point. MoveMarker steps toward it at a map speed chosen so
 * the marker arrives when the rider does. Update's order matters, because each step reads fields
 * that the one before it wrote.
 */
using System;
using UnityEngine;
using jp.co.galvivio.Application;

public class MarkerFollowPlayer : MonoBehaviour
{
    /// <summary>
    /// Filled by GetPlayer when a PlayerController shares this object's name; if none does, any
    /// value set in the Inspector is kept, and every later step reads Player.CurrentBikePlayer.
    /// </summary>
    public PlayerController Player;
    private OnlineMaps Map;
    /// <summary>
    /// The marker's current coordinates, advanced each frame by MoveMarker and handed out through
    /// GetMarkerPosition.
    /// </summary>
    private double lng;
    private double lat;
    /// <summary>
    /// End point of the rider's current segment, taken from the course point after IndexRoad.
    /// </summary>
    private double targetLng;
    private double targetLat;
    private float rotation;
    //計算用変数
    private double MoveTime;
    private double Realspeed;
    private double RealDistance;
    /// <summary>
    /// Map distance to the target divided by MoveTime; MoveMarker takes this frame's step with the
    /// previous frame's value, then recomputes it.
    /// </summary>
    private double MapSpeed;
    private OnlineMapsTileSetControl control;

    //初期化
    void Start()
    {
        Map = transform.root.GetComponentInChildren<OnlineMaps>();
        GetPlayer();
        control = OnlineMapsTileSetControl.instance;

        // Needs Map and Player from the lines above, and places the marker before the first Update
        // runs.
        CurrentPosition(Player.CurrentBikePlayer);
    }

    public void GetMarkerPosition(out double Lng, out double Lat)
    {
        Lng = lng;
        Lat = lat;
    }

    // Update is called once per frame
    void Update()
    {
        GetPlayerPos();
        AngleCalculate();
        MoveMarker();
    }

    //場所セット
    private void SetMarkerPos()
    {
        transform.position = control.GetWorldPosition(lng, lat);
    }

    //自分のプレイヤーを取得
    private void GetPlayer()
    {
        // Matching is by GameObject name, which MinimapPlayers sets to the pName it is given when
        // it spawns a marker; if several players match, the last one found wins.
        foreach (PlayerController eachPlayer in FindObjectsOfType<PlayerController>())
        {
            if (eachPlayer.name == gameObject.name)
            {
                Player = eachPlayer;
            }
        }
    }

    //プレイヤーの位置情報
    private void GetPlayerPos()
    {
        // While IndexRoad is before the last course point, the target is the next point; at the
        // last point the speed is set to 0, so MoveTime becomes 0 and the marker stops.
        BikePlayer newplayer = Player.CurrentBikePlayer;
        //ゴールじゃなかったら
        if (newplayer.IndexRoad < newplayer.DataCourse.courseInfo.GeometryList.Count - 1)
        {
            //直線道路の終点格納
            if (targetLat != newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Latitude)
            {
                // The target is only replaced when the next point's latitude differs from the
                // stored one.
                targetLng = newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Longitude;
                targetLat = newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Latitude;
            }
            //次の四角につくまでの距離計算
            RealDistance = (newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Distance - newplayer.CurrentLength) / 1000f;
            // RealDistance above is the course distance still to cover divided by 1000: a next
            // point at 2500 with CurrentLength 1000 gives 1.5. Speed is copied unchanged.
            Realspeed = newplayer.Speed;

        }
        else
        {
            //ゴールは速度を0にする
            Realspeed = 0;
        }


        //時間計算
        TimeCalculate();
    }

    //マーカー移動
    private void MoveMarker()
    {
        // Steps by MapSpeed * deltaTime / 3600, reading MapSpeed as distance per hour and
        // deltaTime as seconds, with rotation offset by 180 as the bearing. Example: MapSpeed 24
        // at deltaTime 0.02 moves about 0.000133.
        OnlineMapsUtils.GetCoordinateInDistance(lng, lat, (float)MapSpeed * Time.deltaTime / 3600, rotation + 180, out lng, out lat);

        double a_distance; //高さ方向の距離
        double b_distance; //横軸方向の距離
        // a_distance and b_distance are the two axis offsets to the target; their hypotenuse is
        // the straight distance used below.
        OnlineMapsUtils.DistanceBetweenPoints(lng, lat, targetLng, targetLat, out a_distance, out b_distance);

        //時間割る距離
        if (MoveTime > 0)
        {
            // This is the speed needed to close the gap in MoveTime: a gap of 1.2 with MoveTime
            // 0.05 gives 24. When MoveTime is 0, the marker holds still.
            MapSpeed = Math.Sqrt(a_distance * a_distance + b_distance * b_distance) / MoveTime;
        }
        else
        {
            MapSpeed = 0;
        }

        SetMarkerPos();

        //もし目標地点よりいい位置になったら finish
        if (Math.Sqrt(a_distance * a_distance + b_distance * b_distance) <= 0.001)
        {
            // Within 0.001 of the target the speed is zeroed, so the next frame's step is zero
            // until the gap or target changes.
            MapSpeed = 0;
        }
    }

    //時間計算
    private void TimeCalculate()
    {
        if (Realspeed > 0)
        {
            // With RealDistance 1.5 and Realspeed 30, MoveTime becomes 0.05. It is 0 whenever the
            // rider is stopped or finished.
            MoveTime = RealDistance / Realspeed;
        }
        else
        {
            MoveTime = 0;
        }
    }

    //初期位置
    private void CurrentPosition(BikePlayer newplayer)
    {
        // Places the marker partway along the current segment: the distance already ridden past
        // the segment's start, divided by 1000, laid out from that start along the angle to the
        // next point in tile coordinates.
        if (newplayer.IndexRoad < newplayer.DataCourse.courseInfo.GeometryList.Count - 1)
        {
            //初期距離算出
            float distance = (newplayer.CurrentLength - newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Distance) / 1000f;
            float angle;
            //進行方向の算出
            double x_start, y_start; //タイルglobal location
            Map.projection.CoordinatesToTile(newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Longitude, newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Latitude, Map.zoom, out x_start, out y_start);
            double x_finish, y_finish; //タイルglobal location
            Map.projection.CoordinatesToTile(newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Longitude, newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad + 1].Latitude, Map.zoom, out x_finish, out y_finish);
            angle = (float)OnlineMapsUtils.Angle2D(x_start, y_start, x_finish, y_finish) - 90;
            //初期位置に配置
            OnlineMapsUtils.GetCoordinateInDistance(newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Longitude, newplayer.DataCourse.courseInfo.GeometryList[newplayer.IndexRoad].Latitude, distance, angle, out lng, out lat);
            SetMarkerPos();
        }
        // A finished rider is snapped to the last course point; this runs after the block above,
        // so it wins when both apply.
        if (newplayer.IsFinishRoad)
        {
            lng = newplayer.DataCourse.courseInfo.GeometryList[newplayer.DataCourse.courseInfo.GeometryList.Count - 1].Longitude;
            lat = newplayer.DataCourse.courseInfo.GeometryList[newplayer.DataCourse.courseInfo.GeometryList.Count - 1].Latitude;
            SetMarkerPos();
        }
    }

    //目的地点までの角度
    private void AngleCalculate()
    {
        double x_nextPos, y_nextPos; //タイルglobal location
        // Both points go through the map projection at the current zoom, so the angle is measured
        // on the flat tile grid rather than in raw degrees.
        Map.projection.CoordinatesToTile(lng, lat, Map.zoom, out x_nextPos, out y_nextPos);
        double x_target, y_target; //タイルglobal location
        Map.projection.CoordinatesToTile(targetLng, targetLat, Map.zoom, out x_target, out y_target);

        rotation = (float)OnlineMapsUtils.Angle2D(x_nextPos, y_nextPos, x_target, y_target) - 90;
    }


}
