namespace ELBEREN.Models
{
    /// <summary>
    /// Asks /api/Setting for the settings named in Keys.
    /// </summary>
    public class AppSettingsGetRequest<T>
    {
        public AppSettingsGetRequest(T keys)
        {
            Keys = keys;
        }

        public T Keys { get; }
    }
}
