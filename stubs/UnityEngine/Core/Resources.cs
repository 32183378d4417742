// Stand-in for UnityEngine.Resources: prefabs the host registered (built once as assets, fields filled), blank assets otherwise.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static void Reset() => s_Loaded.Clear();
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			var key = EngineHost.Normalize(path);
			var type = systemTypeInstance ?? typeof(Object);
			if (EngineHost.s_Prefabs.TryGetValue(key, out var build))
			{
				if (!s_Loaded.TryGetValue(key, out var asset) || Object.IsNull(asset))
				{
					GameObject root;
					using (Engine.AssetBuild()) { root = build(); Engine.FillSerializedFields(root, null); }
					s_Loaded[key] = asset = root;
				}
				var go = (GameObject)asset;
				if (type.IsInstanceOfType(go)) return go;
				if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
				return null;
			}
			// Unity returns null when no asset exists at a path, but this stub caches and returns
			// a blank object of the requested type.
			var cacheKey = key + "|" + type.FullName;
			if (s_Loaded.TryGetValue(cacheKey, out var blank) && !Object.IsNull(blank)) return blank;
			return s_Loaded[cacheKey] = Blank(key, type);
		}

		// What an asset nobody registered turns into: a blank object of the asked type, named after the path.
		static Object Blank(string key, Type type)
		{
			string name = key.Contains('/') ? key.Substring(key.LastIndexOf('/') + 1) : key;
			if (type.IsAbstract && type != typeof(Object) && type != typeof(Texture)) return null;
			Debug.LogWarning("Resources.Load: nothing registered under '" + key + "' (" + type.Name + "); a blank one stands in");
			Object a;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go;
				using (Engine.AssetBuild())
				{
					go = new GameObject(name);
					if (typeof(Component).IsAssignableFrom(type)) go.AddComponent(type);
					Engine.FillSerializedFields(go, null);
				}
				return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
			}
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type == typeof(Texture2D)) a = new Texture2D(8, 8);
			else if (type == typeof(Sprite)) a = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) a = ScriptableObject.CreateInstance(type);
			else a = (Object)Activator.CreateInstance(type, true);
			a.name = name;
			return a;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { m_Asset = Load(path, type) };
			// The request is already finished when it is returned here, while Unity may complete
			// it on a later frame.
			r.Complete();
			return r;
		}
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type type)
		{
			var key = EngineHost.Normalize(path);
			return EngineHost.s_Prefabs.Keys.Where(k => key.Length == 0 || k.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
				.Select(k => Load(k, type)).Where(o => o != null).ToArray();
		}
		/// <summary>
		/// This stub unloads nothing, while Unity frees assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
