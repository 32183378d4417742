/*
 * Requests a raster tile for a UnityTile and reports the outcome through two callbacks. FetchData
 * picks the tile class from the tileset id and the retina flag, adds it to the UnityTile, and
 * starts loading it with the shared file source.
 */
namespace Mapbox.Unity.DataFetching
{
	using UnityEngine;
	using Mapbox.Map;
	using Mapbox.Unity.MeshGeneration.Data;

	public class ImageDataFetcher : DataFetcher
	{
		/// <summary>
		/// Both callbacks start as empty delegates, so they can be invoked without a null check.
		/// </summary>
		public System.Action<UnityTile, RasterTile> DataRecieved = delegate { };
		public System.Action<UnityTile, RasterTile, TileErrorEventArgs> FetchingError = delegate { };

		public override void FetchData(DataFetcherParameters parameters)
		{
			var imageDataParameters = parameters as ImageDataFetcherParameters;
			if (imageDataParameters == null)
			{
				return;
			}

			RasterTile rasterTile;
			if (imageDataParameters.tilesetId.StartsWith("mapbox://", System.StringComparison.Ordinal))
			{
				rasterTile = imageDataParameters.useRetina ? new RetinaRasterTile() : new RasterTile();
			}
			else
			{
				rasterTile = imageDataParameters.useRetina ? new ClassicRetinaRasterTile() : new ClassicRasterTile();
			}

			if (imageDataParameters.tile != null) { imageDataParameters.tile.AddTile(rasterTile); }
			rasterTile.Initialize(_fileSource, imageDataParameters.tile.CanonicalTileId, imageDataParameters.tilesetId,
				() =>
				{
					// If the UnityTile's id no longer equals the fetched tile's id when loading
					// ends, neither callback runs.
					if (imageDataParameters.tile.CanonicalTileId != rasterTile.Id)
					{
						// wrong tile
						return;
					}

					if (rasterTile.HasError)
					{
						FetchingError(imageDataParameters.tile, rasterTile, new TileErrorEventArgs(imageDataParameters.tile.CanonicalTileId, rasterTile.GetType(), imageDataParameters.tile, rasterTile.Exceptions));
						return;
					}
					DataRecieved(imageDataParameters.tile, rasterTile);
				});
		}
	}
}
