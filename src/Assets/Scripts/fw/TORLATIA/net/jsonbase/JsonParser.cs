using System.Text.Json;

namespace TORLATIA.Net.JsonBase {
	public static class JsonParser {
		public static Json Parse(string str) {
			try {
				using (JsonDocument doc = JsonDocument.Parse(str, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })) {
					Json jsn = ToValue(doc.RootElement) as Json;
					if (jsn == null) {
						throw new JsonException("not a JSON object or array.");
					}
					return jsn;
				}
			} catch (System.Text.Json.JsonException e) {
				throw new JsonException("JSON parse failed.", e);
			}
		}

		private static object ToValue(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				JsonObject obj = new JsonObject();
				foreach (JsonProperty p in e.EnumerateObject()) {
					obj.Put(p.Name, ToValue(p.Value));
				}
				return obj;
			case JsonValueKind.Array:
				JsonArray arr = new JsonArray();
				foreach (JsonElement v in e.EnumerateArray()) {
					arr.Add(ToValue(v));
				}
				return arr;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				return e.TryGetInt64(out l) ? (object) l : e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
