/*
 * Holds five search patterns for client-matter lookups, one per field. Unlike CodeLookupCriteria,
 * the constructor stores each argument exactly as given, so any wildcard characters must already
 * be in the strings the caller passes.
 */
namespace ELBEREN.Models
{
    public class ClientMatterCriteria
    {
        public string ClientNoLike { get; set; }

        public string ClientNameLike { get; set; }

        public string MatterNoLike { get; set; }

        public string MatterNameLike { get; set; }

        public string SpareFieldLike { get; set; }

        /// <summary>
        /// Assigns the five values unchanged; null or blank arguments stay null or blank.
        /// </summary>
        public ClientMatterCriteria(string clientNoLike,
                                    string clientNameLike,
                                    string matterNoLike,
                                    string matterNameLike,
                                    string spareFieldLike)
        {
            ClientNoLike = clientNoLike;
            ClientNameLike = clientNameLike;
            MatterNoLike = matterNoLike;
            MatterNameLike = matterNameLike;
            SpareFieldLike = spareFieldLike;
        }

        private string AppendLikeCharacters(string str)
        {
            if (!string.IsNullOrWhiteSpace(str))
                return "~" + str + "%";

            return string.Empty;
        }
    }
}
