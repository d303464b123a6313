// Stand-in for Unity's engine: WWW. Only file:// and loopback http(s) URLs are fetched (never an outside
// address); the download finishes inside the constructor, so `yield return www` resumes with it done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		private readonly byte[] data = new byte[0];

		public string error { get; private set; }
		public bool isDone { get { return true; } }

		public WWW(string url)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
					data = File.ReadAllBytes(uri.LocalPath);
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
					data = client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
				else
					error = "only file:// and loopback URLs are reachable here: " + url;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public byte[] bytes { get { return data; } }

		public string text { get { return Encoding.UTF8.GetString(data); } }

		// Nothing native is held here.
		public void Dispose() { }

		// A new texture holding the downloaded PNG (2x2 and blank if it is not one).
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(data);
				return t;
			}
		}
	}
}
