/*
 * Every public call goes through SendAsync, which builds the absolute URL, adds the headers and
 * sends on one shared HttpClient. Calls that return data then pass the response to ReadAsync,
 * which turns a successful reply into T with Json.NET. The calls differ only in method, body, base
 * address and whether a second attempt is allowed; every GET passes autoRetry false and so is
 * tried once. The status and compatibility checks pass their own base address, so they can test an
 * address before it is stored.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ELBEREN.Models;
using Newtonsoft.Json;

namespace ELBEREN.Services
{
    /// <summary>
    /// Calls the booking server: relative "/api/..." URLs on Shared.Instance.ApiUrl, bodies and
    /// replies in JSON, the company key with every request. A failed call gives the default of
    /// its result (null, false); where autoRetry is set it is tried once more first.
    /// </summary>
    public class ApiHelper : IApiHelper
    {
        /// <summary>
        /// One static client serves every instance and call; a request running past 30 seconds
        /// throws, and SendAsync catches that like any other failure.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public async Task<T> GetJsonAsync<T>(string resourceUrl)
        {
            return await ReadAsync<T>(await SendAsync(HttpMethod.Get, resourceUrl, null, false).ConfigureAwait(false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Gives the raw response, or null when no address is set or the server cannot be reached;
        /// the caller checks the status and reads the body.
        /// </summary>
        public Task<HttpResponseMessage> GetSteamAsync(string resourceUrl)
        {
            return SendAsync(HttpMethod.Get, resourceUrl, null, false);
        }

        public async Task<bool> PostHttpAsync(string postUrl, HttpContent payload, bool autoRetry = true)
        {
            // The null-conditional and == true turn a missing response into false.
            return (await SendAsync(HttpMethod.Post, postUrl, payload, autoRetry).ConfigureAwait(false))?.IsSuccessStatusCode == true;
        }

        public async Task<R> PostHttpAsync<R>(string postUrl, HttpContent payload, bool autoRetry = true)
        {
            return await ReadAsync<R>(await SendAsync(HttpMethod.Post, postUrl, payload, autoRetry).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public Task<R> PostJsonAsync<T, R>(string postUrl, T payload)
        {
            // A null userName means no UserName header is added; autoRetry takes its default of
            // true.
            return PostJsonAsync<T, R>(postUrl, payload, null);
        }

        public async Task<R> PostJsonAsync<T, R>(string postUrl, T payload, string userName, bool autoRetry = true)
        {
            var response = await SendAsync(HttpMethod.Post, postUrl, Json(payload), autoRetry, userName: userName).ConfigureAwait(false);
            return await ReadAsync<R>(response).ConfigureAwait(false);
        }

        public async Task<bool> PostJsonAsync<T>(string postUrl, T payload)
        {
            return (await SendAsync(HttpMethod.Post, postUrl, Json(payload), true).ConfigureAwait(false))?.IsSuccessStatusCode == true;
        }

        public Task<R> PostExceptionAsync<R>(string errorMessage, string contextMessage, string stackTrace)
        {
            // The anonymous object serialises with the property names ErrorMessage, ContextMessage
            // and StackTrace.
            return PostJsonAsync<object, R>("/api/Exception", new { ErrorMessage = errorMessage, ContextMessage = contextMessage, StackTrace = stackTrace });
        }

        public async Task<Models.Version> ValidateApiBaseUrlAndCompatibility(string url, string AppName, string AppVersion)
        {
            // Both values are escaped and a null becomes empty, e.g. AppName "My App" is sent as
            // "My%20App".
            var query = $"/api/Compatibility?appName={Uri.EscapeDataString(AppName ?? "")}&appVersion={Uri.EscapeDataString(AppVersion ?? "")}";
            return await ReadAsync<Models.Version>(await SendAsync(HttpMethod.Get, query, null, false, url).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public async Task<bool> CheckServerStatus(string BaseURL)
        {
            return (await SendAsync(HttpMethod.Get, "/api/Status", null, false, BaseURL).ConfigureAwait(false))?.IsSuccessStatusCode == true;
        }

        public Task WriteLog(string logMethod, string logContent)
        {
            // Writes only to debug output; nothing is sent to the server.
            System.Diagnostics.Debug.WriteLine($"{logMethod}: {logContent}");
            return Task.CompletedTask;
        }

        public async Task<T> GetWebAppVersion<T>(string BaseURL)
        {
            return await ReadAsync<T>(await SendAsync(HttpMethod.Get, "/api/Version", null, false, BaseURL).ConfigureAwait(false)).ConfigureAwait(false);
        }

        private static StringContent Json<T>(T payload)
        {
            return new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Sends the request to the given address, or to the stored one when it is empty. Gives
        /// null when the server cannot be reached; a refused request is tried once more when
        /// autoRetry is set.
        /// </summary>
        private static async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent content, bool autoRetry, string baseUrl = null, string userName = null)
        {
            // A blank explicit address falls back to the stored one, and when both are blank the
            // call gives null, which callers read as failure.
            if (string.IsNullOrWhiteSpace(baseUrl))
                baseUrl = Shared.Instance.ApiUrl;
            if (string.IsNullOrWhiteSpace(baseUrl))
                return null;
            // The body is buffered once before the first attempt so the same content can be read
            // again by a second request.
            if (autoRetry && content != null)
                await content.LoadIntoBufferAsync().ConfigureAwait(false);
            // The loop ends only by a return: at most two attempts with autoRetry, one without.
            for (int attempt = 0; ; attempt++)
            {
                var request = new HttpRequestMessage(method, baseUrl.TrimEnd('/') + "/" + url.TrimStart('/')) { Content = content };
                request.Headers.Add("CompanyKey", Shared.Instance.CompanyKey ?? "");
                if (!string.IsNullOrEmpty(userName))
                    request.Headers.Add("UserName", userName);
                HttpResponseMessage response = null;
                try
                {
                    response = await client.SendAsync(request).ConfigureAwait(false);
                }
                catch (Exception) when (attempt == 0 && autoRetry)
                {
                }
                catch (Exception)
                {
                    return null;
                }
                // With autoRetry, a first failure status loops once more and the second response
                // is returned whatever its status; a first exception is swallowed, and a second
                // one gives null.
                if (response != null && (response.IsSuccessStatusCode || !autoRetry || attempt > 0))
                    return response;
            }
        }

        private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            // A failure status gives the default without reading the body.
            if (response == null || !response.IsSuccessStatusCode)
                return default;
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                // A body that does not fit T throws JsonException, caught below and given as the
                // default.
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}
