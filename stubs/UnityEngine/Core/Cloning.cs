// Stand-in for Unity's serializer as the player uses it: Instantiate's copy of a tree and the filling of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static partial class Engine
	{
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

		// The fields Unity would serialize on this type (engine stand-in types: every plain instance field).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out var r)) return r;
				var list = new List<FieldInfo>();
				for (var t = type; !IsEngineBase(t); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Reverse())
					{
						if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						bool engine = t.Assembly == s_EngineAssembly;
						bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
						if (engine ? f.IsInitOnly && !marked : (f.IsInitOnly || !marked || !IsSerializableType(f.FieldType, f.IsDefined(typeof(SerializeReference), false)))) continue;
						list.Insert(0, f);
					}
				return s_Fields[type] = list.ToArray();
			}
		}
		static bool IsSerializableType(Type t, bool reference)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			if (reference) return true;
			if (t.IsAbstract || t.IsInterface || t.Assembly == typeof(object).Assembly) return false;
			if (t.Assembly == s_EngineAssembly) return true;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}
		static bool IsElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t, false);

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var r) ? r : o;
				case string _: return v;
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 8) return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth + 1));
				return nl;
			}
			if (v is UnityEventBase ev) return ev.CloneWith(o => map.TryGetValue(o, out var m) ? (Object)m : o);
			if (t.IsValueType && t.Assembly == s_EngineAssembly) return v;
			if (t.Assembly == typeof(object).Assembly || !((t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == s_EngineAssembly)) return v;
			if (map.TryGetValue(v, out var done)) return done;
			var copy = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) map[v] = copy;
			else copy = RuntimeHelpers.GetUninitializedObject(t);
			foreach (var f in PlainFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}
		static IEnumerable<FieldInfo> PlainFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized) yield return f;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null)
			{
				var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				var ctor = original.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				copy = ctor != null ? (Object)ctor.Invoke(null) : copy;
				map[original] = copy;
				if (original is ScriptableObject) CopyFields(original, copy, map);
				else foreach (var f in PlainFields(original.GetType()).Where(f => f.DeclaringType != typeof(Object))) f.SetValue(copy, f.GetValue(original));
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) InitScriptableObject(so);
				return copy;
			}
			GameObject root;
			s_Suspend++;
			try
			{
				root = CloneTree(srcGo, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
				root.name = srcGo.name + "(Clone)";
				root.m_SceneHandle = ActiveSceneHandle;
				if (parent != null)
				{
					var rt = root.m_Transform;
					if (pos == null && worldStays) { var p = rt.position; var r = rt.rotation; Reparent(rt, parent); rt.position = p; rt.rotation = r; }
					else Reparent(rt, parent);
				}
				if (pos != null) { root.m_Transform.position = pos.Value; root.m_Transform.rotation = rot.Value; }
			}
			finally { s_Suspend--; }
			if (root.activeInHierarchy) Activated(root);
			return original is Component ? (Object)map[original] : root;
		}
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var g = src.m_Transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			g.m_ActiveSelf = src.m_ActiveSelf; g.tag = src.tag; g.layer = src.layer;
			map[src] = g;
			var st = src.m_Transform; var dt = g.m_Transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
			if (st is RectTransform sr && dt is RectTransform dr) { dr.m_AnchorMin = sr.anchorMin; dr.m_AnchorMax = sr.anchorMax; dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; }
			foreach (var c in src.m_Components.ToList())
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = g; g.m_Components.Add(nc);
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				map[c] = nc;
			}
			foreach (var child in st.m_Children.ToList())
			{
				if (child.m_Destroyed) continue;
				var cg = CloneTree(child.gameObject, map);
				cg.m_Transform.m_Parent = dt; dt.m_Children.Add(cg.m_Transform);
			}
			return g;
		}

		// ---- serialized fields of a freshly built scene or prefab
		static readonly HashSet<Type> s_AssetTypes = new HashSet<Type>();
		internal static void FillSerializedFields(GameObject root, IEnumerable<GameObject> scene)
		{
			var pool = (scene ?? Subtree(root)).ToList();
			foreach (var g in Subtree(root).ToList())
				foreach (var c in g.m_Components.ToList())
					if (!(c is Transform)) FillObject(c, g, pool, 0);
		}
		static void FillObject(object target, GameObject owner, List<GameObject> pool, int depth)
		{
			var fields = target is Object ? SerializedFields(target.GetType()) : PlainFields(target.GetType()).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false)).ToArray();
			foreach (var f in fields)
			{
				if (f.IsInitOnly || f.DeclaringType.Assembly == s_EngineAssembly || f.GetValue(target) != null) continue;
				var v = Blank(f.FieldType, f.Name, owner, pool, depth);
				if (v != null) f.SetValue(target, v);
			}
		}
		static object Blank(Type t, string name, GameObject owner, List<GameObject> pool, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t.IsAbstract || t.IsInterface || t.IsValueType || t.IsGenericTypeDefinition) return null;
			// Unity leaves an unassigned GameObject reference null; here a new child of the owner,
			// named after the field, fills it unless the nesting depth has reached 3.
			if (t == typeof(GameObject))
			{
				if (depth >= 3) return null;
				var g = NewChild(name, owner, false); pool.Add(g); return g;
			}
			// Unity leaves an unassigned component reference null; here the one matching component
			// in the pool is used, and with none or several a child carrying a new component of
			// that type is made and filled in turn.
			if (typeof(Component).IsAssignableFrom(t))
			{
				var found = pool.Where(g => !g.m_Destroyed).SelectMany(g => g.m_Components).Where(c => !c.m_Destroyed && t.IsInstanceOfType(c)).Take(2).ToList();
				if (found.Count == 1 && !(found[0] is Transform)) return found[0];
				if (depth >= 3) return null;
				var child = NewChild(name, owner, t == typeof(RectTransform) || owner.m_Transform is RectTransform);
				pool.Add(child);
				if (typeof(Transform).IsAssignableFrom(t)) return child.m_Transform is RectTransform || t == typeof(Transform) ? child.m_Transform : null;
				var c = AddComponent(child, t);
				if (c != null) FillObject(c, child, pool, depth + 1);
				return c;
			}
			// Other engine objects, such as assets, are created fresh and named after the field,
			// where Unity would leave the reference null.
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object a;
				if (typeof(ScriptableObject).IsAssignableFrom(t)) a = ScriptableObject.CreateInstance(t);
				else
				{
					var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					a = ctor != null ? (Object)ctor.Invoke(null) : (Object)RuntimeHelpers.GetUninitializedObject(t);
				}
				a.name = name;
				return a;
			}
			if (t.Assembly == typeof(object).Assembly || (t.Attributes & TypeAttributes.Serializable) == 0 || depth >= 3) return null;
			var ctor2 = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			var obj = ctor2 != null ? ctor2.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
			FillObject(obj, owner, pool, depth + 1);
			return obj;
		}
		static GameObject NewChild(string name, GameObject owner, bool rect)
		{
			bool asset = owner.m_IsAsset;
			if (asset) s_AssetDepth++;
			try
			{
				var g = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				g.m_Transform.m_Parent = owner.m_Transform; owner.m_Transform.m_Children.Add(g.m_Transform);
				return g;
			}
			finally { if (asset) s_AssetDepth--; }
		}
	}
}
