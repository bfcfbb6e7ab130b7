namespace ELBEREN.Contracts
{
    /// <summary>
    /// This takes no value. The agent string is chosen inside the implementation.
    /// </summary>
    public interface IUserAgentService
    {
        /// <summary>
        /// To set the user agent for webview maps
        /// </summary>
        /// <returns>void</returns>
        void SetUserAgent();
    }
}
