/*
 * Role of a meeting attendee, from an optional or required person to a room.
 */
namespace ELBEREN.Models.ExchangeResource
{
    public enum MeetingAttendeeTypeEnum
    {
        None = 0,
        Optional = 1,
        Organizer = 2,
        Required = 3,
        Resource = 4,
        Room = 5
    }
}
