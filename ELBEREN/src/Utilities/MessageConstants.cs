/*
 * Exposes localized user-facing message strings as static read-only properties, each of which
 * reads one entry of Resources.Language every time it is accessed instead of keeping a copy.
 * Because nothing is cached here, a caller always gets whatever Resources.Language returns at the
 * moment of the read. Each property maps by hand to one resource key, usually the property name
 * with its underscores removed, though several keys are named differently. Only
 * BookingUpdationMessage changes the text it reads, upper-casing it on each access.
 */
using System;

namespace ELBEREN.Utilities

{
    /// <summary>
    /// The class has no fields or instance members, so it needs no instance; every value is
    /// produced on demand by a static getter.
    /// </summary>
    public class MessageConstants
    {
        /// <summary>
        /// Conflict_Alert_Heading reading ConflictAlertHeading shows the usual rule here: drop the
        /// underscores from the property name to get the resource key.
        /// </summary>
        public static string Alert_Heading => Resources.Language.AlertHeading;

        public static string Conflict_Alert_Heading => Resources.Language.ConflictAlertHeading;

        public static string Error_Heading => Resources.Language.ErrorHeading;

        public static string Info_Heading => Resources.Language.InfoHeading;

        /// <summary>
        /// The property-to-key mapping exists only in these hand-written lines, so renaming a
        /// resource key means editing the matching getter here.
        /// </summary>
        public static string Alert_Ok => Resources.Language.AlertOk;

        public static string Alert_Cancel => Resources.Language.AlertCancel;

        public static string Alert_Continue => Resources.Language.AlertContinue;

        /// <summary>
        /// Alert_CancelAll breaks the naming rule: it reads the CancelAll key, which has no Alert
        /// prefix.
        /// </summary>
        public static string Alert_CancelAll => Resources.Language.CancelAll;

        public static string Alert_Yes => Resources.Language.AlertYes;

        public static string Alert_No => Resources.Language.AlertNo;

        public static string Alert_Retry => Resources.Language.AlertRetry;

        /// <summary>
        /// NoInternet_Heading and API_Internet_Error further down read two different keys, so their
        /// texts are translated separately.
        /// </summary>
        public static string NoInternet_Heading => Resources.Language.NoInternetHeading;

        /// <summary>
        /// Login and registration texts join the section prefix to the rest of the name, e.g.
        /// RegisterPassword_ConfirmPasswordNotMatch reads RegisterPasswordConfirmPasswordNotMatch.
        /// </summary>
        public static string Login_ValidUserNameAndPassword => Resources.Language.LoginValidUserNameAndPassword;

        public static string Common_ComingSoon => Resources.Language.CommonComingSoon;

        public static string Common_Continue => Resources.Language.CommonContinue;

        public static string RegisterPassword_ValidEmailIdAndPassword => Resources.Language.RegisterPasswordValidEmailIdAndPassword;

        public static string RegisterPassword_ConfirmPasswordNotMatch => Resources.Language.RegisterPasswordConfirmPasswordNotMatch;

        public static string VerifyEmail_ValidKey => Resources.Language.VerifyEmailValidKey;

        /// <summary>
        /// The general not-authorized text and its room and desk variants are three distinct keys,
        /// so changing one translation leaves the other two untouched.
        /// </summary>
        public static string BookOption_NotAuthorized => Resources.Language.BookOptionNotAuthorized;

        public static string BookOption_Room_NotAuthorized => Resources.Language.BookOptionRoomNotAuthorized;

        public static string BookOption_Desk_NotAuthorized => Resources.Language.BookOptionDeskNotAuthorized;

        public static string Booking_EmailRequired => Resources.Language.BookingEmailRequired;

        /// <summary>
        /// The four API_ messages read four separate keys; nothing in this class ties any of them
        /// to a particular kind of failure.
        /// </summary>
        public static string API_Internal_Error => Resources.Language.APIInternalError;

        public static string API_Fail_Error => Resources.Language.APIFailError;

        public static string API_Internet_Error => Resources.Language.APIInternetError;

        public static string API_NoResponse => Resources.Language.APINoResponse;

        public static string Search_SelectLocation => Resources.Language.SearchSelectLocation;

        public static string Search_SelectResopurceType => Resources.Language.SearchSelectResopurceType;

        public static string Search_SelectArea => Resources.Language.SearchSelectArea;

        public static string Search_SelectLayout => Resources.Language.SearchSelectLayout;

        public static string Search_InValidDate => Resources.Language.SearchInValidDate;

        public static string Search_SelectWeekDay => Resources.Language.SearchSelectWeekDay;

        public static string Search_InValidTimeRange => Resources.Language.SearchInValidTimeRange;

        public static string Search_InValidCapacity => Resources.Language.SearchInValidCapacity;

        public static string Search_ResourceAreaModifiedAlert => Resources.Language.SearchResourceAreaModifiedAlert;

        /// <summary>
        /// The Available_ properties further down read keys of this same AvailableX form.
        /// </summary>
        public static string Available_NoRecordFound => Resources.Language.AvailableNoRecordFound;

        public static string Available_InValidDateTime => Resources.Language.AvailableInValidDateTime;

        public static string Available_SelectFilterCriteria => Resources.Language.AvailableSelectFilterCriteria;

        public static string Available_NoFilterCriteria => Resources.Language.AvailableNoFilterCriteria;

        /// <summary>
        /// These getters carry text only; no title or notes length limit value is defined in this
        /// class.
        /// </summary>
        public static string Booking_EnterTitle => Resources.Language.BookingEnterTitle;

        public static string Booking_MaxLengthTitle => Resources.Language.BookingMaxLengthTitle;

        public static string Booking_MaxLengthNotes => Resources.Language.BookingMaxLengthNotes;

        /// <summary>
        /// ClientMatter_Validation and CodeLookup_Validation break the naming rule: their keys end
        /// in ValidationMessage rather than Validation.
        /// </summary>
        public static string ClientMatter_Validation => Resources.Language.ClientMatterValidationMessage;

        public static string CodeLookup_Validation => Resources.Language.CodeLookupValidationMessage;

        public static string Booking_BookError => Resources.Language.BookingBookError;

        /// <summary>
        /// Confirmation and cancellation texts each come in a detail form and a short form, four
        /// separate keys in all.
        /// </summary>
        public static string Booking_Confirmation_DetailMessage => Resources.Language.BookingConfirmationDetailMessage;

        public static string Booking_Cancellation_DetailMessage => Resources.Language.BookingCancellationDetailMessage;

        public static string Booking_Confirmation_Message => Resources.Language.BookingConfirmationMessage;

        public static string Booking_Cancellation_Message => Resources.Language.BookingCancellationMessage;

        public static string Booking_NoRecordFound => Resources.Language.BookingNoRecordFound;

        /// <summary>
        /// Single and multiple cancellation prompts read distinct keys, so the plural wording is
        /// its own translation and is not built here.
        /// </summary>
        public static string Cancellation_Confirmation => Resources.Language.CancellationConfirmation;

        public static string MultiCancellation_Confirmation => Resources.Language.MultiCancellationConfirmation;

        public static string EventConflicts => Resources.Language.EventConflicts;

        public static string Scan_CheckIn_Success => Resources.Language.ScanCheckInSuccess;

        public static string Scan_Booked_Success => Resources.Language.ScanBookedSuccess;

        public static string Scan_CheckOut_Success => Resources.Language.ScanCheckOutSuccess;

        public static string Scan_Extend_Success => Resources.Language.ScanExtendSuccess;

        public static string Scan_Extend_Limit => Resources.Language.ScanExtendLimit;

        /// <summary>
        /// The camera and photo-picker cases each have their own header key and message key.
        /// </summary>
        public static string Photo_NoCamera_Header => Resources.Language.PhotoNoCameraHeader;

        public static string Photo_NoCamera_Message => Resources.Language.PhotoNoCameraMessage;

        public static string Photo_NoPick_Header => Resources.Language.PhotoNoPickHeader;

        public static string Photo_NoPick_Message => Resources.Language.PhotoNoPickMessage;

        /// <summary>
        /// Reset_Check_Message reads the ResetMessage key, which does not contain Check.
        /// </summary>
        public static string Reset_Check_Message => Resources.Language.ResetMessage;

        public static string Scan_NoAccess => Resources.Language.ScanNoAccess;

        public static string UpdateScanCode_Duplicate => Resources.Language.UpdateScanCodeDuplicate;

        public static string UpdateScanCode_NoSuccess => Resources.Language.UpdateScanCodeNoSuccess;

        public static string Barcode_HoldPhone => Resources.Language.BarcodeHoldPhone;

        public static string Barcode_AutoScan => Resources.Language.BarcodeAutoScan;

        public static string Profile_TakePhoto => Resources.Language.ProfileTakePhoto;

        public static string Profile_ChoosePhoto => Resources.Language.ProfileChoosePhoto;

        public static string Profile_DeletePhoto => Resources.Language.ProfileDeletePhoto;

        public static string Profile_UpdateResourcePhoto_NoSuccess => Resources.Language.ProfileUpdateResourcePhotoNoSuccess;

        /// <summary>
        /// The admin API change alert is stored as three numbered keys rather than one string, so
        /// each part is translated and fetched on its own.
        /// </summary>
        public static string Admin_ApiChangeAlert1 => Resources.Language.AdminApiChangeAlert1;

        public static string Admin_ApiChangeAlert2 => Resources.Language.AdminApiChangeAlert2;

        public static string Admin_ApiChangeAlert3 => Resources.Language.AdminApiChangeAlert3;

        public static string Admin_ApiURLNotValid => Resources.Language.AdminApiURLNotValid;

        public static string Admin_ApiURLConnectionFailed => Resources.Language.AdminApiURLConnectionFailed;

        /// <summary>
        /// Admin_ExampleAPIUrlBase comes from the resources like every other member here, so its
        /// text can differ between languages.
        /// </summary>
        public static string Admin_ExampleAPIUrlBase => Resources.Language.AdminExampleAPIUrlBase;

        /// <summary>
        /// BookingNotFound and Booking_NoRecordFound read different keys, BookingNotFound and
        /// BookingNoRecordFound.
        /// </summary>
        public static string BookingNotFound => Resources.Language.BookingNotFound;

        public static string Booking_RefId_ClipBoard => Resources.Language.BookingRefIdClipBoard;

        public static string Compatibility_NotSupported => Resources.Language.CompatibilityNotSupported;

        public static string Compatibility_Error => Resources.Language.CompatibilityError;

        public static string Service_NoRecordFound => Resources.Language.ServiceNoRecordFound;

        public static string Service_Addons_NotAuthorized => Resources.Language.ServiceAddonsNotAuthorized;

        /// <summary>
        /// Start and end time checks exist both for the service itself and for the booking it
        /// belongs to, as four separate keys.
        /// </summary>
        public static string Service_InValidStartTime => Resources.Language.ServiceInValidStartTime;

        public static string Service_InValidEndTime => Resources.Language.ServiceInValidEndTime;

        public static string Service_InValidBookingStartTime => Resources.Language.ServiceInValidBookingStartTime;

        public static string Service_InValidBookingEndTime => Resources.Language.ServiceInValidBookingEndTime;

        public static string Service_WarnSetUpBreakDownTime => Resources.Language.ServiceWarnSetUpBreakDownTime;

        public static string Service_SelectAddon => Resources.Language.ServiceSelectAddon;

        public static string Service_OutOfStock => Resources.Language.ServiceOutOfStock;

        public static string Service_MaxQuantity => Resources.Language.ServiceMaxQuantity;

        public static string Available_Time_Limit => Resources.Language.AvailableTimeLimit;

        public static string Available_FutureBooking_Limit => Resources.Language.AvailableFutureBookingLimit;

        public static string Available_CurrentDayBookingOnly => Resources.Language.AvailableCurrentDayBookingOnly;

        public static string Search_LocationWeekend => Resources.Language.SearchLocationWeekend;

        public static string Search_LocationHoliday => Resources.Language.SearchLocationHoliday;

        public static string Search_LoadingSettings => Resources.Language.SearchLoadingSettings;

        public static string PastBooking_Cancellation => Resources.Language.PastBookingCancellation;

        public static string Login_Retry => Resources.Language.LoginRetry;

        public static string ValidateAndAPICompatibilityCheck => Resources.Language.ValidateAndAPICompatibilityCheck;

        /// <summary>
        /// Digital coupon and agreement texts come in separate simple-booking and
        /// recurrence-booking versions, each with its own key.
        /// </summary>
        public static string DigitalCouponLimitForTransactionExceeded => Resources.Language.DigitalCouponLimitForTransactionExceeded;

        public static string InsufficientDigitalCouponsForSimpleBooking => Resources.Language.InsufficientDigitalCouponsForSimpleBooking;

        public static string NoAgreementForCurrentMonthForSimpleBooking => Resources.Language.NoAgreementForCurrentMonthForSimpleBooking;

        public static string LimitedBookingCreditsAvailable => Resources.Language.LimitedBookingCreditsAvailable;

        public static string InsufficientDigitalCouponsForRecurrenceBooking => Resources.Language.InsufficientDigitalCouponsForRecurrenceBooking;

        public static string NoAgreementForCurrentMonthForRecurrenceBooking => Resources.Language.NoAgreementForCurrentMonthForRecurrenceBooking;

        public static string DigitalCouponBookingCancelation => Resources.Language.DigitalCouponBookingCancelation;

        public static string BookingTypeDuration => Resources.Language.BookingTypeDuration;

        public static string ValidateTimeFrameRestriction => Resources.Language.ValidateTimeFrameRestriction;


        public static string BookingItemNotFound => Resources.Language.BookingItemNotFound;
        public static string AppUserNotFound=> Resources.Language.AppUserNotFound;

        /// <summary>
        /// From BookingLocked onward, the keys cover the states in which a check-in, check-out or
        /// no-show request for a booking cannot go ahead.
        /// </summary>
        public static string DependentBooking => Resources.Language.DependentBooking;
        public static string AddOnBookingItem => Resources.Language.AddOnBookingItem;
        public static string FutureBooking => Resources.Language.FutureBooking;
        public static string BookingLocked => Resources.Language.BookingLocked;
        public static string CanNotCheckOutBookingBeforeCheckIn => Resources.Language.CanNotCheckOutBookingBeforeCheckIn;
        public static string BookingAlreadyCheckedIn => Resources.Language.BookingAlreadyCheckedIn;
        public static string BookingAlreadyCheckedOut => Resources.Language.BookingAlreadyCheckedOut;
        public static string BookingAlreadyNoShow => Resources.Language.BookingAlreadyNoShow;
        public static string NoShowStatusNotConfigured => Resources.Language.NoShowStatusNotConfigured;

        /// <summary>
        /// ToUpper() with no arguments applies the current culture's casing rules and runs on every
        /// read, returning a new string each time; a resource value of "Booking updated" comes back
        /// as "BOOKING UPDATED".
        /// </summary>
        public static string BookingUpdationMessage => Resources.Language.BookingUpdationMessage.ToUpper();

        public static string AuthorisedBookingConfirmationMessage => Resources.Language.AuthorisedBookingConfirmationMessage;

        /// <summary>
        /// These two keys keep the underscore and culture suffix of the property name; nothing here
        /// chooses between them by culture, so the caller must pick the property.
        /// </summary>
        public static string DeskBookingConfirmationMessage_FrCA => Resources.Language.DeskBookingConfirmationMessage_FrCA;

        public static string RoomBookingConfirmationMessage_FrFr => Resources.Language.RoomBookingConfirmationMessage_FrFr;

        public static string CurrentDayBookingsAllowed => Resources.Language.CurrentDayBookingsAllowed;

        public static string ValidateExchangeResource => Resources.Language.ValidateExchangeResource;

        /// <summary>
        /// Split over two lines only because of length; it reads the key of the same name, as the
        /// getter above it does.
        /// </summary>
        public static string ExchangeResourceNotConfiguredProperly =>
            Resources.Language.ExchangeResourceNotConfiguredProperly;

        public static string CorporateEmailIdNotFound => Resources.Language.CorporateEmailIdNotFound;
        public static string ProvideValidEmailAddress => Resources.Language.ProvideValidEmailAddress;
        public static string PasswordResetSuccessful => Resources.Language.PasswordResetSuccessful;

        public static string ProvideValidKeyandPassword => Resources.Language.ProvideValidKeyandPassword;

        public static string WrongVerificationKey => Resources.Language.WrongVerificationKey;

        /// <summary>
        /// The remaining scan and booking lookup outcomes each read their own key, so every case
        /// has a separate translation.
        /// </summary>
        public static string BookingFoundForOtherUser => Resources.Language.BookingFoundForOtherUser;

        public static string ResourceNotFound => Resources.Language.ResourceNotFound;

        public static string BookingFoundCheckInNotAllowed => Resources.Language.BookingFoundCheckInNotAllowed;

        public static string BookingFoundCheckOutNotAllowed => Resources.Language.BookingFoundCheckOutNotAllowed;

        public static string ResourceFoundButRoleResourceGroupSecurityNotAllowed =>
            Resources.Language.ResourceFoundButRoleResourceGroupSecurityNotAllowed;

        public static string ResourceNotActive => Resources.Language.ResourceNotActive;

        public static string MinimumBookingTimeText => Resources.Language.MinimumBookingTimeText;

        public static string BookingCannotBeExtended => Resources.Language.BookingCannotBeExtended;

        public static string YourBookingIs => Resources.Language.YourBookingIs;

        /// <summary>
        /// PasswordNotRegistred reads the PasswordNotRegisteredYet key, whose name adds Yet.
        /// </summary>
        public static string PasswordNotRegistred => Resources.Language.PasswordNotRegisteredYet;

        /// <summary>
        /// Selectedcontactalreadyexists reads SelectedContactAlreadyexists; the property and the
        /// key differ in letter case.
        /// </summary>
        public static string Selectedcontactalreadyexists => Resources.Language.SelectedContactAlreadyexists;


        /// <summary>
        /// AM and PM designators are read from these resources, not from
        /// CultureInfo.DateTimeFormat, so they come from the same source as the other messages.
        /// </summary>
        public static string AM => Resources.Language.AM;

        public static string PM => Resources.Language.PM;
    }
}
