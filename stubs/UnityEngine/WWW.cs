// Stand-in for the Unity engine (UnityEngine): WWW, real HTTP through HttpClient (GET, or POST when post data is given).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW
	{
		/// <summary>
		/// A request that takes longer than 30 seconds ends with an error in this stub, while
		/// Unity's WWW sets no timeout of its own.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task exchange;
		byte[] responseBytes = new byte[0];
		string responseError;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			}
			catch (Exception e)
			{
				responseError = e.Message;
				exchange = Task.CompletedTask;
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(header.Key);
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
					else
						request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			exchange = Exchange(request);
		}

		async Task Exchange(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					responseBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						responseError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				responseError = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		// Waits for the answer: a coroutine yielding this WWW resumes once it is here.
		internal void WaitDone()
		{
			try
			{
				exchange.Wait();
			}
			catch (AggregateException)
			{
			}
		}

		public string error
		{
			get
			{
				WaitDone();
				return responseError;
			}
		}

		public byte[] bytes
		{
			get
			{
				WaitDone();
				return responseBytes;
			}
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		// Pictures are not decoded here: a blank texture.
		public Texture2D texture
		{
			get
			{
				WaitDone();
				return new Texture2D();
			}
		}
	}
}
