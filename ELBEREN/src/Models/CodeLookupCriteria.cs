/*
 * Builds search patterns for the four code-lookup fields, turning each non-blank input into a
 * contains-style SQL LIKE pattern when the object is constructed.
 */
namespace ELBEREN.Models
{
    public class CodeLookupCriteria
    {
        public string Field1Like { get; set; }

        public string Field2Like { get; set; }

        public string Field3Like { get; set; }

        public string Field4Like { get; set; }

        /// <summary>
        /// Each argument passes through AppendLikeCharacters once; the public setters let a caller
        /// later store a raw value that skips this step.
        /// </summary>
        public CodeLookupCriteria(string field1Like,
                                  string field2Like,
                                  string field3Like,
                                  string field4Like)
        {
            Field1Like = AppendLikeCharacters(field1Like);
            Field2Like = AppendLikeCharacters(field2Like);
            Field3Like = AppendLikeCharacters(field3Like);
            Field4Like = AppendLikeCharacters(field4Like);
        }

        /// <summary>
        /// Wraps non-blank input in % on both sides, so "AB" becomes "%AB%" and matches any value
        /// containing AB; null, empty or whitespace-only input returns an empty string, not null.
        /// Surrounding spaces are kept, so " AB" gives "% AB%".
        /// </summary>
        private string AppendLikeCharacters(string str)
        {
            if (!string.IsNullOrWhiteSpace(str))
                return "%" + str + "%";

            return string.Empty;
        }
    }
}
