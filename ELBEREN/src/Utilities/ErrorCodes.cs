namespace ELBEREN.Utilities
{
    /// <summary>
    /// Codes the booking server answers a booking change with; zero is success.
    /// </summary>
    public enum ErrorCodes
    {
        RecordCreated = 0,
        Success = 0,
        Duplicate_Request = 6,
        OutDatedbooking = 7
    }

    public enum BookingErrors
    {
        /// <summary>
        /// The change would take the user's digital coupons past their balance.
        /// </summary>
        DIGITAL_COUPON_BOOKING = 2
    }

    /// <summary>
    /// What a user's favourite is.
    /// </summary>
    public enum UserFavouritesType
    {
        Resources = 4
    }
}
