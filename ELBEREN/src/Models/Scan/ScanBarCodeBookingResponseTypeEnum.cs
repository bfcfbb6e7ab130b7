namespace ELBEREN.Models.Scan
{
    /// <summary>
    /// Blank is zero, the default value: a reply that names no outcome.
    /// </summary>
    public enum ScanBarCodeBookingResponseTypeEnum
    {
        Blank = 0,
        ResourceNotFound = 1,
        BookingFound = 2,
        BookingFoundForOtherUser = 3,
        BookingNotFound = 4,
        AlreadyCheckedinReadyForCheckout = 5,
        BookingFoundCheckInNotAllowed = 6,
        BookingFoundChecOutNotAllowed = 7,
        ResourceFoundButRoleResourceGroupSecurityNotAllowed = 8,
        ResourceNotActive = 9
    }
}
