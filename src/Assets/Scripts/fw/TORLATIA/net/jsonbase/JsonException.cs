/*
 * Exception for JSON errors, holding a message and optionally an inner cause.
 */
using System;

namespace TORLATIA.Net.JsonBase {
	public class JsonException : Exception {
		public JsonException(string msg) : base(msg) {
		}

		public JsonException(string msg, Exception e) : base(msg, e) {
		}
	}
}
