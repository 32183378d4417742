/*
 * Shows the course's observation points as clickable UI markers on the mini map for spectators. In
 * any other mode, Start hides the expand-map button and stops. For spectators it hooks
 * UpdateMarkers to map and camera changes, waits for RuntimeData.courseInfo, and builds one marker
 * per course point. It then has baseMapComponent register its listeners and draw the course. Each
 * marker's button switches the game to that point's 360 view, and UpdateMarkers keeps the markers
 * placed over the map or hidden when they are off screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UniRx.Async;
using jp.co.galvivio.Application.RoomManagement;

public class MiniMapObservationPoints : MonoBehaviour
{
    /// <summary>
    /// Marker structure.
    /// </summary>
    [Serializable]
    public class PointData
    {
        /// <summary>
        /// Name of the marker.
        /// </summary>
        public string name;

        /// <summary>
        /// Coordinates.
        /// </summary>

        public double longitude;

        public double latitude;

        public double altitude;

        /// <summary>
        /// True only when the source Side is exactly "right"; on click it picks the 90 degree view
        /// instead of 270.
        /// </summary>
        public bool isRight;

        public PointData(double longitude, double latitude, double altitude, string name, string Side)
        {
            this.longitude = longitude;
            this.latitude = latitude;
            this.altitude = altitude;
            this.name = name;
            this.isRight = "right".Equals(Side) ? true : false;
        }
    }

    [Serializable]
    public class PointInstance
    {
        /// <summary>
        /// Pairs a point's data with its spawned object and RectTransform so that UpdateMarker can
        /// move and hide it.
        /// </summary>
        public PointData data;
        public GameObject gameObject;
        public RectTransform transform;
    }

    [SerializeField]
    List<PointInstance> markers;

    /// <summary>
    /// Forwarder, if you want to move the map using the mouse.
    /// </summary>
    public OnlineMapsRawImageTouchForwarder forwarder;

    /// <summary>
    /// This container holds the markers.
    /// </summary>
    public RectTransform container;

    /// <summary>
    /// This prefab is used to create marker.
    /// </summary>
    public GameObject prefab;

    /// <summary>
    /// Set in OnEnable from the container's parent Canvas; worldCamera depends on it.
    /// </summary>
    Canvas canvas;

    OnlineMaps map;
    OnlineMapsTileSetControl control;

    [SerializeField] BaseMapComponent baseMapComponent;
    [SerializeField] GameObject btnExpandMap;
    /// <summary>
    /// Gets world camera.
    /// </summary>
    public Camera worldCamera
    {
        get
        {
            // Overlay canvases take a null camera in RectTransformUtility's conversions, so null
            // is returned instead of the canvas camera.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
            return canvas.worldCamera;
        }
    }

    // Use this for initialization
    void OnEnable()
    {
        canvas = container.GetComponentInParent<Canvas>();
    }

    private async void Start()
    {
        // Outside spectator mode no listeners are added and markers stays unset.
        if (RoomManager.mode != (int)CourseMode.Spectator)
        {
            this.btnExpandMap.SetActive(false);
            return;
        }
        map = OnlineMaps.instance;
        control = OnlineMapsTileSetControl.instance;
        // Hooked before markers is created, but that happens two lines later in the same call,
        // before any event can fire.
        map.OnMapUpdated += UpdateMarkers;
        OnlineMapsCameraOrbit.instance.OnCameraControl += UpdateMarkers;
        markers = new List<PointInstance>();

        // Polls each frame until course data is loaded; markers is empty until then, so map
        // updates do nothing.
        await UniTask.WaitUntil(() => RuntimeData.courseInfo != null);
        CreateMarker();
        // Markers are created first; only then does the base map component get its listeners and
        // draw the course.
        this.baseMapComponent.SetMapListener();
        baseMapComponent.OnCreateDataVideoSuccess(RuntimeData.courseInfo);
    }

    /// <summary>
    /// Creates marker.
    /// </summary>
    public void CreateMarker()
    {
        //Create markers.
        foreach (var data in RuntimeData.courseInfo.PointList)
        {
            var go = Instantiate(prefab);
            var rt = go.transform as RectTransform;
            rt.SetParent(container);
            go.transform.localScale = Vector3.one;
            //Create marker object.
            var pt = new PointInstance();
            // The name kept is the image file's name without extension, which the click handler
            // uses to build the 360 image path.
            pt.data = new PointData(data.Longitude, data.Latitude, data.Altitude, System.IO.Path.GetFileNameWithoutExtension(data.ImageUrl), data.Side);
            go.name = data.Name;
            pt.gameObject = go;
            pt.transform = rt;
            var button = go.GetComponentInChildren<Button>();
            if (button)
            {
                // The handler captures pt, so each button acts on its own point. It moves the view
                // to the point's game position facing 90 or 270 degrees, loads the point's image
                // from persistent storage and centres the map there.
                button.onClick.AddListener(() =>
                {
                    Vector3 position = CourseDataEncoder.Instance.GetGamePosition((float)pt.data.latitude, (float)pt.data.longitude, (float)pt.data.altitude);
                    Vector3 rotation = new Vector3(0, pt.data.isRight ? 90 : 270, 0);
                    string imagePath = string.Format(StringManager.IMAGE_360_PATH, Application.persistentDataPath, RuntimeData.courseInfo.ID, pt.data.name);
                    GameController.Instance.SetObservationView(position, rotation, imagePath);
                    OnlineMaps.instance.SetPosition(pt.data.longitude, pt.data.latitude);

                });
            }
            //Add to list.
            markers.Add(pt);
        }


        // Places the new markers right away instead of waiting for the next map event.
        UpdateMarkers();
    }

    void UpdateMarkers()
    {
        foreach (var m in markers)
        {
            UpdateMarker(m);
        }
    }

    void UpdateMarker(PointInstance marker)
    {
        double longitude = marker.data.longitude;
        double latitude = marker.data.latitude;

        // Screen position of the point under the current map view, recomputed on every call.
        Vector2 screenPos = control.GetScreenPosition(longitude, latitude);

        //When the forwarder is set, we need to translate the position.
        if (forwarder != null)
        {
            // With a forwarder, points outside the map view are hidden, and visible ones are
            // mapped into the forwarder's screen space.
            if (!map.InMapView(longitude, latitude))
            {
                marker.gameObject.SetActive(false);
                return;
            }
            screenPos = forwarder.MapToForwarderSpace(screenPos);
        }

        //Disable if the coordinates are outside the screen.
        if (screenPos.x < 0 || screenPos.x > Screen.width ||
            screenPos.y < 0 || screenPos.y > Screen.height)
        {
            // Anything past the screen edges is hidden and left unpositioned until it comes back
            // into view.
            marker.gameObject.SetActive(false);
            return;
        }

        //Update marker.
        RectTransform rt = marker.transform;

        if (!marker.gameObject.activeSelf) marker.gameObject.SetActive(true);

        Vector2 pos;
        // Converts the screen point into the parent's local space, using the canvas camera, or
        // null for overlay canvases.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt.parent as RectTransform, screenPos, worldCamera, out pos);
        rt.localPosition = pos;
    }
}
