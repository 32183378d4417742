// Stand-in for UnityEngine.GameObject: components, activity, tag/layer, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal int m_SceneHandle;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && components.Any(t => t == typeof(RectTransform));
			m_IsAsset = Engine.BuildingAsset;
			m_SceneHandle = Engine.ActiveSceneHandle;
			Engine.Attach(this, rect ? new RectTransform() : new Transform());
			if (!m_IsAsset) Engine.Register(this);
			if (components != null)
				foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => !m_Destroyed && !m_IsAsset && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);
		public bool isStatic { get; set; }
		/// <summary>
		/// This stub stores any int. Unity rejects layers outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here and null becomes "Untagged". Unity throws for a tag not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
		public Scene scene => new Scene(Engine.RootOf(this).m_SceneHandle);
		public bool CompareTag(string tag) => m_Tag == tag;

		public void SetActive(bool value) => Engine.SetActive(this, value);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && c.GetType().Name == type);
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) => Engine.InChildren(this, type, includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> result) => GetComponentsInChildren(false, result);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Engine.InChildren(this, type, includeInactive).ToArray();
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
		public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
		public Component GetComponentInParent(Type type, bool includeInactive) => Engine.InParent(this, type, includeInactive).FirstOrDefault();
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => Engine.InParent(this, typeof(T), includeInactive).Cast<T>().ToArray();

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		/// <summary>
		/// The options argument is ignored in this stub, so a missing receiver passes silently. In
		/// Unity, RequireReceiver logs an error when no component has the method.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{ foreach (var t in Engine.Subtree(this).ToList()) Engine.SendMessage(t, methodName, parameter); }

		public static GameObject Find(string name) => Engine.Find(name);
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.m_Tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a MeshFilter and a MeshRenderer are added, with no mesh and no collider.
			// Unity's CreatePrimitive also assigns the primitive's mesh and adds the matching
			// collider.
			var g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>();
			return g;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
