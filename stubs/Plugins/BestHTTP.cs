// Stand-in for the BestHTTP plug-in (the part src/ calls): real HTTP through HttpClient, completion callbacks delivered on the frame loop as the plug-in does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public static class HTTPManager
	{
		internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		/// <summary>
		/// Setting this only stores the value in this stub; in BestHTTP it makes new requests use
		/// the plug-in's own TLS client instead of the platform's.
		/// </summary>
		public static bool UseAlternateSSLDefaultValue { get; set; }
	}

	public sealed class HTTPRequest
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly OnRequestFinishedDelegate callback;
		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			this.callback = callback;
		}

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		/// <summary>Sends on a worker thread; the callback runs on the frame loop (a null response when the connection failed).</summary>
		public HTTPRequest Send()
		{
			HTTPUpdateDelegator.Ensure();
			var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
			if (MethodType == HTTPMethods.Post) message.Content = new FormUrlEncodedContent(fields);
			HTTPManager.Client.SendAsync(message).ContinueWith(t =>
			{
				HTTPResponse response = null;
				if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				{
					var r = t.Result;
					var headers = new Dictionary<string, List<string>>();
					foreach (var h in r.Headers.Concat(r.Content.Headers))
						headers[h.Key.ToLowerInvariant()] = h.Value.ToList();
					response = new HTTPResponse((int)r.StatusCode, r.ReasonPhrase ?? "", headers, r.Content.ReadAsByteArrayAsync().Result);
				}
				HTTPUpdateDelegator.Complete(() => callback?.Invoke(this, response));
			});
			return this;
		}
	}

	public sealed class HTTPResponse
	{
		readonly byte[] data;
		internal HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Headers = headers;
			this.data = data;
		}
		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public Dictionary<string, List<string>> Headers { get; private set; }
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; } }
		public string DataAsText { get { return System.Text.Encoding.UTF8.GetString(data); } }
		/// <summary>No image decoding here: a blank texture.</summary>
		public Texture2D DataAsTexture2D { get { return new Texture2D(4, 4); } }
	}

	/// <summary>Runs finished requests' callbacks in Update, on the frame loop.</summary>
	public sealed class HTTPUpdateDelegator : MonoBehaviour
	{
		static HTTPUpdateDelegator instance;
		static readonly Queue<Action> done = new Queue<Action>();

		internal static void Ensure()
		{
			if (instance != null) return;
			var go = new GameObject("HTTP Update Delegator");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<HTTPUpdateDelegator>();
		}
		internal static void Complete(Action a) { lock (done) done.Enqueue(a); }

		void Update()
		{
			while (true)
			{
				Action a;
				lock (done) { if (done.Count == 0) return; a = done.Dequeue(); }
				a();
			}
		}
	}
}

namespace BestHTTP.Authentication
{
	public enum AuthenticationTypes { Unknown, Basic, Digest }
}
