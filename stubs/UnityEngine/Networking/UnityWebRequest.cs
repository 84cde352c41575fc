// Stand-in for the Unity engine: UnityWebRequest, DownloadHandler(Buffer) and WWWForm, real HTTP on a background task.
// UNITY_HOSTS ("name=ip:port,name=ip:port") sends a request whose host is a listed name to that address of this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		/// <summary>The body received, once the request is done.</summary>
		internal Func<byte[]> received;
		public string text
		{
			get
			{
				byte[] body = received != null ? received() : null;
				return body == null ? string.Empty : System.Text.Encoding.UTF8.GetString(body);
			}
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false });

		class Result { public long code; public string error; public byte[] body; }

		public string url;
		public string method = "GET";
		public bool useHttpContinue = true;
		public DownloadHandler downloadHandler;
		HttpContent upload;
		Task<Result> task;

		public UnityWebRequest(string url) { this.url = url; }

		/// <summary>A POST of the form's fields (url-encoded), answered into a buffer.</summary>
		public static UnityWebRequest Post(string url, WWWForm formData)
		{
			return new UnityWebRequest(url) { method = "POST", upload = new FormUrlEncodedContent(formData.fields), downloadHandler = new DownloadHandlerBuffer() };
		}

		const int Patience = 3000;

		/// <summary>Starts the request; the operation is done when the answer (or the failure) is in.</summary>
		public AsyncOperation Send()
		{
			AsyncOperation op = new AsyncOperation();
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), MapHost(url)) { Content = upload };
			request.Headers.ExpectContinue = useHttpContinue && upload != null;
			task = Run(request);
			if (downloadHandler != null) downloadHandler.received = () => Done != null ? Done.body : null;
			// Simulated frames run faster than the wall clock: a local answer is waited for, so it comes in the next frame.
			if (task.Wait(Patience)) op.isDone = true;
			else task.ContinueWith(t => op.isDone = true);
			return op;
		}

		static async Task<Result> Run(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await http.SendAsync(request))
					return new Result { code = (long)response.StatusCode, body = await response.Content.ReadAsByteArrayAsync() };
			}
			catch (Exception e) { return new Result { error = (e.InnerException ?? e).Message }; }
		}

		/// <summary>The url with its host and port replaced when UNITY_HOSTS maps its host name.</summary>
		static Uri MapHost(string url)
		{
			UriBuilder uri = new UriBuilder(url);
			foreach (string entry in (Environment.GetEnvironmentVariable("UNITY_HOSTS") ?? "").Split(','))
			{
				string[] pair = entry.Split('=');
				if (pair.Length != 2 || !string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
				string[] address = pair[1].Trim().Split(':');
				uri.Host = address[0];
				if (address.Length > 1) uri.Port = int.Parse(address[1]);
			}
			return uri.Uri;
		}

		Result Done { get { return task != null && task.IsCompleted ? task.Result : null; } }
		/// <summary>A system error: no answer came (the host could not be found or reached).</summary>
		public bool isError { get { return Done != null && Done.error != null; } }
		public string error { get { return Done != null ? Done.error : null; } }
		public long responseCode { get { return Done != null ? Done.code : 0; } }

		public void Dispose() { if (upload != null) upload.Dispose(); }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}
}
