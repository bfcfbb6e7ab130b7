namespace ELBEREN.Utilities
{
    /// <summary>
    /// Keys the app stores its own values under.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The Application.Properties key of the company key given with the server address.
        /// </summary>
        public const string CompanyKeyProperty = "CompanyKey";
    }
}
