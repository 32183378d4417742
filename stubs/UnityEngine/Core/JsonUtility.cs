// Stand-in for UnityEngine.JsonUtility: Newtonsoft.Json with Unity's field rules (public or [SerializeField] fields, no properties).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		sealed class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				// Fields whose type is a UnityEngine.Object are left out here. Unity writes such
				// references as instance IDs.
				if (typeof(Object).IsAssignableFrom(t)) return Engine.SerializedFields(t).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
				var list = new List<MemberInfo>();
				// Dictionary and nested-list fields pass this filter, and Newtonsoft writes them.
				// Unity's serializer skips those field types.
				for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
					list.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				if (p.PropertyType == typeof(string)) p.ValueProvider = new EmptyString(p.ValueProvider);
				return p;
			}
			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (c.DefaultCreator == null && !objectType.IsAbstract) c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
				return c;
			}
		}

		// Unity writes a null string field as "".
		sealed class EmptyString : IValueProvider
		{
			readonly IValueProvider m_Inner;
			public EmptyString(IValueProvider inner) { m_Inner = inner; }
			public object GetValue(object target) => m_Inner.GetValue(target) ?? "";
			public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
		}

		static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			Culture = System.Globalization.CultureInfo.InvariantCulture,
		};

		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var s = JsonSerializer.Create(s_Settings); s.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
			var w = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
			s.Serialize(w, obj);
			return w.ToString();
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			try { return JsonConvert.DeserializeObject(json, type, s_Settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrWhiteSpace(json) || objectToOverwrite == null) return;
			try { JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}
	}
}
