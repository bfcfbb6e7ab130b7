using System.Net.Http;
using System.Threading.Tasks;

namespace ELBEREN.Services
{
    /// <summary>
    /// Wraps the calls to the booking server. URLs are passed as strings, and replies are
    /// deserialized into the requested type.
    /// </summary>
    public interface IApiHelper
    {
        /// <summary>
        /// Used to perform HTTP GET operation asynchronous and converts result to required type. 
        /// </summary>
        /// <param name="resourceUrl"></param>
        /// <returns>An async task type CAST ToACT</returns>
        Task<T> GetJsonAsync<T>(string resourceUrl);

        /// <summary>
        /// To stream PDF from API instead of Get Json(slow)
        /// </summary>
        /// <param name="resourceUrl"></param>
        /// <returns></returns>
        Task<HttpResponseMessage> GetSteamAsync(string resourceUrl);

        /// <summary>
        /// Used to perform HTTP POST (data) operation asynchronous. 
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="payload"></param>
        /// <param name="autoRetry"></param>
        /// <returns>An async task type CAST ToACT</returns>
        Task<bool> PostHttpAsync(string postUrl, HttpContent payload, bool autoRetry = true);

        /// <summary>
        /// Used to perform HTTP POST (data) operation asynchronous and converts result to required type. 
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="payload"></param>
        /// <param name="autoRetry"></param>
        /// <returns>An async task type CAST ToACT</returns>
        Task<R> PostHttpAsync<R>(string postUrl, HttpContent payload, bool autoRetry = true);


        /// <summary>
        /// Used to perform HTTP POST (data) operation with JSON object asynchronous and converts result to required type. 
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="payload"></param>
        /// <returns>An async task type CAST ToACT</returns>
        Task<R> PostJsonAsync<T, R>(string postUrl, T payload);

        /// <summary>
        /// Unlike the two-argument overload, this one also sends a user name and can turn retrying
        /// off.
        /// </summary>
        Task<R> PostJsonAsync<T, R>(string postUrl, T payload, string userName, bool autoRetry = true);

        /// <summary>
        /// Posts JSON and returns only a success flag, with no reply body.
        /// </summary>
        Task<bool> PostJsonAsync<T>(string postUrl, T payload);

        /// <summary>
        /// Sends an error's message, context and stack trace to the server. R is the type of its
        /// reply.
        /// </summary>
        Task<R> PostExceptionAsync<R>(string errorMessage, string contextMessage, string stackTrace);

        /// <summary>
        /// Validates the base URL and checking whether the API server is ELBEREN api or not.
        /// </summary>
        /// <param name="url">provided API URL</param>
        /// <returns>the API version</returns>
        Task<ELBEREN.Models.Version> ValidateApiBaseUrlAndCompatibility(string url, string AppName, string AppVersion);
        Task<bool> CheckServerStatus(string BaseURL);

        /// <summary>
        /// The returned task carries no result, so a failed write is not reported back as a value.
        /// </summary>
        Task WriteLog(string logMethod, string logContent);

        Task<T> GetWebAppVersion<T>(string BaseURL);
    }
}
