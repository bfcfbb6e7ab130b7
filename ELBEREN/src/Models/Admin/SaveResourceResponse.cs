/*
 * Two plain data shapes: a saved resource's id with its scan code, and a resource id paired with
 * its name.
 */
namespace ELBEREN.Models.Admin
{
    public class SaveResourceResponse
    {
        public string ResourceId { get; set; }
        public string ScanCode { get; set; }
    }
    public class SearchResource
    {
        public string ResourceId { get; set; }
        public string Name { get; set; }
    }
}
