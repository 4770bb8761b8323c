using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Belviro.Network
{
	/// <summary>
	/// Calls to the game's servers: synchronous HTTP with JSON bodies, made from a worker thread. A failed call throws.
	/// </summary>
	public static class RESTfulApi
	{
		public static TResponse GetItem<TResponse, TRequest>(HttpVerb verb, string url, TRequest body, RequestDetails details)
		{
			var request = new HttpRequestMessage(new HttpMethod(verb.ToString()), url)
			{
				Content = new StringContent(JSONSerialiserAlternative.AsString(body), Encoding.UTF8, "application/json"),
			};
			return Send<TResponse>(request, details);
		}

		public static T GetItem<T>(string url, RequestDetails details)
		{
			return Send<T>(new HttpRequestMessage(HttpMethod.Get, url), details);
		}

		/// <summary>
		/// Each call gets its own handler and client, disposed with it, so these settings touch
		/// only this request.
		/// </summary>
		private static T Send<T>(HttpRequestMessage request, RequestDetails details)
		{
			var handler = new HttpClientHandler();
			if (details.Compress)
			{
				handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}
			if (details.ValidateServerCertificate == ValidateServerCertificate.Check)
			{
				// Left unset, the handler keeps its default protocols.
				handler.SslProtocols = details.SslProtocol;
			}
			if (details.Headers != null)
			{
				foreach (var header in details.Headers)
				{
					// Headers of the body (content-type) belong to the body, and a GET has none.
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}

			// Send is synchronous and blocks the calling thread until the response arrives.
			using (var client = new HttpClient(handler))
			using (HttpResponseMessage response = client.Send(request))
			{
				// A status outside 200-299 throws HttpRequestException before the body is read.
				response.EnsureSuccessStatusCode();
				using (var reader = new StreamReader(response.Content.ReadAsStream()))
				{
					return JSONSerialiserAlternative.Parse<T>(reader.ReadToEnd());
				}
			}
		}
	}
}
