// Stand-in for the engine's web requests: real HTTP through HttpClient, finished on a later
// frame, with the status, body and error flags as the engine reports them.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Requests are sent through one shared HttpClient on a worker task. Results are read only
	/// after the operation settles, which blocks until the task and its isDone continuation finish.
	/// </summary>
	public class UploadHandler
	{
		internal byte[] payload;
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class DownloadHandler
	{
		public string text { get; internal set; }
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal Task request;

		internal override void Settle()
		{
			request.Wait();
			isDone = true;
		}
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		readonly HttpRequestMessage message;

		public UnityWebRequest(string url, string method)
		{
			message = new HttpRequestMessage(new HttpMethod(method), url);
		}

		/// <summary>Seconds; zero waits without limit.</summary>
		public int timeout { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public bool isDone { get; private set; }

		public void SetRequestHeader(string name, string value)
		{
			if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
			else message.Headers.TryAddWithoutValidation(name, value);
		}

		string contentType;

		public void Dispose() { message.Dispose(); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var operation = new UnityWebRequestAsyncOperation();
			operation.request = Task.Run(() => Send()).ContinueWith(_ => isDone = true);
			return operation;
		}

		async Task Send()
		{
			if (uploadHandler != null)
			{
				message.Content = new ByteArrayContent(uploadHandler.payload ?? new byte[0]);
				if (contentType != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
			}
			using var cancel = new CancellationTokenSource();
			if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
			try
			{
				using HttpResponseMessage response = await client.SendAsync(message, cancel.Token);
				string body = await response.Content.ReadAsStringAsync(cancel.Token);
				responseCode = (long)response.StatusCode;
				if (downloadHandler != null) downloadHandler.text = body;
				if (responseCode >= 400)
				{
					isHttpError = true;
					error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				isNetworkError = true;
				error = "Request timeout";
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}
	}
}

namespace UnityEngine
{
	/// <summary>A GET request that a coroutine waits for; error stays null on success.</summary>
	public class WWW : CustomYieldInstruction, System.IDisposable
	{
		readonly Networking.UnityWebRequest request;
		readonly Networking.UnityWebRequestAsyncOperation operation;

		public WWW(string url)
		{
			request = new Networking.UnityWebRequest(url, "GET") { downloadHandler = new Networking.DownloadHandlerBuffer() };
			operation = request.SendWebRequest();
		}

		/// <summary>
		/// The first check after a coroutine yields this blocks until the response arrives. The
		/// host's frame stalls for the whole download, where the engine keeps running frames while
		/// the request is in flight.
		/// </summary>
		public override bool keepWaiting
		{
			get
			{
				operation.Settle();
				return false;
			}
		}
		public string error { get { return request.isDone ? request.error : null; } }
		public void Dispose() { request.Dispose(); }
	}
}
