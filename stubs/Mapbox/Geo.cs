// Stand-in for the Mapbox Maps SDK for Unity: Vector2d (Mapbox.Utils), Conversions (Web Mercator maths,
// Mapbox.Unity.Utilities) and Mapbox.Json (the SDK's bundled Json.NET, handed on to Newtonsoft.Json).
using System;
using System.Globalization;

namespace Mapbox.Utils
{
	public struct Vector2d
	{
		public double x;
		public double y;

		public Vector2d(double x, double y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.x + b.x, a.y + b.y);
		public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.x - b.x, a.y - b.y);
		public static Vector2d operator *(Vector2d a, double d) => new Vector2d(a.x * d, a.y * d);
		public static Vector2d operator /(Vector2d a, double d) => new Vector2d(a.x / d, a.y / d);

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:F5}, {1:F5}", x, y);
	}
}

namespace Mapbox.Unity.Utilities
{
	using Mapbox.Utils;

	// Latitude/longitude pairs are Vector2d(latitude, longitude); meters are spherical Web Mercator.
	public static class Conversions
	{
		private const double EarthRadius = 6378137;
		private const double OriginShift = Math.PI * EarthRadius;
		private const double EarthCircumference = 2 * Math.PI * EarthRadius;

		public static Vector2d LatLonToMeters(double lat, double lon)
		{
			double x = lon * OriginShift / 180;
			double y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) * EarthRadius;
			return new Vector2d(x, y);
		}

		public static Vector2d MetersToLatLon(Vector2d m)
		{
			double lon = m.x / OriginShift * 180;
			double lat = (2 * Math.Atan(Math.Exp(m.y / EarthRadius)) - Math.PI / 2) * 180 / Math.PI;
			return new Vector2d(lat, lon);
		}

		// Meters covered by one pixel of a 256-pixel tile at this latitude and zoom.
		public static float GetTileScaleInMeters(float latitude, int zoom) =>
			(float)(EarthCircumference * Math.Cos(latitude * Math.PI / 180) / Math.Pow(2, zoom + 8));

		// Degrees of longitude covered by one pixel of a 256-pixel tile at this zoom.
		public static float GetTileScaleInDegrees(float latitude, int zoom) => (float)(360.0 / Math.Pow(2, zoom + 8));

		// Mercator meters across one tile at this zoom.
		public static double TileSizeInMeters(int zoom) => EarthCircumference / Math.Pow(2, zoom);

		// "lat, lon" as the SDK writes it.
		public static Vector2d StringToLatLon(string s)
		{
			var parts = s.Split(',');
			if (parts.Length != 2) throw new FormatException($"\"{s}\" is not \"latitude, longitude\"");
			return new Vector2d(double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
		}
	}
}

namespace Mapbox.Json
{
	public static class JsonConvert
	{
		public static string SerializeObject(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
		public static T DeserializeObject<T>(string value) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
	}
}
