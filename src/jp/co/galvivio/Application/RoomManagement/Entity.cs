using System.Collections.Generic;
using Colyseus.Schema;

namespace jp.co.galvivio.Application.RoomManagement
{
    /// <summary>
    /// An object synced through the game room: an id, a kind (RoomConfig.SyncEntity) and named
    /// attributes, each a value with its type (RoomConfig.SyncDataType) as text.
    /// </summary>
    public class Entity : Schema
    {
        [Colyseus.Schema.Type(0, "string")]
        public string id = default(string);

        [Colyseus.Schema.Type(1, "string")]
        public string type = default(string);

        [Colyseus.Schema.Type(2, "map", typeof(MapSchema<Attribute>))]
        public MapSchema<Attribute> attributes = new MapSchema<Attribute>();

        public void AddAttributeValue(string key, string dataType, object value)
        {
            attributes[key] = new Attribute { dataType = dataType, dataValue = ToText(value) };
        }

        public void UpdateAttribute(string key, object value)
        {
            var attribute = attributes[key];
            if (attribute == null)
            {
                AddAttributeValue(key, RoomConfig.SyncDataType.STRING.ToString(), value);
                return;
            }
            attribute.dataValue = ToText(value);
        }

        /// <summary>
        /// The entity as the server reads it: plain id, type and attribute map, without the schema
        /// bookkeeping.
        /// </summary>
        public Dictionary<string, object> OptimizeDataToSend()
        {
            var data = new Dictionary<string, object>();
            foreach (var pair in attributes)
            {
                data[pair.Key] = new Dictionary<string, string> { { "dataType", pair.Value.dataType }, { "dataValue", pair.Value.dataValue } };
            }
            return new Dictionary<string, object> { { "id", id }, { "type", type }, { "attributes", data } };
        }

        private static string ToText(object value)
        {
            if (value is bool b) return b ? "true" : "false";
            return value?.ToString();
        }
    }
}
