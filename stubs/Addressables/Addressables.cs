// Stand-in for Unity Addressables (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.*). There is
// no catalog or asset bundle: LoadAssetAsync<T>(key) reads the plain file shipped as
// StreamingAssets/Addressables/<key> (or <key>.json): JSON into T with Newtonsoft (a ScriptableObject is
// created and populated, public and [SerializeField] fields); a Sprite or Texture is a blank placeholder named
// after the key; a GameObject is the prefab of that name from the host's prefab list (Resources.Load), a component that prefab's. Loads
// finish at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityFieldResolver() };

		public static AsyncOperationHandle<IResourceLocator> InitializeAsync() =>
			new AsyncOperationHandle<IResourceLocator>(new LoadOperation(new ResourceLocator(), null));

		public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
		{
			try
			{
				return new AsyncOperationHandle<TObject>(new LoadOperation(Load(typeof(TObject), key?.ToString()), null));
			}
			catch (Exception e)
			{
				Debug.LogWarning($"Addressables: cannot load \"{key}\" as {typeof(TObject).Name}: {e.Message}");
				return new AsyncOperationHandle<TObject>(new LoadOperation(null, e));
			}
		}

		public static void Release(AsyncOperationHandle handle) => handle.Release();
		public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();

		private static object Load(Type type, string key)
		{
			if (type == typeof(Sprite)) return BlankSprite(key);
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = key };
			// A prefab comes from the host's prefab list (Resources), or is a blank one.
			if (type == typeof(GameObject)) return Resources.Load<GameObject>(key);
			if (typeof(Component).IsAssignableFrom(type)) return Resources.Load<GameObject>(key).GetComponent(type);
			if (type == typeof(IList<Sprite>)) return Enumerable.Range(0, 16).Select(i => BlankSprite($"{key}_{i}")).ToList();
			string path = Path.Combine(Application.streamingAssetsPath, "Addressables", key);
			if (!File.Exists(path) && File.Exists(path + ".json")) path += ".json";
			string json = File.ReadAllText(path);
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var asset = ScriptableObject.CreateInstance(type);
				JsonConvert.PopulateObject(json, asset, settings);
				asset.name = Path.GetFileNameWithoutExtension(key);
				return asset;
			}
			return JsonConvert.DeserializeObject(json, type, settings);
		}

		private static Sprite BlankSprite(string name)
		{
			var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		// Unity's serialization rules: public fields and [SerializeField] private ones, besides what Json.NET sees.
		private class UnityFieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = base.GetSerializableMembers(objectType);
				for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
					members.AddRange(t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
						.Where(f => f.IsDefined(typeof(SerializeField)) && !members.Contains(f)));
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				if (member is FieldInfo field && field.IsDefined(typeof(SerializeField)))
				{
					property.Readable = true;
					property.Writable = true;
				}
				return property;
			}
		}

		private class ResourceLocator : IResourceLocator
		{
			public string LocatorId => "StreamingAssets/Addressables";
		}
	}
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
	public interface IResourceLocator
	{
		string LocatorId { get; }
	}
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public enum AsyncOperationStatus
	{
		None,
		Succeeded,
		Failed
	}

	// The shared state behind the handle structs.
	internal class LoadOperation
	{
		public readonly object Result;
		public readonly Exception Exception;
		public bool Released;

		public LoadOperation(object result, Exception exception)
		{
			Result = result;
			Exception = exception;
		}
	}

	public struct AsyncOperationHandle
	{
		private readonly LoadOperation op;

		internal AsyncOperationHandle(LoadOperation op) { this.op = op; }

		public bool IsValid() => op != null && !op.Released;
		public bool IsDone => op != null;
		public object Result => op?.Result;
		public AsyncOperationStatus Status => op == null ? AsyncOperationStatus.None : op.Exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
		public Exception OperationException => op?.Exception;
		public Task<object> Task => System.Threading.Tasks.Task.FromResult(Result);

		// The load is already done, so a handler runs as soon as it is added.
		public event Action<AsyncOperationHandle> Completed
		{
			add { value?.Invoke(this); }
			remove { }
		}

		internal void Release()
		{
			if (op != null) op.Released = true;
		}
	}

	public struct AsyncOperationHandle<TObject>
	{
		private readonly LoadOperation op;

		internal AsyncOperationHandle(LoadOperation op) { this.op = op; }

		public bool IsValid() => op != null && !op.Released;
		public bool IsDone => op != null;
		public TObject Result => op?.Result is TObject result ? result : default(TObject);
		public AsyncOperationStatus Status => ((AsyncOperationHandle)this).Status;
		public Exception OperationException => op?.Exception;
		public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
		public TaskAwaiter<TObject> GetAwaiter() => Task.GetAwaiter();

		public event Action<AsyncOperationHandle<TObject>> Completed
		{
			add { value?.Invoke(this); }
			remove { }
		}

		internal void Release()
		{
			if (op != null) op.Released = true;
		}

		public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.op);
	}
}
