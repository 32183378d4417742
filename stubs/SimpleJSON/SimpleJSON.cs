// Stand-in for SimpleJSON (Bunny83): a small JSON node model with Parse, indexers, implicit conversions
// (string, numbers, bool, Vector3 as [x, y, z]), JSONArray/JSONObject and ToString. Parsing hands on to
// Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SimpleJSON
{
	public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
	{
		public virtual JSONNode this[string key] { get => new JSONNull(); set { } }
		public virtual JSONNode this[int index] { get => new JSONNull(); set { } }
		public virtual string Value => null;
		public virtual int Count => 0;
		public virtual double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
		/// <summary>
		/// A string that is neither true nor false counts as true here only when it parses to a
		/// nonzero number, whereas SimpleJSON counts any nonempty string as true.
		/// </summary>
		public virtual bool AsBool => bool.TryParse(Value, out var b) ? b : AsDouble != 0;

		public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => Enumerable.Empty<KeyValuePair<string, JSONNode>>().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		internal abstract JToken ToToken();
		public override string ToString() => ToToken().ToString(Formatting.None);

		public static JSONNode Parse(string json) => FromToken(JToken.Parse(json));

		private static JSONNode FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var obj = new JSONObject();
					foreach (var p in ((JObject)token).Properties()) obj[p.Name] = FromToken(p.Value);
					return obj;
				case JTokenType.Array:
					var array = new JSONArray();
					foreach (var item in token) array.Add(FromToken(item));
					return array;
				case JTokenType.Integer:
				case JTokenType.Float:
					return new JSONNumber(token.Value<double>());
				case JTokenType.Boolean:
					return new JSONBool(token.Value<bool>());
				case JTokenType.Null:
				case JTokenType.Undefined:
					return new JSONNull();
				default:
					return new JSONString(token.ToString());
			}
		}

		public static implicit operator JSONNode(string s) => s == null ? (JSONNode)new JSONNull() : new JSONString(s);
		public static implicit operator string(JSONNode node) => node?.Value;
		public static implicit operator JSONNode(double n) => new JSONNumber(n);
		public static implicit operator double(JSONNode node) => node == null ? 0 : node.AsDouble;
		public static implicit operator JSONNode(float n) => new JSONNumber(n);
		public static implicit operator float(JSONNode node) => node == null ? 0 : (float)node.AsDouble;
		public static implicit operator JSONNode(int n) => new JSONNumber(n);
		public static implicit operator int(JSONNode node) => node == null ? 0 : (int)node.AsDouble;
		public static implicit operator JSONNode(bool b) => new JSONBool(b);
		public static implicit operator bool(JSONNode node) => node != null && node.AsBool;

		/// <summary>
		/// Only this direction exists here; SimpleJSON's Unity extension also reads a node back
		/// into a Vector3.
		/// </summary>
		public static implicit operator JSONNode(Vector3 v)
		{
			var array = new JSONArray();
			array.Add(v.x);
			array.Add(v.y);
			array.Add(v.z);
			return array;
		}

		// Compares by value with strings and other nodes; a JSON null equals null.
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool aNull = a is null || a is JSONNull;
			bool bNull = b is null || b is JSONNull;
			if (aNull || bNull) return aNull && bNull;
			// Two objects or arrays with the same content are equal here, while SimpleJSON
			// compares them by reference.
			if (b is JSONNode node) return a.ToString() == node.ToString();
			return a.Value == System.Convert.ToString(b, CultureInfo.InvariantCulture);
		}

		public static bool operator !=(JSONNode a, object b) => !(a == b);
		public override bool Equals(object obj) => this == obj;
		public override int GetHashCode() => ToString().GetHashCode();
	}

	public class JSONObject : JSONNode
	{
		private readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key]
		{
			get
			{
				int i = items.FindIndex(p => p.Key == key);
				// A missing key gives a fresh JSONNull, and assigning into it is dropped, so
				// obj["a"]["b"] = 1 adds nothing, unlike SimpleJSON, whose lazy creator adds the
				// key to the parent on assignment.
				return i >= 0 ? items[i].Value : new JSONNull();
			}
			set
			{
				int i = items.FindIndex(p => p.Key == key);
				var entry = new KeyValuePair<string, JSONNode>(key, value ?? new JSONNull());
				if (i >= 0) items[i] = entry;
				else items.Add(entry);
			}
		}

		public override JSONNode this[int index]
		{
			get => index >= 0 && index < items.Count ? items[index].Value : new JSONNull();
			set { if (index >= 0 && index < items.Count) items[index] = new KeyValuePair<string, JSONNode>(items[index].Key, value); }
		}

		public override int Count => items.Count;
		public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => items.ToList().GetEnumerator();
		internal override JToken ToToken() => new JObject(items.Select(p => new JProperty(p.Key, p.Value.ToToken())));
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get => index >= 0 && index < items.Count ? items[index] : new JSONNull();
			set
			{
				if (index >= 0 && index < items.Count) items[index] = value;
				else items.Add(value);
			}
		}

		public override JSONNode this[string key] { get => new JSONNull(); set => items.Add(value); }
		public override int Count => items.Count;

		public void Add(JSONNode node) => items.Add(node ?? new JSONNull());

		public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() =>
			items.Select(n => new KeyValuePair<string, JSONNode>(string.Empty, n)).ToList().GetEnumerator();

		internal override JToken ToToken() => new JArray(items.Select(n => n.ToToken()));
	}

	public class JSONString : JSONNode
	{
		private readonly string value;

		public JSONString(string value) { this.value = value; }

		public override string Value => value;
		internal override JToken ToToken() => new JValue(value);
	}

	public class JSONNumber : JSONNode
	{
		private readonly double value;

		public JSONNumber(double value) { this.value = value; }

		public override string Value => value.ToString("R", CultureInfo.InvariantCulture);
		public override double AsDouble => value;
		internal override JToken ToToken() => value == System.Math.Floor(value) && System.Math.Abs(value) < 1e15 ? new JValue((long)value) : new JValue(value);
	}

	public class JSONBool : JSONNode
	{
		private readonly bool value;

		public JSONBool(bool value) { this.value = value; }

		public override string Value => value ? "true" : "false";
		public override bool AsBool => value;
		internal override JToken ToToken() => new JValue(value);
	}

	public class JSONNull : JSONNode
	{
		public override string Value => null;
		internal override JToken ToToken() => JValue.CreateNull();
	}
}
