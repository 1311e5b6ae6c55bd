using System.Collections.Generic;
using System.Text.Json;

namespace TORLATIA.Net.JsonBase {
	public class JsonObject : Json {
		private OrderedDictionary<string, object> map = new OrderedDictionary<string, object>();

		public void Put(string key, object value) {
			map[key] = value;
		}

		public Json Get(string key) {
			return Value(key) as Json;
		}

		public string GetString(string key) {
			return ToStr(Value(key));
		}

		public int GetInt(string key) {
			return (int) ToNum(Value(key));
		}

		public float GetFloat(string key) {
			return (float) ToNum(Value(key));
		}

		public bool GetBoolean(string key) {
			return ToBool(Value(key));
		}

		private object Value(string key) {
			object v;
			map.TryGetValue(key, out v);
			return v;
		}

		internal override void WriteTo(Utf8JsonWriter w) {
			w.WriteStartObject();
			foreach (KeyValuePair<string, object> e in map) {
				w.WritePropertyName(e.Key);
				WriteValue(w, e.Value);
			}
			w.WriteEndObject();
		}
	}
}
