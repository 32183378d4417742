/*
 * Turns the room's course geometry into a 3D path of marker objects and a line, places start and
 * finish gates, then raises OnCreateDataVideoSuccess. Methods taking the index of the current
 * geometry point keep the video in step with the rider. SetAverageSpeed fixes a synced video time
 * and the speed the footage was captured at, IncreaseClientPredictionTime advances from there by
 * rider speed, and DesiredTime reads the sum. SetResistanceLevel and GetCorner look up the current
 * climb or descent in a slope path reduced to the points where the altitude trend changes.
 */
using UnityEngine;
using jp.co.galvivio.Application.Core.Scripts;
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using System;

public class CourseDataEncoder : SingletonMonoBehaviour<CourseDataEncoder>
{
    /// <summary>
    /// Static, so listeners must subscribe before Start runs to hear it; it is raised once setup
    /// has finished.
    /// </summary>
    public static System.Action OnCreateDataVideoSuccess;
    public CourseInfo courseInfo;
    private Vector3 lastPointV3;
    private Vector3 nextPointV3;
    private float lastDistance;
    private float zeroHeight;
    /// <summary>
    /// Positions supplied by the game room, read by the same index as courseInfo.GeometryList.
    /// </summary>
    private Geometry[] mapPoints;
    public GameObject pointDebug;
    public GameObject finishGate;
    public GameObject startGate;
    public LineRenderer line;
    public AltitudeChartComponent altitudeChart;
    public List<Transform> paths;
    private List<GeometryInfo> mapSlopePath;
    public float lengthCourse = 0;
    public float speed = 10;
    private double avgSpeed;

    /// <summary>
    /// Video time of the geometry point where the last SetAverageSpeed call started its segment.
    /// </summary>
    private float _syncedServerTime;
	private float _syncedClientTime;
	/// <summary>
	/// Seconds of video the client has predicted past _syncedServerTime; reset to zero by each
	/// SetAverageSpeed.
	/// </summary>
	private float _clientPredictionTime;

    private void Start()
    {
        // Must run first, since it fills courseInfo and paths, which everything below reads.
        CreateMapPointByServer();

        var lastPoint = courseInfo.GeometryList[courseInfo.GeometryList.Count - 1];
        lengthCourse = lastPoint.Distance;
        if (RoomManager.mode == (int)CourseMode.Spectator)
        {
            altitudeChart?.gameObject.SetActive(false);
        }
        else
        {
            altitudeChart?.CreateChart(courseInfo.GeometryList, paths, lengthCourse);
        }
        mapSlopePath = CalculatorSlopePath();
        // Primes speed and sync state for the first segment, with no video time yet elapsed into
        // it.
        SetAverageSpeed(0, courseInfo.GeometryList[0].VideoTime);

        finishGate = Instantiate(AssetModels.Instance.GatePrefab, transform);
        // The finish gate sits one unit below the last path point and faces back toward the point
        // before it. Both gates need at least two path points.
        finishGate.transform.position = paths[paths.Count - 1].position - Vector3.up;
        finishGate.transform.forward = paths[paths.Count - 2].position - paths[paths.Count - 1].position;
        finishGate.SetActive(false);

        startGate = Instantiate(AssetModels.Instance.GatePrefab, transform);
        startGate.SetActive(false);
        startGate.transform.localScale = new Vector3(2, 2, 1);
        // The start gate is doubled in width and height, offset from the first point, and faced
        // opposite the direction from the first point to the second.
        startGate.transform.position = paths[0].position - new Vector3(2,1,8);
        startGate.transform.forward =- (paths[1].position - paths[0].position);

        OnCreateDataVideoSuccess?.Invoke();
    }

    private enum SlopeDirection
	{
		Up,
		Down,
		Pass
	}

    /// <summary>
    /// Keeps the first point, each point where the altitude trend (up, down or flat) changes, and
    /// the last point. For example, altitudes 10, 12, 14, 13, 13 give trends up, up, down, flat and
    /// keep the points at 10, 14, 13 and 13. One point gives a one-element list; none gives an
    /// empty list.
    /// </summary>
    private List<GeometryInfo> CalculatorSlopePath()
    {
        SlopeDirection GetDirection(GeometryInfo f, GeometryInfo g)
        {
			if (f.Altitude == g.Altitude)
			{
				return SlopeDirection.Pass;
			}
			else
			{
				if(f.Altitude > g.Altitude)
				{
					return SlopeDirection.Down;
				}
				else
				{
					return SlopeDirection.Up;
				}
			}
        }
        List<GeometryInfo> mapSlopePath = new List<GeometryInfo>();
        GeometryInfo lastGeo = null;
        SlopeDirection direction = SlopeDirection.Pass;

        for (int i = 0; i < courseInfo.GeometryList.Count; i++)
        {
            if (mapSlopePath.Count == 0)
            {
                lastGeo = courseInfo.GeometryList[i];
                mapSlopePath.Add(lastGeo);
                if (courseInfo.GeometryList.Count >= 2)
                {
                    // Seeds the trend from the first pair, so the check at i = 1 always matches
                    // and adds nothing.
                    direction = GetDirection(lastGeo, courseInfo.GeometryList[1]);
                }
            }
            else
            {
                var newDirection = GetDirection(courseInfo.GeometryList[i - 1], courseInfo.GeometryList[i]);

                if (direction == newDirection)
                {
                    if (i == courseInfo.GeometryList.Count - 1)
                    {
                        mapSlopePath.Add(courseInfo.GeometryList[i]);
                    }
                    continue;
                }
                else
                {
                    direction = newDirection;
                    // The point before i is where the old trend ended, so that is the one kept.
                    lastGeo = courseInfo.GeometryList[i - 1];
                    mapSlopePath.Add(lastGeo);

                    if (i == courseInfo.GeometryList.Count - 1)
                    {
                        mapSlopePath.Add(courseInfo.GeometryList[i]);
                    }
                }
            }
        }
        return mapSlopePath;
    }

    /// <summary>
    /// Builds the path from GPS instead of server positions. Each step heads along lastPointV3 -
    /// nextPointV3 in Unity coordinates, its length comes from the change in course distance taken
    /// as slope length, and its height is altitude above the first point.
    /// </summary>
    private void CreateMapPointByCourseInfo()
    {
        paths = new List<Transform>();
        courseInfo = RuntimeData.courseInfo;
        mapPoints = RoomManager.Instance.GameRoom.GetMapPoints();
        lastPointV3 = GPSEncoder.GPSToUCS(new Vector2((float)courseInfo.GeometryList[0].Latitude, (float)courseInfo.GeometryList[0].Longitude));
        lastDistance = courseInfo.GeometryList[0].Distance;
        var lastPoint = ClonePoint();
        lastPoint.transform.position = Vector3.zero;
		 
        lastPoint.name = string.Format("{0},{1}", courseInfo.GeometryList[0].Latitude, courseInfo.GeometryList[0].Longitude);
        line.positionCount = courseInfo.GeometryList.Count;
        line.SetPosition(0, Vector3.zero);
        zeroHeight = courseInfo.GeometryList[0].Altitude;
        paths.Add(lastPoint.transform);

        var totalDistance = 0f;
        for (int i = 1; i < courseInfo.GeometryList.Count; i++)
        {
            nextPointV3 = GPSEncoder.GPSToUCS((float)courseInfo.GeometryList[i].Latitude, (float)courseInfo.GeometryList[i].Longitude);
            var direction = lastPointV3 - nextPointV3;
            var point = ClonePoint();
             
            point.name = string.Format("{0},{1}: {2}s, frame (29.97) = {3}", courseInfo.GeometryList[i].Latitude, courseInfo.GeometryList[i].Longitude, courseInfo.GeometryList[i].VideoTime, courseInfo.GeometryList[i].VideoTime * 29.97f);
            paths.Add(point.transform);

            float y = courseInfo.GeometryList[i].Altitude - zeroHeight;

			float distanceDown = courseInfo.GeometryList[i].Distance - lastDistance;
			float distance = courseInfo.GeometryList[i].Altitude - courseInfo.GeometryList[i - 1].Altitude;
			// Horizontal length from slope length and rise: a distance change of 5 with a rise of
			// 3 gives 4. A rise larger than the distance change makes the square root NaN.
			float distancef = (Mathf.Sqrt(Mathf.Pow(distanceDown, 2) - Mathf.Pow(distance, 2)));

            point.transform.position = lastPoint.transform.position + direction.normalized * distancef ;

            point.transform.position = new Vector3(point.transform.position.x, y, point.transform.position.z);
            totalDistance += Vector3.Distance(lastPoint.transform.position , point.transform.position);

            lastPointV3 = nextPointV3;
            lastPoint = point;

            line.SetPosition(i, lastPoint.transform.position);
            lastDistance = courseInfo.GeometryList[i].Distance;
        }
    }

    /// <summary>
    /// Places each path point at the room's map position of the same index. The first point is
    /// always at the origin and mapPoints[0] is not read, so mapPoints needs at least as many
    /// entries as the geometry list.
    /// </summary>
    private void CreateMapPointByServer()
    {
        paths = new List<Transform>();
        courseInfo = RuntimeData.courseInfo;
        mapPoints = RoomManager.Instance.GameRoom.GetMapPoints();
        var lastPoint = ClonePoint();
        lastPoint.transform.position = Vector3.zero;

        lastPoint.name = string.Format("{0},{1}", courseInfo.GeometryList[0].Latitude, courseInfo.GeometryList[0].Longitude);
        line.positionCount = courseInfo.GeometryList.Count;
        line.SetPosition(0, Vector3.zero);
        paths.Add(lastPoint.transform);

        for (int i = 1; i < courseInfo.GeometryList.Count; i++)
        {
            var point = ClonePoint();
            // The object name records the coordinates, the video time, and that time in frames at
            // 29.97 per second; for example, 10 s is frame 299.7.
            point.name = string.Format("{0},{1}: {2}s, frame (29.97) = {3}", courseInfo.GeometryList[i].Latitude, courseInfo.GeometryList[i].Longitude, courseInfo.GeometryList[i].VideoTime, courseInfo.GeometryList[i].VideoTime * 29.97f);
            paths.Add(point.transform);

            point.transform.position = new Vector3(mapPoints[i].x, mapPoints[i].y, mapPoints[i].z);
            line.SetPosition(i, point.transform.position);
        }
    }

    private GameObject ClonePoint()
    {
        return Instantiate(pointDebug, transform);
    }

    /// <summary>
    /// Multiplies by π/180, so the argument is taken in degrees: 180 gives π.
    /// </summary>
    float toRadians(float angleIn10thofaDegree)
    {

        return (angleIn10thofaDegree * Mathf.PI) / 180;
    }

    /// <summary>
    /// Haversine great-circle distance in kilometres between two points given in degrees. Note the
    /// argument order: lat1, lat2, lon1, lon2.
    /// </summary>
    float Distance(float lat1,
                            float lat2, float lon1,
                                float lon2)
    {

        // Convert from degrees to radians.
        lon1 = toRadians(lon1);
        lon2 = toRadians(lon2);
        lat1 = toRadians(lat1);
        lat2 = toRadians(lat2);

        // Haversine formula
        float dlon = lon2 - lon1;
        float dlat = lat2 - lat1;
        float a = Mathf.Pow(Mathf.Sin(dlat / 2), 2) + Mathf.Cos(lat1) * Mathf.Cos(lat2) * Mathf.Pow(Mathf.Sin(dlon / 2), 2);

        float c = 2 * Mathf.Asin(Mathf.Sqrt(a));

        // Radius of earth in kilometers. Use 3956
        // for miles
        float r = 6371;

        // calculate the result
        return (c * r);
    }

    /// <summary>
    /// Straight-line chord between two points on a sphere of radius 6.3765E6, using each lon_ as
    /// the polar angle and each lat_ as the azimuth. The angles go straight into Sin and Cos, so
    /// they must be radians.
    /// </summary>
    float Distance2(float lat_1, float lat_2, float lon_1, float lon_2)
    {
        var result = 6.3765E6f * Mathf.Sin(lon_1) * Mathf.Cos(lat_1);
        var result1 = 6.3765E6f * Mathf.Sin(lon_1) * Mathf.Sin(lat_1);
        var result2 = 6.3765E6f * Mathf.Cos(lon_1);
        var result3 = 6.3765E6f * Mathf.Sin(lon_2) * Mathf.Cos(lat_2);
        var result4 = 6.3765E6f * Mathf.Sin(lon_2) * Mathf.Sin(lat_2);
        var result5 = 6.3765E6f * Mathf.Cos(lon_2);

        var result6 = Mathf.Sqrt((result3 - result) * (result3 - result) + (result4 - result1) * (result4 - result1) + (result5 - result2) * (result5 - result2));

        return result6;
    }

    /// <summary>
    /// Multiplies by 3.6, the metres-per-second to kilometres-per-hour step: 5 becomes 18.
    /// </summary>
    double ConvertSpeed(double speed)
    {
        return speed / 1000d * 3600d;
    }
    public float DesiredTime
    {
        get
        {
            // Video time the player should be at: the last sync point plus the client prediction
            // since then.
            return _syncedServerTime + _clientPredictionTime;
        }
    }

    public float  CapturedSpeed { get; private set; }

	/// <summary>
	/// Advances the prediction by deltaTime scaled by rider speed over captured speed. Riding at 15
	/// against footage captured at 30 plays half a second per second. Nothing accrues until
	/// SetAverageSpeed has set a positive CapturedSpeed.
	/// </summary>
	public void IncreaseClientPredictionTime(float clientSpeed, float deltaTime)
	{
        if (CapturedSpeed > 0f)
        {
            _clientPredictionTime += clientSpeed / CapturedSpeed * deltaTime;
        }
	}
    /// <summary>
    /// Starts a new sync point at the segment from indexRoad to indexRoad + 1, and returns
    /// unchanged on the last point or beyond. Example: a distance of 100 between video times 10 and
    /// 20 gives CapturedSpeed 36. With currentVideoTime 14, six seconds remain and avgSpeed becomes
    /// 60.
    /// </summary>
    public void SetAverageSpeed(int indexRoad, double currentVideoTime)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return;
        }
        _syncedServerTime = courseInfo.GeometryList[indexRoad].VideoTime;
        _syncedClientTime = Time.unscaledTime;
        _clientPredictionTime = 0f;
        var distance = courseInfo.GeometryList[indexRoad + 1].Distance - courseInfo.GeometryList[indexRoad].Distance;
        double videoTime = courseInfo.GeometryList[indexRoad + 1].VideoTime - courseInfo.GeometryList[indexRoad].VideoTime;

        CapturedSpeed = (float)ConvertSpeed(distance / (videoTime));

        // Leaves the video time still left in the segment; Math.Abs keeps it positive if
        // currentVideoTime is past the segment end.
        videoTime -= currentVideoTime - courseInfo.GeometryList[indexRoad].VideoTime;

        avgSpeed = ConvertSpeed(distance / (Math.Abs(videoTime)));
    }

    private const int RESISTANCE_LEVEL_DEFAULT = 5;
    private const int RESISTANCE_LEVEL_MIN = 1;
    private const int RESISTANCE_LEVEL_MAX = 24;
    private const int INCLINE_LEVEL_DEFAULT = 4;
    private const int INCLINE_LEVEL_MIN = 1;
    private const int INCLINE_LEVEL_MAX = 12;

    /// <summary>
    /// Uphill scale from the bike's current resistance level: level 4 gives 30.
    /// </summary>
    private float K_FACTOR => 60f / (BLEManager.Instance.ResistanceLevel / 2f);

    /// <summary>
    /// Downhill scale, which rises with resistance: level 5 gives 60 / 4 = 15.
    /// </summary>
    private float K_FACTOR_DOWN => 60f / ((RESISTANCE_LEVEL_MAX - BLEManager.Instance.ResistanceLevel + 1) / 5f);

    /// <summary>
    /// Sends a resistance and incline to the bike for the slope segment holding the current point.
    /// The lookup takes the first slope point with a later video time plus the one before it, so it
    /// relies on video times rising along the course. Flat gives 5 and 4. Downhill gives resistance
    /// 1–5 and incline 1–4. Uphill gives resistance 6–24 and incline 5–12, matching the MAX
    /// constants.
    /// </summary>
    public void SetResistanceLevel(int indexRoad)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return;
        }
        GeometryInfo fistGeo = null;
        GeometryInfo secondGeo = null;

        int m;
        for (m = 0; m < mapSlopePath.Count; m++)
        {
            if(mapSlopePath[m].VideoTime > courseInfo.GeometryList[indexRoad].VideoTime)
            {
                secondGeo = mapSlopePath[m];
                fistGeo = mapSlopePath[m - 1];
                break;
            }
        }

        if(fistGeo.Altitude == secondGeo.Altitude)
        {
            BLEManager.Instance.SetResistanceLevelInBikeDoor(RESISTANCE_LEVEL_DEFAULT, 4);
        }
        else
        {
            if(fistGeo.Altitude > secondGeo.Altitude)
            {
                var corner = Corner(fistGeo, secondGeo);
                var incline = 1 + Mathf.FloorToInt(0.05f * Mathf.Clamp(corner, 0f, 60f));
                // Example at level 5 (factor 15) and 6°: incline is 1 + floor(0.3) = 1, and
                // resistance is 1 + floor(4/15 × 6) = 2.
                BLEManager.Instance.SetResistanceLevelInBikeDoor(1 + Mathf.FloorToInt(4f / K_FACTOR_DOWN * Mathf.Clamp(corner, 0f, K_FACTOR_DOWN)), incline);
            }
            else
            {
                var corner = Corner(fistGeo, secondGeo);
                var incline = RESISTANCE_LEVEL_DEFAULT + Mathf.FloorToInt(7f / 60f * Mathf.Clamp(corner, 0f, 60f));
                // Example at level 4 (factor 30) and 10°: incline is 5 + floor(1.17) = 6, and
                // resistance is 6 + floor(18/30 × 10) = 12.
                BLEManager.Instance.SetResistanceLevelInBikeDoor(RESISTANCE_LEVEL_DEFAULT + 1 + Mathf.FloorToInt(18f / K_FACTOR * Mathf.Clamp(corner, 0f, K_FACTOR)), incline);
            }
        }
    }

    /// <summary>
    /// Signed slope angle in degrees of the current slope segment, found by the same lookup as
    /// SetResistanceLevel. It is negative downhill, and zero when flat or past the last segment.
    /// </summary>
    public float GetCorner(int indexRoad)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return 0;
        }
        GeometryInfo fistGeo = null;
        GeometryInfo secondGeo = null;

        int m;
        for (m = 0; m < mapSlopePath.Count; m++)
        {
            if (mapSlopePath[m].VideoTime > courseInfo.GeometryList[indexRoad].VideoTime)
            {
                secondGeo = mapSlopePath[m];
                fistGeo = mapSlopePath[m - 1];
                break;
            }
        }

        if (fistGeo.Altitude == secondGeo.Altitude)
        {
            return 0;
        }
        else
        {
            if (fistGeo.Altitude > secondGeo.Altitude)
            {
                return -Corner(fistGeo, secondGeo);
            }
            else
            {
                return Corner(fistGeo, secondGeo);
            }
        }
    }

    /// <summary>
    /// Always non-negative: the asin of the altitude difference over the absolute difference in
    /// course distance, in degrees. A rise of 5 over 100 gives about 2.87°. A ratio above 1 yields
    /// NaN.
    /// </summary>
    private float Corner(GeometryInfo a, GeometryInfo b)
    {
        if (b.Altitude > a.Altitude)
        {
            return Mathf.Asin((b.Altitude - a.Altitude) / (b.Distance > a.Distance ? b.Distance - a.Distance : a.Distance - b.Distance)) * 180f / Mathf.PI;
        }
        return Mathf.Asin((a.Altitude - b.Altitude) / (b.Distance > a.Distance ? b.Distance - a.Distance : a.Distance - b.Distance)) * 180f / Mathf.PI;
    }

    /// <summary>
    /// Recomputes avgSpeed over the whole segment without moving the sync point or CapturedSpeed.
    /// </summary>
    public void ResetAverageSpeed(int indexRoad)
    {
        if (indexRoad >= courseInfo.GeometryList.Count - 1)
        {
            return;
        }
        var distance = courseInfo.GeometryList[indexRoad + 1].Distance - courseInfo.GeometryList[indexRoad].Distance;
        double videoTime = courseInfo.GeometryList[indexRoad + 1].VideoTime - courseInfo.GeometryList[indexRoad].VideoTime;
        avgSpeed = ConvertSpeed(distance / Math.Abs(videoTime));
    }

    /// <summary>
    /// Position relative to the first course point. The horizontal part equals point0 - point1 in
    /// Unity coordinates, because its unit vector is rescaled by its own length; y is altitude
    /// above the first point.
    /// </summary>
    public Vector3 GetGamePosition(float lat, float lng, float alt)
    {
        var point0 = GPSEncoder.GPSToUCS(new Vector2((float)courseInfo.GeometryList[0].Latitude, (float)courseInfo.GeometryList[0].Longitude));
        var point1 = GPSEncoder.GPSToUCS((float)lat, (float)lng);
        var direction = point0 - point1;
        var preAlt = courseInfo.GeometryList[0].Altitude;
        float y = (float)alt - preAlt;
        var _planMag = Vector3.Distance(point0, point1);
        var _deltaHeight = alt - courseInfo.GeometryList[0].Altitude;
        var distance = _planMag;
        var pos = Vector3.zero + direction.normalized * distance;
        pos = new Vector3(pos.x, y, pos.z);
        return pos;
    }
}
