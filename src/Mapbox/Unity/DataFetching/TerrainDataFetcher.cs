/*
 * Loads elevation data as a RawPngRasterTile and hands it to DataRecieved, or to FetchingError
 * when the tile reports errors.
 */
namespace Mapbox.Unity.DataFetching
{
	using UnityEngine;
	using Mapbox.Map;
	using Mapbox.Unity.MeshGeneration.Data;

	public class TerrainDataFetcher : DataFetcher
	{
		public System.Action<UnityTile, RawPngRasterTile> DataRecieved = delegate { };
		public System.Action<UnityTile, RawPngRasterTile, TileErrorEventArgs> FetchingError = delegate { };

		public override void FetchData(DataFetcherParameters parameters)
		{
			var terrainDataParameters = parameters as TerrainDataFetcherParameters;
			if (terrainDataParameters == null)
			{
				return;
			}

			var pngRasterTile = new RawPngRasterTile();
			// The request uses parameters.canonicalTileId, but the check below compares against
			// tile.CanonicalTileId, so both must name the same tile for data to arrive. Unlike the
			// other fetchers, the tile is not added to the UnityTile.
			pngRasterTile.Initialize(_fileSource, terrainDataParameters.canonicalTileId, terrainDataParameters.tilesetId,
				() =>
				{
					if (terrainDataParameters.tile.CanonicalTileId != pngRasterTile.Id)
					{
						// wrong tile
						return;
					}

					if (pngRasterTile.HasError)
					{
						// The error args carry a null UnityTile here.
						FetchingError(terrainDataParameters.tile, pngRasterTile, new TileErrorEventArgs(terrainDataParameters.canonicalTileId, pngRasterTile.GetType(), null, pngRasterTile.Exceptions));
						return;
					}
					DataRecieved(terrainDataParameters.tile, pngRasterTile);
				});
		}
	}
}
