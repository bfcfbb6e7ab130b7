/*
 * Holds a check-in or check-out outcome: a message plus an enum result code.
 */
namespace ELBEREN.Models.Scan
{
    public class CheckInCheckOutResponse
    {
        public string Message { get; set; }
        public CheckInCheckOutResponseTypeEnum ErrorCode { get; set; }
    }
}
