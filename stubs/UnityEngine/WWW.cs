// Part of a plain stand-in of the Unity engine: WWW, a real HTTP GET (or file:// read) in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Downloads a URL in the background: http and https with a GET (10 second timeout), file://
	/// from disk. A coroutine that yields it waits until <see cref="isDone"/>. <see cref="error"/> is
	/// null on success, else the failure (an HTTP status error reads e.g. "404 Not Found").
	/// </summary>
	public class WWW : CustomYieldInstruction
	{
		private static readonly HttpClient mClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		private readonly string mUrl;
		private volatile bool mDone;
		private string mError;
		private byte[] mBytes = new byte[0];

		public WWW(string url)
		{
			mUrl = url;
			Task.Run(() => Fetch());
		}

		public bool isDone { get { return mDone; } }
		/// <summary>0 until done, then 1 (no partial progress is reported).</summary>
		public float progress { get { return mDone ? 1f : 0f; } }
		public string error { get { return mDone ? mError : null; } }
		/// <summary>The body; empty until done.</summary>
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		/// <summary>The body read as UTF-8 (a leading byte order mark dropped).</summary>
		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public override bool keepWaiting { get { return !mDone; } }

		private async Task Fetch()
		{
			try
			{
				Uri uri = new Uri(mUrl);
				if (uri.IsFile)
				{
					mBytes = File.ReadAllBytes(uri.LocalPath);
				}
				else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				{
					using (HttpResponseMessage response = await mClient.GetAsync(uri))
					{
						mBytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							mError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				else
				{
					mError = "Unsupported URL: " + mUrl;
				}
			}
			catch (Exception e)
			{
				mError = e is TaskCanceledException ? "Request timed out" : e.Message;
			}
			mDone = true;
		}
	}
}
