namespace ELBEREN.Models.Scan
{
    /// <summary>
    /// This starts at 1, so zero, the default value, matches no member.
    /// </summary>
    public enum ScanBarCodeBookingResponseTypeEnum
    {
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
