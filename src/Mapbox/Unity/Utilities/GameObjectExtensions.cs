using UnityEngine;

namespace Mapbox.Unity.Utilities
{
	public static class GameObjectExtensions
	{
		public static void Destroy(this Object obj, bool deleteAsset = false)
		{
			if (Application.isEditor && !Application.isPlaying)
			{
				bool playmode = false;
#if UNITY_EDITOR
				playmode = UnityEditor.EditorApplication.isPlaying;
#endif
				if (playmode)
				{
					Object.Destroy(obj);
				}
				else
				{
					Object.DestroyImmediate(obj, deleteAsset);
				}
			}
			else
			{
				Object.Destroy(obj);
			}
		}
	}
}
