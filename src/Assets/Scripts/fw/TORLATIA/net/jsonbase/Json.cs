using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace TORLATIA.Net.JsonBase {
	public abstract class Json {
		public static Json Parse(string str) {
			return JsonParser.Parse(str);
		}

		public string ToJsonString() {
			return Write(false);
		}

		public string ToJsonStringPretty() {
			return Write(true);
		}

		public override string ToString() {
			return ToJsonString();
		}

		internal abstract void WriteTo(Utf8JsonWriter w);

		private string Write(bool pretty) {
			MemoryStream os = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(os, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
				WriteTo(w);
			}
			return Encoding.UTF8.GetString(os.ToArray());
		}

		internal static void WriteValue(Utf8JsonWriter w, object v) {
			switch (v) {
			case null: w.WriteNullValue(); break;
			case Json j: j.WriteTo(w); break;
			case bool b: w.WriteBooleanValue(b); break;
			case int i: w.WriteNumberValue(i); break;
			case long l: w.WriteNumberValue(l); break;
			case float f: w.WriteNumberValue(f); break;
			case double d: w.WriteNumberValue(d); break;
			default: w.WriteStringValue(ToStr(v)); break;
			}
		}

		// values are read leniently: a number stored as a string reads as a number, and the other way round.
		internal static string ToStr(object v) {
			if (v == null) {
				return null;
			}
			if (v is bool) {
				return (bool)v ? "true" : "false";
			}
			return v is Json ? ((Json)v).ToJsonString() : Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		internal static double ToNum(object v) {
			string s = v as string;
			if (s != null) {
				return s.Length == 0 ? 0 : double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return v is bool ? ((bool)v ? 1 : 0) : Convert.ToDouble(v, CultureInfo.InvariantCulture);
		}

		internal static bool ToBool(object v) {
			bool b;
			if (v is string && bool.TryParse((string)v, out b)) {
				return b;
			}
			return v is bool ? (bool)v : ToNum(v) != 0;
		}
	}
}
