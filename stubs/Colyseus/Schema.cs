// Stand-in for the Colyseus Unity SDK's schema types (namespace Colyseus.Schema): Schema, MapSchema,
// ArraySchema, the [Type] attribute and DataChange. No binary decoding: each client room keeps its own copy
// of the in-process room server's state and brings it up to date every frame (StateMirror.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Colyseus.Schema
{
	[AttributeUsage(AttributeTargets.Field)]
	public class TypeAttribute : Attribute
	{
		public int Index;
		public string FieldType;
		public System.Type ChildType;
		public string ChildPrimitiveType;

		public TypeAttribute(int index, string type, System.Type childType = null, string childPrimitiveType = null)
		{
			Index = index;
			FieldType = type;
			ChildType = childType;
			ChildPrimitiveType = childPrimitiveType;
		}
	}

	public class DataChange
	{
		public string Field;
		public object Value;
		public object PreviousValue;
	}

	public delegate void OnChangeEventHandler(List<DataChange> changes);
	public delegate void KeyValueEventHandler<T, K>(T key, K value);

	public class Schema
	{
		public event OnChangeEventHandler OnChange;

		internal void RaiseChange(List<DataChange> changes) => OnChange?.Invoke(changes);
	}

	// What the state mirror needs from both collections.
	internal interface ISchemaCollection
	{
		System.Type ItemType { get; }
		IEnumerable<KeyValuePair<object, object>> Entries { get; }
		void Set(object key, object value);
		void Remove(object key);
		void RaiseAdd(object key, object value);
		void RaiseRemove(object key, object value);
		void RaiseChange(object key, object value);
	}

	public class MapSchema<T> : ISchemaCollection, IEnumerable<KeyValuePair<string, T>>
	{
		private readonly Dictionary<string, T> items = new Dictionary<string, T>();
		// Insertion order, as Colyseus keeps it.
		private readonly List<string> order = new List<string>();

		public event KeyValueEventHandler<string, T> OnAdd;
		public event KeyValueEventHandler<string, T> OnRemove;
		public event KeyValueEventHandler<string, T> OnChange;

		public int Count => items.Count;

		public T this[string key]
		{
			get { items.TryGetValue(key, out var value); return value; }
			set { if (!items.ContainsKey(key)) order.Add(key); items[key] = value; }
		}

		public ICollection<string> Keys => order.ToArray();
		public ICollection<T> Values => order.ConvertAll(k => items[k]);

		public void Add(string key, T value) => this[key] = value;
		public bool ContainsKey(string key) => items.ContainsKey(key);
		public bool TryGetValue(string key, out T value) => items.TryGetValue(key, out value);

		public bool Remove(string key)
		{
			order.Remove(key);
			return items.Remove(key);
		}

		public void Clear()
		{
			items.Clear();
			order.Clear();
		}

		public void ForEach(Action<string, T> action)
		{
			foreach (var key in order.ToArray()) action(key, items[key]);
		}

		public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
		{
			foreach (var key in order.ToArray()) yield return new KeyValuePair<string, T>(key, items[key]);
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		System.Type ISchemaCollection.ItemType => typeof(T);

		IEnumerable<KeyValuePair<object, object>> ISchemaCollection.Entries
		{
			get { foreach (var key in order) yield return new KeyValuePair<object, object>(key, items[key]); }
		}

		void ISchemaCollection.Set(object key, object value) => this[(string)key] = (T)value;
		void ISchemaCollection.Remove(object key) => Remove((string)key);

		void ISchemaCollection.RaiseAdd(object key, object value) => OnAdd?.Invoke((string)key, (T)value);
		void ISchemaCollection.RaiseRemove(object key, object value) => OnRemove?.Invoke((string)key, (T)value);
		void ISchemaCollection.RaiseChange(object key, object value) => OnChange?.Invoke((string)key, (T)value);
	}

	public class ArraySchema<T> : ISchemaCollection, IEnumerable<T>
	{
		private readonly List<T> items = new List<T>();

		public event KeyValueEventHandler<int, T> OnAdd;
		public event KeyValueEventHandler<int, T> OnRemove;
		public event KeyValueEventHandler<int, T> OnChange;

		public int Count => items.Count;

		public T this[int index]
		{
			get => index >= 0 && index < items.Count ? items[index] : default(T);
			set => items[index] = value;
		}

		public void Add(T value) => items.Add(value);
		public void RemoveAt(int index) => items.RemoveAt(index);
		public void Clear() => items.Clear();

		public void ForEach(Action<T> action)
		{
			foreach (var item in items.ToArray()) action(item);
		}

		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		System.Type ISchemaCollection.ItemType => typeof(T);

		IEnumerable<KeyValuePair<object, object>> ISchemaCollection.Entries
		{
			get { for (int i = 0; i < items.Count; i++) yield return new KeyValuePair<object, object>(i, items[i]); }
		}

		void ISchemaCollection.Set(object key, object value)
		{
			int index = (int)key;
			while (items.Count <= index) items.Add(default(T));
			items[index] = (T)value;
		}

		// Removing from the end keeps the other indexes; the mirror removes the highest indexes first.
		void ISchemaCollection.Remove(object key) => items.RemoveAt((int)key);

		void ISchemaCollection.RaiseAdd(object key, object value) => OnAdd?.Invoke((int)key, (T)value);
		void ISchemaCollection.RaiseRemove(object key, object value) => OnRemove?.Invoke((int)key, (T)value);
		void ISchemaCollection.RaiseChange(object key, object value) => OnChange?.Invoke((int)key, (T)value);
	}
}
