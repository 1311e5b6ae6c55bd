// Stands in for UnityEngine.Networking's UnityWebRequest, UploadHandlerRaw and DownloadHandlerBuffer: a real HTTP request with HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UploadHandlerRaw
	{
		internal readonly byte[] data;
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	// The game reads nothing from it.
	public class DownloadHandlerBuffer
	{
	}

	public class UnityWebRequest : IDisposable
	{
		readonly string url, method;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public UploadHandlerRaw uploadHandler { get; set; }
		public DownloadHandlerBuffer downloadHandler { get; set; }
		public long responseCode { get; private set; }

		public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		// The operation is done when the response has come or the request has failed.
		public AsyncOperation Send()
		{
			AsyncOperation op = new AsyncOperation();
			PlayerContext.Instance.OperationStarted();
			Run().ContinueWith(t => { op.progress = 1f; op.isDone = true; PlayerContext.Instance.OperationCompleted(); });
			return op;
		}

		async Task Run()
		{
			HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), url);
			if (uploadHandler != null) msg.Content = new ByteArrayContent(uploadHandler.data);
			foreach (KeyValuePair<string, string> h in headers)
				if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
			// Only the status code is kept; the body never reaches downloadHandler, unlike Unity,
			// whose DownloadHandlerBuffer holds it.
			using (HttpResponseMessage res = await WWW.client.SendAsync(msg)) responseCode = (long)res.StatusCode;
		}

		// Nothing native is held: the response is released as it comes.
		public void Dispose() { }
	}
}
