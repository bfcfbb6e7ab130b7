/*
 * Carries a single integer ErrorCode from a functionality check.
 */
namespace ELBEREN.Models
{
    public class DCFunctionalityCheck
    {
        public int ErrorCode { get; set; }
    }
}
