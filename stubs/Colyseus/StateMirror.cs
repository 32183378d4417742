// Stand-in for the Colyseus SDK's state decoder: instead of decoding patches, it brings the client's own copy
// of the room state up to date with the server's state objects every frame, and raises the same callbacks on
// the client's objects (Schema.OnChange, MapSchema/ArraySchema OnAdd/OnRemove/OnChange). Only fields carrying
// [Colyseus.Schema.Type] are synced; fields without it stay the client's own, as in Colyseus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Colyseus.Schema;

namespace Colyseus
{
	internal class StateMirror
	{
		private static readonly Dictionary<System.Type, FieldInfo[]> fieldCache = new Dictionary<System.Type, FieldInfo[]>();

		// Server object -> the client's copy of it.
		private Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		private Dictionary<object, object> seen;

		// Returns whether anything changed.
		public bool Sync(Schema.Schema server, Schema.Schema client)
		{
			seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool changed = SyncSchema(server, client);
			// Only server objects reached in this sync stay mapped, so a server object that drops
			// out and later comes back is copied anew and reported as added, not as changed.
			copies = seen;
			return changed;
		}

		private static FieldInfo[] Fields(System.Type type)
		{
			lock (fieldCache)
			{
				if (!fieldCache.TryGetValue(type, out var fields))
				{
					fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
						.Where(f => f.IsDefined(typeof(TypeAttribute))).ToArray();
					fieldCache[type] = fields;
				}
				return fields;
			}
		}

		private bool SyncSchema(Schema.Schema server, Schema.Schema client)
		{
			seen[server] = client;
			var serverFields = Fields(server.GetType());
			var changes = new List<DataChange>();
			bool childChanged = false;
			foreach (var field in Fields(client.GetType()))
			{
				var source = serverFields.FirstOrDefault(f => f.Name == field.Name);
				if (source == null) continue;
				object value = source.GetValue(server);
				object previous = field.GetValue(client);
				if (value is ISchemaCollection serverItems)
				{
					var clientItems = previous as ISchemaCollection;
					if (clientItems == null)
					{
						clientItems = (ISchemaCollection)Activator.CreateInstance(field.FieldType);
						field.SetValue(client, clientItems);
						changes.Add(new DataChange { Field = field.Name, Value = clientItems });
					}
					childChanged |= SyncCollection(serverItems, clientItems);
				}
				else if (value is Schema.Schema serverChild)
				{
					if (previous is Schema.Schema clientChild && copies.TryGetValue(serverChild, out var known) && ReferenceEquals(known, clientChild))
						childChanged |= SyncSchema(serverChild, clientChild);
					else
					{
						var copy = Copy(serverChild, field.FieldType);
						field.SetValue(client, copy);
						changes.Add(new DataChange { Field = field.Name, Value = copy, PreviousValue = previous });
					}
				}
				else if (!Equals(value, previous) && (value == null || field.FieldType.IsInstanceOfType(value)))
				{
					field.SetValue(client, value);
					changes.Add(new DataChange { Field = field.Name, Value = value, PreviousValue = previous });
				}
			}
			if (changes.Count > 0) client.RaiseChange(changes);
			return changes.Count > 0 || childChanged;
		}

		// A new client copy of a server child (its own changes are not reported: it is new).
		private Schema.Schema Copy(Schema.Schema server, System.Type declared)
		{
			var type = declared.IsInstanceOfType(server) ? server.GetType() : declared;
			var copy = (Schema.Schema)Activator.CreateInstance(type);
			SyncSchema(server, copy);
			return copy;
		}

		private object CopyItem(object server, System.Type itemType) => server is Schema.Schema schema ? Copy(schema, itemType) : server;

		private bool SyncCollection(ISchemaCollection server, ISchemaCollection client)
		{
			var now = server.Entries.ToList();
			var keys = new HashSet<object>(now.Select(e => e.Key));
			bool changed = false;
			foreach (var entry in client.Entries.Where(e => !keys.Contains(e.Key)).Reverse().ToList())
			{
				client.Remove(entry.Key);
				client.RaiseRemove(entry.Key, entry.Value);
				changed = true;
			}
			var before = client.Entries.ToDictionary(e => e.Key, e => e.Value);
			foreach (var entry in now)
			{
				bool existed = before.TryGetValue(entry.Key, out var mine);
				if (entry.Value is Schema.Schema serverChild)
				{
					if (existed && copies.TryGetValue(serverChild, out var known) && ReferenceEquals(known, mine))
					{
						if (SyncSchema(serverChild, (Schema.Schema)mine))
						{
							client.RaiseChange(entry.Key, mine);
							changed = true;
						}
						continue;
					}
					if (existed) client.RaiseRemove(entry.Key, mine);
					var copy = CopyItem(serverChild, client.ItemType);
					client.Set(entry.Key, copy);
					client.RaiseAdd(entry.Key, copy);
					changed = true;
				}
				else if (!existed)
				{
					client.Set(entry.Key, entry.Value);
					client.RaiseAdd(entry.Key, entry.Value);
					changed = true;
				}
				else if (!Equals(mine, entry.Value))
				{
					client.Set(entry.Key, entry.Value);
					client.RaiseChange(entry.Key, entry.Value);
					changed = true;
				}
			}
			return changed;
		}
	}
}
