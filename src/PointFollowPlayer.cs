/*
 * Holds a transform on the map at coordinates given through CurrentPosition, recomputing its world
 * position every frame so it stays on that spot as the map view changes.
 */
using UnityEngine;
public class PointFollowPlayer : MonoBehaviour
{
    private OnlineMaps Map;
    private OnlineMapsTileSetControl control;
    private double lng;
    private double lat;
    private double targetLng;
    private double targetLat;
    //計算用変数
    private double MoveTime;
    private double MapSpeed;

    //初期化
    void Start()
    {
        Map = transform.root.GetComponentInChildren<OnlineMaps>();
        control = OnlineMapsTileSetControl.instance;
    }

    // Update is called once per frame
    void Update()
    {
        MoveMarker();
    }

    /// <summary>
    /// Needs control from Start, so it must be called after Start has run; before any call the
    /// point sits at 0, 0.
    /// </summary>
    public void CurrentPosition(double lng, double lat)
    {
        this.lat = lat;
        this.lng = lng;
        transform.position = control.GetWorldPosition(lng, lat);
    }

    //マーカー移動
    private void MoveMarker()
    {
        // A zero distance leaves lng and lat where they are.
        OnlineMapsUtils.GetCoordinateInDistance(lng, lat, 0, 180, out lng, out lat);

        double a_distance; //高さ方向の距離
        double b_distance; //横軸方向の距離
        OnlineMapsUtils.DistanceBetweenPoints(lng, lat, targetLng, targetLat, out a_distance, out b_distance);

        SetMarkerPos();
    }

    //場所セット
    private void SetMarkerPos()
    {
        transform.position = control.GetWorldPosition(lng, lat);
    }
}
