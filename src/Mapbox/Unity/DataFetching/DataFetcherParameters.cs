/*
 * Request descriptions passed to DataFetcher.FetchData. Each fetcher casts to its own subclass and
 * ignores the rest, so the runtime type decides which fetcher acts.
 */
namespace Mapbox.Unity.DataFetching
{
	using Mapbox.Map;
	using Mapbox.Unity.MeshGeneration.Data;
	using Mapbox.Unity.Map;

	public class DataFetcherParameters
	{
		public CanonicalTileId canonicalTileId;
		public string tilesetId;
		public UnityTile tile;
	}

	public class ImageDataFetcherParameters : DataFetcherParameters
	{
		/// <summary>
		/// Use 2x tiles for high resolution devices?
		/// </summary>
		public bool useRetina = true;
	}
	public class TerrainDataFetcherParameters : DataFetcherParameters
	{
	}
	public class VectorDataFetcherParameters : DataFetcherParameters
	{
		/// <summary>
		/// When true, the vector fetcher reads style's Id and Modified, so style must then be set.
		/// </summary>
		public bool useOptimizedStyle = false;
		public Style style;
	}
}
