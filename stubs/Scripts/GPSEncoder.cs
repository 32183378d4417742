// Stand-in for GPSEncoder (a community script turning GPS coordinates into Unity coordinates): spherical
// Web Mercator metres, x east and z north, from latitude/longitude 0/0.
using UnityEngine;

public static class GPSEncoder
{
	private const double EarthRadius = 6378137;

	public static Vector3 GPSToUCS(Vector2 gps) => GPSToUCS(gps.x, gps.y);

	public static Vector3 GPSToUCS(float latitude, float longitude)
	{
		double x = longitude * System.Math.PI / 180 * EarthRadius;
		double z = System.Math.Log(System.Math.Tan(System.Math.PI / 4 + latitude * System.Math.PI / 360)) * EarthRadius;
		return new Vector3((float)x, 0f, (float)z);
	}
}
