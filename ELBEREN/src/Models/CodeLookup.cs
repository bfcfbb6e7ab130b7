/*
 * One code-lookup entry with a numeric id and four generic text fields.
 */
namespace ELBEREN.Models
{
    public class CodeLookup
    {
        public int Id { get; set; }

        public string Field1 { get; set; }

        public string Field2 { get; set; }

        public string Field3 { get; set; }

        public string Field4 { get; set; }
    }
}
