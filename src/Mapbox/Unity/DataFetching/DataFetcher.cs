/*
 * Base for tile fetchers, where OnEnable caches the shared MapboxAccess instance that subclasses
 * pass into their tile requests.
 */
namespace Mapbox.Unity.DataFetching
{
	using UnityEngine;
	using Mapbox.Unity;

	public abstract class DataFetcher : ScriptableObject
	{
		protected MapboxAccess _fileSource;

		public abstract void FetchData(DataFetcherParameters parameters);

		public void OnEnable()
		{
			_fileSource = MapboxAccess.Instance;
		}
	}
}
