// Stands in for UnityEngine.WWW: a real HTTP GET with HttpClient; a coroutine yielding it waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		internal static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> load;
		AssetBundle bundle;
		Texture2D tex;

		public WWW(string url) : this(Get(url)) { }
		WWW(Task<byte[]> load)
		{
			this.load = load;
			PlayerContext.Instance.OperationStarted();
			load.ContinueWith(t => PlayerContext.Instance.OperationCompleted());
		}

		static async Task<byte[]> Get(string url)
		{
			using (HttpResponseMessage res = await client.GetAsync(url))
			{
				if (!res.IsSuccessStatusCode) throw new HttpRequestException((int)res.StatusCode + " " + res.ReasonPhrase);
				return await res.Content.ReadAsByteArrayAsync();
			}
		}

		// The cache is a folder under Application.persistentDataPath, one file per URL and version.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Path.Combine(Application.persistentDataPath, "Cache", Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);
			return new WWW(Cached(url, file));
		}

		static async Task<byte[]> Cached(string url, string file)
		{
			if (File.Exists(file)) return File.ReadAllBytes(file);
			byte[] data = await Get(url);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
			return data;
		}

		public override bool keepWaiting { get { return !load.IsCompleted; } }
		public bool isDone { get { return load.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1 here, whereas Unity reports partial progress while downloading.
		/// </summary>
		public float progress { get { return load.IsCompleted ? 1f : 0f; } }
		public string error { get { return load.IsFaulted ? load.Exception.GetBaseException().Message : load.IsCanceled ? "Request timeout" : null; } }
		byte[] bytes { get { return load.IsCompletedSuccessfully ? load.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return bundle ?? (bundle = new AssetBundle(text)); } }

		// The size of a PNG image; pixels are not decoded. Other data gives Unity's 8x8 placeholder.
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				// JPEG data also gets the 8x8 placeholder here, whereas Unity decodes it.
				if (tex == null) tex = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'
					? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23])
					: new Texture2D(8, 8);
				return tex;
			}
		}

		/// <summary>
		/// Does nothing here, whereas Unity's Dispose aborts a running request.
		/// </summary>
		public void Dispose() { }
	}
}
