/*
 * Result codes for a check-in or check-out request; zero means no error, and each other value
 * names why the request failed.
 */
namespace ELBEREN.Models.Scan
{
    public enum CheckInCheckOutResponseTypeEnum
    {
        NoError = 0,
        GenericError = 1,
        BookingItemNotFound = 2,
        AppUserNotFound = 3,
        DependentBooking = 4,
        AddOnBookingItem = 5,
        FutureBooking = 6,
        BookingLocked = 7,
        CanNotCheckOutBookingBeforeCheckIn = 8,
        BookingAlreadyCheckedIn = 9,
        BookingAlreadyCheckedOut = 10,
        BookingAlreadyNoShow = 11,
        NoShowStatusNotConfigured = 12
    }
}
