// Stand-in for Unity's WWW: real HTTP (HttpClient) and file:// reads; asset bundles are what the host registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		static readonly List<Task> pending = new List<Task>();

		readonly string requestUrl;
		volatile bool done;
		byte[] data;
		string errorText;
		AssetBundle bundle;
		Texture2D tex;
		readonly int startFrame = Time.frameCount;

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			requestUrl = url;
			Task task = Task.Run(() => Fetch(form));
			lock (pending)
				pending.Add(task);
		}

		void Fetch(WWWForm form)
		{
			try
			{
				if (requestUrl.StartsWith("file://"))
					ReadFile(Uri.UnescapeDataString(requestUrl.Substring(7)));
				else
				{
					HttpResponseMessage reply = form == null
						? client.GetAsync(requestUrl).Result
						: client.PostAsync(requestUrl, form.Content()).Result;
					data = reply.Content.ReadAsByteArrayAsync().Result;
					if (!reply.IsSuccessStatusCode)
						errorText = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				Exception inner = e is AggregateException && e.InnerException != null ? e.InnerException : e;
				errorText = inner.Message;
				data = new byte[0];
			}
			done = true;
		}

		void ReadFile(string path)
		{
			string fileName = Path.GetFileName(path);
			Object main;
			if (Engine.bundles.TryGetValue(fileName, out main))
				bundle = AssetBundle.Load(fileName, main);
			if (File.Exists(path))
				data = File.ReadAllBytes(path);
			else if (main != null && bundle == null)
			{
				errorText = "The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.";
				data = new byte[0];
			}
			else if (bundle == null)
			{
				errorText = "Couldn't open file " + path;
				data = new byte[0];
			}
			else
				data = new byte[0];
		}

		/// <summary>The frame loop waits for requests in flight, so a reply is in by the next frame and runs repeat.</summary>
		internal static void WaitForPending()
		{
			Task[] tasks;
			lock (pending)
			{
				tasks = pending.ToArray();
				pending.Clear();
			}
			try
			{
				Task.WaitAll(tasks, TimeSpan.FromSeconds(30));
			}
			catch (AggregateException)
			{
			}
		}

		public string url { get { return requestUrl; } }
		/// <summary>As in Unity, never done in the frame the request was made.</summary>
		public bool isDone { get { return done && Time.frameCount > startFrame; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports partial progress while a download is under way.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? errorText : null; } }
		public byte[] bytes { get { return done ? data : null; } }
		public string text { get { return done && data != null ? Encoding.UTF8.GetString(data) : string.Empty; } }
		public AssetBundle assetBundle { get { return done ? bundle : null; } }

		public Texture2D texture
		{
			get
			{
				// Built once and then cached; Unity's texture property makes a new Texture2D on
				// each read.
				if (tex == null && done)
				{
					tex = new Texture2D(2, 2);
					tex.LoadImage(data);
				}
				return tex;
			}
		}

		/// <summary>
		/// Empty here; Unity's Dispose aborts a download that is still in progress.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
