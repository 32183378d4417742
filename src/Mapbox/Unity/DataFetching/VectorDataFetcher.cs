/*
 * Loads a VectorTile for the UnityTile's id and reports it through DataRecieved or FetchingError,
 * in the same pattern as the image fetcher.
 */
namespace Mapbox.Unity.DataFetching
{
	using UnityEngine;
	using Mapbox.Map;
	using Mapbox.Unity.MeshGeneration.Data;

	public class VectorDataFetcher : DataFetcher
	{
		public System.Action<UnityTile, VectorTile> DataRecieved = delegate { };
		public System.Action<UnityTile, VectorTile, TileErrorEventArgs> FetchingError = delegate { };

		public override void FetchData(DataFetcherParameters parameters)
		{
			var vectorDaraParameters = parameters as VectorDataFetcherParameters;
			if (vectorDaraParameters == null)
			{
				return;
			}

			VectorTile vectorTile;
			// The optimized path builds the tile from the style's Id and Modified values, so style
			// must be non-null there.
			if (vectorDaraParameters.useOptimizedStyle)
			{
				vectorTile = new VectorTile(vectorDaraParameters.style.Id, vectorDaraParameters.style.Modified);
			}
			else
			{
				vectorTile = new VectorTile();
			}

			// tile is dereferenced here and in the callback, so parameters must carry a UnityTile.
			vectorDaraParameters.tile.AddTile(vectorTile);
			vectorTile.Initialize(_fileSource, vectorDaraParameters.tile.CanonicalTileId, vectorDaraParameters.tilesetId,
				() =>
				{
					if (vectorDaraParameters.tile.CanonicalTileId != vectorTile.Id)
					{
						// wrong tile
						return;
					}

					// A tile with errors goes only to FetchingError with its exception list.
					// DataRecieved runs only for error-free tiles whose id still matches.
					if (vectorTile.HasError)
					{
						FetchingError(vectorDaraParameters.tile, vectorTile, new TileErrorEventArgs(vectorDaraParameters.tile.CanonicalTileId, vectorTile.GetType(), vectorDaraParameters.tile, vectorTile.Exceptions));
						return;
					}
					DataRecieved(vectorDaraParameters.tile, vectorTile);
				});
		}
	}
}
