/*
 * Sends one request to the hub and returns the response body as text. ContentApi and UserApi build
 * the full URL, pass the bearer token and an optional JSON body, and parse the returned string
 * themselves. A transport failure and a non-success status both come out as
 * MxHubConnectionException.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Common.Exceptions;

namespace Belrinor.Hub.Sdk.Api
{
    /// <summary>
    /// One request to the hub web service; network failures and error answers become
    /// MxHubConnectionException.
    /// </summary>
    internal static class HubHttp
    {
        /// <summary>
        /// One client is shared by every request of the process.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static async Task<string> Send(HttpMethod method, string url, string token, string jsonBody = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new HttpRequestMessage(method, url);
            // A null token sends no Authorization header, which is how Login calls it.
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (jsonBody != null)
                request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request, cancellationToken);
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is wrapped, so a cancellation from the token
                // propagates as thrown.
                throw new MxHubConnectionException("Hub not reachable: " + url, ex);
            }

            // The body is read before the status check so the error text goes into the message,
            // e.g. "Hub answered 404 for DELETE …/api/content/7: …".
            var text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new MxHubConnectionException("Hub answered " + (int)response.StatusCode + " for " + method + " " + url + ": " + text);
            return text;
        }
    }
}
