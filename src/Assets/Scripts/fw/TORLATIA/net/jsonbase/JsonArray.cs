using System.Collections.Generic;
using System.Text.Json;

namespace TORLATIA.Net.JsonBase {
	public class JsonArray : Json {
		private List<object> list = new List<object>();

		public void Add(object value) {
			list.Add(value);
		}

		public Json Get(int idx) {
			return list[idx] as Json;
		}

		public string GetString(int idx) {
			return ToStr(list[idx]);
		}

		public int GetInt(int idx) {
			return (int) ToNum(list[idx]);
		}

		public float GetFloat(int idx) {
			return (float) ToNum(list[idx]);
		}

		public int Size() {
			return list.Count;
		}

		public void Clear() {
			list.Clear();
		}

		internal override void WriteTo(Utf8JsonWriter w) {
			w.WriteStartArray();
			foreach (object v in list) {
				WriteValue(w, v);
			}
			w.WriteEndArray();
		}
	}
}
