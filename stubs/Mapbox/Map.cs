// Stand-in for the Mapbox Maps SDK for Unity: AbstractMap and its options (Mapbox.Unity.Map), MapboxAccess,
// tiles and tile ids (Mapbox.Map), UnityTile, mesh modifiers and Style. No tile or elevation is fetched from
// Mapbox: elevation is 0 and a requested tile arrives at once, blank and without error.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Mapbox.Map;
using Mapbox.Unity;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity
{
	public class MapboxAccess
	{
		public static MapboxAccess Instance { get; } = new MapboxAccess();
	}
}

namespace Mapbox.Map
{
	public struct CanonicalTileId : IEquatable<CanonicalTileId>
	{
		public readonly int Z;
		public readonly int X;
		public readonly int Y;

		public CanonicalTileId(int z, int x, int y)
		{
			Z = z;
			X = x;
			Y = y;
		}

		public bool Equals(CanonicalTileId other) => Z == other.Z && X == other.X && Y == other.Y;
		public override bool Equals(object obj) => obj is CanonicalTileId other && Equals(other);
		public override int GetHashCode() => (Z, X, Y).GetHashCode();
		public static bool operator ==(CanonicalTileId a, CanonicalTileId b) => a.Equals(b);
		public static bool operator !=(CanonicalTileId a, CanonicalTileId b) => !a.Equals(b);
		public override string ToString() => $"{Z}/{X}/{Y}";
	}

	public class Tile
	{
		private readonly List<Exception> exceptions = new List<Exception>();

		public CanonicalTileId Id { get; private set; }
		public string TilesetId { get; private set; }
		public bool HasError => exceptions.Count > 0;
		public ReadOnlyCollection<Exception> Exceptions => exceptions.AsReadOnly();

		// Nothing is downloaded: the tile is blank and reported loaded at once.
		public void Initialize(MapboxAccess fileSource, CanonicalTileId canonicalTileId, string tilesetId, Action callback)
		{
			Id = canonicalTileId;
			TilesetId = tilesetId;
			callback?.Invoke();
		}
	}

	public class RasterTile : Tile { }
	public class RetinaRasterTile : RasterTile { }
	public class ClassicRasterTile : RasterTile { }
	public class ClassicRetinaRasterTile : ClassicRasterTile { }
	public class RawPngRasterTile : RasterTile { }

	public class VectorTile : Tile
	{
		public string StyleId { get; }
		public string Modified { get; }

		public VectorTile() { }

		public VectorTile(string styleId, string modified)
		{
			StyleId = styleId;
			Modified = modified;
		}
	}

	public class TileErrorEventArgs : EventArgs
	{
		public readonly CanonicalTileId TileId;
		public readonly Type TileType;
		public readonly Mapbox.Unity.MeshGeneration.Data.UnityTile UnityTileInstance;
		public readonly ReadOnlyCollection<Exception> Exceptions;

		public TileErrorEventArgs(CanonicalTileId tileId, Type tileType, Mapbox.Unity.MeshGeneration.Data.UnityTile unityTile, ReadOnlyCollection<Exception> exceptions)
		{
			TileId = tileId;
			TileType = tileType;
			UnityTileInstance = unityTile;
			Exceptions = exceptions;
		}
	}
}

namespace Mapbox.Unity.MeshGeneration.Data
{
	public class UnityTile : MonoBehaviour
	{
		private readonly List<Tile> tiles = new List<Tile>();

		public CanonicalTileId CanonicalTileId { get; set; }

		public void AddTile(Tile tile) => tiles.Add(tile);
	}
}

namespace Mapbox.Unity.MeshGeneration.Modifiers
{
	public interface IReplacementCriteria { }

	public interface IReplaceable
	{
		HashSet<IReplacementCriteria> Criteria { get; set; }
	}

	public abstract class MeshModifier : ScriptableObject
	{
		public virtual void Initialize() { }
	}
}

namespace Mapbox.Unity.Map
{
	public class Style
	{
		public string Name;
		public string Id;
		public string Modified;
	}

	[Serializable]
	public class MapLocationOptions
	{
		public string latitudeLongitude = "0,0";
		public float zoom = 4f;
	}

	[Serializable]
	public class MapOptions
	{
		public MapLocationOptions locationOptions = new MapLocationOptions();
	}

	// The map's root sits at this object; the center coordinate is at its origin and one tile of the current
	// zoom spans UnityTileSize units on X (east) and Z (north). The terrain is flat.
	public class AbstractMap : MonoBehaviour
	{
		[SerializeField] protected MapOptions _options = new MapOptions();
		[SerializeField] protected float _unityTileSize = 100f;
		private bool initialized;

		public event Action OnInitialized = delegate { };
		public event Action OnUpdated = delegate { };

		public MapOptions Options => _options;
		public Vector2d CenterLatitudeLongitude { get; private set; }
		public Vector2d CenterMercator => Conversions.LatLonToMeters(CenterLatitudeLongitude.x, CenterLatitudeLongitude.y);
		public float Zoom { get; private set; }
		public int AbsoluteZoom => (int)Math.Floor(Zoom);
		public float UnityTileSize => _unityTileSize;
		public float WorldRelativeScale => (float)(_unityTileSize / Conversions.TileSizeInMeters(AbsoluteZoom));

		protected virtual void Start()
		{
			CenterLatitudeLongitude = Conversions.StringToLatLon(_options.locationOptions.latitudeLongitude);
			Zoom = _options.locationOptions.zoom;
			initialized = true;
			OnInitialized();
		}

		public void UpdateMap() => UpdateMap(Conversions.StringToLatLon(_options.locationOptions.latitudeLongitude), Zoom);

		public void UpdateMap(Vector2d latLon, float zoom)
		{
			CenterLatitudeLongitude = latLon;
			Zoom = zoom;
			_options.locationOptions.latitudeLongitude = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latLon.x, latLon.y);
			_options.locationOptions.zoom = zoom;
			if (initialized) OnUpdated();
		}

		/// <summary>
		/// queryHeight is ignored and Y is always 0. With queryHeight true, the Mapbox SDK would
		/// add the terrain height at that point.
		/// </summary>
		public Vector3 GeoToWorldPosition(Vector2d latitudeLongitude, bool queryHeight = true)
		{
			var meters = Conversions.LatLonToMeters(latitudeLongitude.x, latitudeLongitude.y) - CenterMercator;
			float scale = WorldRelativeScale;
			return transform.TransformPoint(new Vector3((float)(meters.x * scale), 0f, (float)(meters.y * scale)));
		}

		public Vector2d WorldToGeoPosition(Vector3 realworldPoint)
		{
			var local = transform.InverseTransformPoint(realworldPoint);
			float scale = WorldRelativeScale;
			return Conversions.MetersToLatLon(new Vector2d(local.x / scale, local.z / scale) + CenterMercator);
		}

		public float QueryElevationInMetersAt(Vector2d latlong) => 0f;
	}
}
