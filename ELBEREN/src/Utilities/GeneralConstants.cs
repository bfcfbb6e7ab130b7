/*
 * Gathers the app's user-facing text into static members of one class, so pages and view models
 * read a label by name instead of reaching into Resources.Language themselves. Most members are
 * expression-bodied properties that read Resources.Language again on every access, so a label read
 * after Resources.Language starts returning other text shows that new text. Upper-case variants
 * are built from the same resource text with ToUpper. A few members are plain static fields
 * holding fixed version numbers or English messages; these take their value once, when the class
 * is initialized, and do not follow the language.
 */
using System;
namespace ELBEREN.Utilities
{
    /// <summary>
    /// Holds only static members, so callers write GeneralConstants.YES and the like; an instance
    /// would carry no state of its own.
    /// </summary>
    public class GeneralConstants
    {        
        /// <summary>
        /// Names mostly mirror the resource key in upper snake case, but not always:
        /// MY_PRIMARY_PROPERTY reads Myprimaryproperty, REGION reads RegionText and NEIGHBORHOOD
        /// reads NeighborhoodText. Check the right-hand side rather than guessing the key from the
        /// member name.
        /// </summary>
        public static string YES => Resources.Language.Yes;
        public static string NO => Resources.Language.No;
        public static string NO_SELECTION => Resources.Language.NoSelection;
        public static string DAY => Resources.Language.Day;
        public static string HOUR => Resources.Language.Hour;
        public static string APP_VERSION => Resources.Language.AppVersion;
        public static string API_VERSION => Resources.Language.ApiVersion;
        public static string APPLY => Resources.Language.Apply;
        /// <summary>
        /// ToUpper() with no arguments uses the current culture's casing rules, so the result
        /// depends on the thread's culture as well as the text: under Turkish culture a lowercase
        /// "i" becomes a dotted capital "İ" rather than "I". Building CAP_APPLY from APPLY rather
        /// than from the resource key keeps both members reading the same source.
        /// </summary>
        public static string CAP_APPLY => APPLY.ToUpper();
        public static string RESET => Resources.Language.Reset;
        public static string CAP_RESET => RESET.ToUpper();
        public static string SUBMIT => Resources.Language.Submit;
        public static string CAP_SUBMIT => SUBMIT.ToUpper();
        /// <summary>
        /// Unlike the CAP_ pairs, BOOK upper-cases inside the property and has no mixed-case
        /// counterpart here, so a caller wanting mixed case must read Resources.Language.Book
        /// directly. CHECKOUT, CHECKIN, LOCATEONFLOORPLAN and CompanyKey follow the same pattern.
        /// </summary>
        public static string BOOK => Resources.Language.Book.ToUpper();
        public static string CANCEL => Resources.Language.Cancel;
        public static string BACK => Resources.Language.Back;
        public static string CAP_BACK => BACK.ToUpper();
        public static string CHECKOUT => Resources.Language.CheckOut.ToUpper();
        public static string CHECKIN => Resources.Language.CheckIn.ToUpper();
        public static string CLIENTMATTER => Resources.Language.ClientMatter;
        public static string CODELOOKUP => Resources.Language.CodeLookup;
        public static string INTERVAL => Resources.Language.Interval;
        public static string EXTEND => Resources.Language.Extend;
        public static string USERNAME => Resources.Language.Username;
        public static string PASSWORD => Resources.Language.Password;
        public static string CONFIRM_PASSWORD => Resources.Language.ConfirmPassword;
        public static string EMAIL_ADDRESS => Resources.Language.EmailAddress;
        public static string TITLE => Resources.Language.Title;
        public static string SUBJECT => Resources.Language.Subject;
        public static string NOTES => Resources.Language.Notes;
        public static string NOTES_SPECIAL_REQUEST => Resources.Language.NotesSpecialRequest;
        public static string FEATURES => Resources.Language.Features;
        public static string OVERVIEW => Resources.Language.Overview;
        public static string SETUP_BREAKDOWN_TIME => Resources.Language.SetupBreakdownTime;
        public static string START_TIME => Resources.Language.StartTime;
        public static string END_TIME => Resources.Language.EndTime;
        public static string QUANTITY => Resources.Language.Quantity;
        public static string AVAILABLE => Resources.Language.Available;
        public static string CAP_AVAILABLE => AVAILABLE.ToUpper();
        public static string YOUR_BOOKING_REFERENCE_ID => Resources.Language.YourBookingReferenceId;
        public static string HOME => Resources.Language.Home;
        public static string CAP_HOME => HOME.ToUpper();
        public static string LOGIN => Resources.Language.Login;
        public static string CAP_LOGIN => LOGIN.ToUpper();
        public static string FORGOTPASSWORD => Resources.Language.ForgotPassword;
        public static string CAP_FORGOTPASSWORD => FORGOTPASSWORD.ToUpper();
        public static string RESETPASSWORD => Resources.Language.ResetPassword;
        public static string CAP_RESETPASSWORD => RESETPASSWORD.ToUpper();
        public static string LOGOUT => Resources.Language.Logout;
        public static string CAP_LOGOUT => LOGOUT.ToUpper();
        public static string MY_BOOKINGS => Resources.Language.MyBookings;
        public static string CAP_MY_BOOKINGS => MY_BOOKINGS.ToUpper();
        public static string BACK_TO_SEARCH => Resources.Language.BackToSearch;
        public static string CAP_BACK_TO_SEARCH => BACK_TO_SEARCH.ToUpper();
        public static string WebAppVersion = "6.7.3.0";
        public static string WebAppVersion6733 = "6.7.3.3";
        public static string WebAppVersion6740 = "6.7.4.0";
        public static string BOOK_THIS_ROOM => Resources.Language.BookThisRoom;
        public static string SEARCH_BY_NAME => Resources.Language.SearchByName;
        public static string CONFIRM_BOOKING => Resources.Language.ConfirmBooking;
        public static string CAP_CONFIRM_BOOKING => CONFIRM_BOOKING.ToUpper();
        public static string CANCEL_BOOKING => Resources.Language.CancelBooking;
        public static string CAP_CANCEL_BOOKING => CANCEL_BOOKING.ToUpper();
        public static string CONTINUE => Resources.Language.Continue;
        public static string CAP_CONTINUE => CONTINUE.ToUpper();
        public static string FLOOR_PLAN => Resources.Language.FloorPlan;
        public static string CAP_FLOOR_PLAN => FLOOR_PLAN.ToUpper();
        public static string PROFILE_DETAILS => Resources.Language.ProfileDetails;
        public static string CAP_PROFILE_DETAILS => PROFILE_DETAILS.ToUpper();
        public static string MY_PRIMARY_PROPERTY => Resources.Language.Myprimaryproperty;
        public static string LANGUAGE_PREFERENCE => Resources.Language.Languagepreference;
        public static string UPDATE_STATUS => Resources.Language.Updatestatus;
        /// <summary>
        /// These three messages are fixed English literals, so they read the same whatever language
        /// Resources.Language serves. Localized texts for the two company-key messages are
        /// IncorrectCompanyKeyTokenErrMsgText and ReqCompanyKeyTokenErrMsgText further down.
        /// ReqUserCredsTokenErrMsg has no localized counterpart in this class.
        /// </summary>
        public static string IncorrectCompanyKeyTokenErrMsg = "The company key is incorrect.";
        public static string ReqUserCredsTokenErrMsg = "The user name or password is incorrect.";
        public static string ReqCompanyKeyTokenErrMsg = "Company key is required for token generation.";

        /// <summary>
        /// Another read-write version field with the same behaviour as the ones above: it is set
        /// from its literal at type initialization.
        /// </summary>
        public static string WebAppVersion_V8 = "8.0.0.0";

        /// <summary>
        /// Names this app to the server's floor plan and availability services.
        /// </summary>
        public static string FP_MOBILE_APP_ID = "MobileApp";

        public static string BOOK_A_ROOM => Resources.Language.BookARoom;
        public static string CAP_BOOK_A_ROOM => BOOK_A_ROOM.ToUpper();
        public static string BOOK_A_DESK => Resources.Language.BookADesk;
        public static string CAP_BOOK_A_DESK => BOOK_A_DESK.ToUpper();
        public static string SCAN => Resources.Language.Scan;
        public static string CAP_SCAN => SCAN.ToUpper();
        public static string SCAN_CODE => Resources.Language.ScanCode;
        public static string MANAGE_RESOURCE => Resources.Language.ManageResource;
        public static string MANAGE_API => Resources.Language.ManageAPI;
        public static string API_URL => Resources.Language.ApiUrl;
        public static string VERSION_CHECK => Resources.Language.VersionCheck;
        public static string UPDATE => Resources.Language.Update;
        public static string REMEMBER_ME => Resources.Language.RememberMe;
        public static string REGISTER => Resources.Language.Register;
        public static string CAP_REGISTER => REGISTER.ToUpper();
        public static string REGISTER_AGAIN => Resources.Language.RegisterAgain;
        public static string AUTH_WITH_SERVER => Resources.Language.AuthWithServer;
        public static string LOAD_MORE => Resources.Language.LoadMore;
        public static string RESOURCE_REQ_AUTH => Resources.Language.ResourceReqAuth;
        public static string ADD_SERVICES => Resources.Language.AddServices;
        public static string CAP_ADD_SERVICES => ADD_SERVICES.ToUpper();
        public static string DUPLICATE => Resources.Language.Duplicate;
        public static string DETAIL => Resources.Language.Detail;
        public static string SEARCH_COLLEAGUE => Resources.Language.SearchColleague;
        public static string REGION => Resources.Language.RegionText;
        public static string LOCATION => Resources.Language.Location;
        public static string RESOURCE_TYPE => Resources.Language.ResourceType;
        public static string AREA => Resources.Language.Area;
        public static string NEIGHBORHOOD => Resources.Language.NeighborhoodText;
        public static string LAYOUT => Resources.Language.Layout;
        public static string DATE => Resources.Language.Date;
        public static string TIME => Resources.Language.Time;
        public static string FULL_HALF_DAY => Resources.Language.FullHalfDay;
        public static string CAPACITY => Resources.Language.Capacity;
        public static string CONFIRMATION => Resources.Language.Confirmation;
        public static string CAP_CONFIRMATION => CONFIRMATION.ToUpper();
        public static string DETAILS => Resources.Language.Details;
        public static string CAP_DETAILS => DETAILS.ToUpper();
        public static string MASTER => Resources.Language.Master;
        public static string CAP_MASTER => MASTER.ToUpper();
        public static string SEARCH_RESOURCE => Resources.Language.SearchResource;
        public static string SERVICE_DETAIL => Resources.Language.ServiceDetail;
        public static string EDIT_API_URL => Resources.Language.EditApiUrl;
        public static string EDIT_RESOURCE_DETAIL => Resources.Language.EditResourceDetail;
        public static string THANK_YOU => Resources.Language.ThankYou;
        public static string CAP_THANK_YOU => THANK_YOU.ToUpper();
        public static string ATTENDEE_COUNT => Resources.Language.AttendeeCount;
        public static string BOOKING_SUMMARY => Resources.Language.BookingSummary;
        public static string CAP_BOOKING_SUMMARY => BOOKING_SUMMARY.ToUpper();
        public static string SERVICES => Resources.Language.Services;
        public static string CAP_SERVICES => SERVICES.ToUpper();
        public static string SEARCH => Resources.Language.Search;
        public static string CAP_SEARCH => SEARCH.ToUpper();
        public static string ENTER => Resources.Language.Enter;
        public static string SEARCH_HERE => Resources.Language.SearchHere;
        public static string VERIFICATION_CODE => Resources.Language.VerificationCode;
        public static string COLLEAGUE => Resources.Language.Colleague;
        public static string PRICE => Resources.Language.Price;
        public static string ATTENDEES => Resources.Language.Attendees;
        public static string FULL_DAY => Resources.Language.FullDay;
        public static string FIRST_HALF => Resources.Language.FirstHalf;
        public static string SECOND_HALF => Resources.Language.SecondHalf;
        public static string ShowAll => Resources.Language.ShowAll;

        public static string AVATAR_INFO => Resources.Language.AvatarInfoMessage;
        public static string TEAM_COLLABORATION => Resources.Language.TeamCollaborationInfoMessage;
        public static string SET_STATUS_INFO => Resources.Language.SetStatusInfoMessage;
        public static string NEXT => Resources.Language.Next;
        public static string FINISH => Resources.Language.Finish;
        /// <summary>
        /// Day names come from the resources one by one, so their text is whatever
        /// Resources.Language holds. It does not depend on the day names in
        /// CultureInfo.DateTimeFormat.
        /// </summary>
        public static string MONDAY => Resources.Language.Monday;
        public static string TUESDAY => Resources.Language.Tuesday;
        public static string WEDNESDAY => Resources.Language.Wednesday;
        public static string THURSDAY => Resources.Language.Thursday;
        public static string FRIDAY => Resources.Language.Friday;
        public static string SATURDAY => Resources.Language.Saturday;
        public static string SUNDAY => Resources.Language.Sunday;
        public static string DATERANGE => Resources.Language.DateRange;
        public static string CLOSE => Resources.Language.Close;
        public static string FROMDATE => Resources.Language.FromDate;
        public static string ENDDATE => Resources.Language.EndDate;
        public static string YOUHAVESETYOURSTATUS => Resources.Language.YouHaveSetYourStatus;
        public static string ROOM => Resources.Language.Room;
        public static string DESK => Resources.Language.Desk;
        public static string FLOOR_PLAN_COLLEAGUE => Resources.Language.FloorPlanColleague;
        public static string CAP_FLOOR_PLAN_COLLEAGUE => FLOOR_PLAN_COLLEAGUE.ToUpper();
        public static string SAVE => Resources.Language.Save;
        public static string CAP_SAVE => SAVE.ToUpper();

        public static string LOCATEONFLOORPLAN => Resources.Language.LocateOnFloorPlan.ToUpper();

        public static string BookingEndTime => Resources.Language.BookingEndTime;
        public static string ExtendHours => Resources.Language.ExtendHours;
        public static string INTERVALHRS => Resources.Language.IntervalHrs;
        public static string INTERVALHR => Resources.Language.IntervalHr;

        public static string IOSUnAuthorisedDeviceMsg => Resources.Language.IOSUnAuthorisedDeviceMsg;
        public static string AndroidUnAuthorisedDeviceMsg => Resources.Language.AndroidUnAuthorisedDeviceMsg;  
        
        public static string CompanyKey => Resources.Language.CompanyKey.ToUpper();
        public static string CompKeyValidationText => Resources.Language.CompKeyValidationText;
        public static string APIUrlValidationText => Resources.Language.APIUrlValidationText;
        public static string ScanAPI => Resources.Language.ScanAPI;
        /// <summary>
        /// Property counterpart of the IncorrectCompanyKeyTokenErrMsg field. Because it is read on
        /// each access it follows the current resource text, while the field keeps its English
        /// literal.
        /// </summary>
        public static string IncorrectCompanyKeyTokenErrMsgText => Resources.Language.IncorrectCompanyKeyTokenErrMsg;
        public static string ReqCompanyKeyTokenErrMsgText => Resources.Language.ReqCompanyKeyTokenErrMsg;

        public static string SearchIntColleagueText => Resources.Language.SearchIntColleagueText;
        public static string SearchExtColleagueText => Resources.Language.SearchExtColleagueText;
        public static string FirstNameText => Resources.Language.FirstName;
        public static string LastNameText => Resources.Language.LastName;
        public static string EmailText => Resources.Language.Email;
        public static string CompanyText => Resources.Language.Company;

        /// <summary>
        /// RequiredValidation and EmailValidation read keys whose names differ from the member
        /// names, MandatoryEmptyValidation and MandatoryEmailValidation.
        /// </summary>
        public static string RequiredValidation => Resources.Language.MandatoryEmptyValidation;
        public static string EmailValidation => Resources.Language.MandatoryEmailValidation;

        public static string AddText => Resources.Language.Add;
        public static string RemoveText => Resources.Language.Remove;
        public static string SelectedAttendeesListMessage => Resources.Language.SelectedAttendeesListMsg;

        public static string DetailServices => Resources.Language.DetailServices;
        public static string DeskServices => Resources.Language.DeskServices;

        public static string CheckingExchangeResource => Resources.Language.CheckingExchangeResource;
        public static string LocalTimeAtProperty => Resources.Language.LocalTimeAtProperty;
        public static string LocalTimeAtProperty1 => Resources.Language.LocalTimeAtProperty1;
        public static string MyTimeText => Resources.Language.MyTime;
        public static string SelectedPropertyTimeText => Resources.Language.PropertyTime;

        /// <summary>
        /// Same behaviour as the version fields near the top: read-write statics set from literals
        /// when the class is initialized.
        /// </summary>
        public static string AppVersion_V8200 = "8.2.0.0";
        public static string AppVersion_V8300 = "8.3.0.0";
        public static string AppVersion_V8400 = "8.4.0.0";
        public static string AppVersion_V8410 = "8.4.1.0";
        public static string AppVersion_V8420 = "8.4.2.0";
        public static string AppVersion_V9100 = "9.1.0.0";
        public static string ApiResponseCompatible => Resources.Language.ApiResponseCompatible;
        public static string ApiResponseNotCompatible => Resources.Language.ApiResponseNotCompatible;

        /// <summary>
        /// SreviceMessageString1 to 5 and the two groups after them are separate resource entries,
        /// numbered in their key names. Each property returns one entry unchanged; nothing in this
        /// class joins or formats them.
        /// </summary>
        public static string SreviceMessageString1 => Resources.Language.SreviceMessageString1;
        public static string SreviceMessageString2 => Resources.Language.SreviceMessageString2;
        public static string SreviceMessageString3 => Resources.Language.SreviceMessageString3;
        public static string SreviceMessageString4 => Resources.Language.SreviceMessageString4;
        public static string SreviceMessageString5 => Resources.Language.SreviceMessageString5;

        public static string SreviceMessagetwoString1 => Resources.Language.SreviceMessagetwoString1;
        public static string SreviceMessagetwoString2 => Resources.Language.SreviceMessagetwoString2;
        public static string SreviceMessagetwoString3 => Resources.Language.SreviceMessagetwoString3;

        /// <summary>
        /// Unlike the =&gt; properties around them, SreviceMessagethreeString1 and
        /// SreviceMessagethreeString2 use = and so are static fields. Resources.Language is read
        /// once, during type initialization of GeneralConstants, and the value stays fixed even if
        /// Resources.Language later returns different text. That initialization runs no later than
        /// the first access to a static field of the class. If either getter throws there, every
        /// later use of GeneralConstants throws TypeInitializationException.
        /// </summary>
        public static string SreviceMessagethreeString1 = Resources.Language.SreviceMessagethreeString1;
        public static string SreviceMessagethreeString2 = Resources.Language.SreviceMessagethreeString2;

        public static string SESSIONTITLE => Resources.Language.SessionTitle;
        public static string SESSIONMESSAGE => Resources.Language.SessionMessage;
        public static string SEARCHCRITERIA => Resources.Language.SearchCriteria;
        /// <summary>
        /// From here on, several CAP_ members call ToUpper on Resources.Language directly instead
        /// of on their plain sibling. The result matches while both read the same key, but changing
        /// SEARCHCRITERIA's source would leave CAP_SEARCHCRITERIA reading the old key.
        /// </summary>
        public static string CAP_SEARCHCRITERIA => Resources.Language.SearchCriteria.ToUpper();

        public static string FIND => Resources.Language.Find;
        public static string CAP_FIND => Resources.Language.Find.ToUpper();

        public static string SEARCHRESULTS => Resources.Language.SearchResults;
        public static string CAP_SEARCHRESULTS => Resources.Language.SearchResults.ToUpper();

        public static string INFORMATION => Resources.Language.Information;
        public static string CAP_INFORMATION => Resources.Language.Information.ToUpper();

        public static string AVAILABILITYSEARCH => Resources.Language.AvailabilitySearch;
        public static string CAP_AVAILABILITYSEARCH => Resources.Language.AvailabilitySearch.ToUpper();

        /// <summary>
        /// FAVOURITESDETAILS, SELECTNEIGHBOURHOOD, MYFAVOURITERESOURCES, FAVOURITESSETTINGSAVED and
        /// FAVOURITES read the British-spelled resource keys. The region below adds
        /// American-spelled members that read separate keys, so the two sets exist side by side and
        /// each follows its own resource entry.
        /// </summary>
        public static string FAVOURITESDETAILS => Resources.Language.FavouriteDetails;
        public static string CAP_FAVOURITESDETAILS => Resources.Language.FavouriteDetails.ToUpper();

        public static string MYDEFAULTSEARCHCRITERIA => Resources.Language.MyDefaultSearchCriteria;

        public static string SELECTAREA => Resources.Language.SelectArea;
        public static string SELECTNEIGHBOURHOOD => Resources.Language.SelectNeighbourhood;
        public static string MYFAVOURITERESOURCES => Resources.Language.MyFavouriteResources;
        public static string FAVOURITESSETTINGSAVED => Resources.Language.Favouritesettingsaved;
        

        public static string NONEAVAILABLE => Resources.Language.NoneAvailable;
		public static string FAVOURITES => Resources.Language.Favourites;
        #region New change text


        /// <summary>
        /// Each member in this region pairs with a British-spelled member above. Nothing in this
        /// class chooses between the two spellings.
        /// </summary>
        public static string FAVORITES => Resources.Language.Favorites;
        public static string FAVORITESDETAILS => Resources.Language.FavoriteDetails;
        public static string CAP_FAVORITESDETAILS => Resources.Language.FavoriteDetails.ToUpper();

        public static string SELECTNEIGHBORHOOD => Resources.Language.SelectNeighborhood;
        public static string MYFAVORITERESOURCES => Resources.Language.MyFavoriteResources;
        public static string FAVORITESSETTINGSAVED => Resources.Language.Favoritesettingsaved;


        #endregion

        public static string DISPLAYTIMEZONE => Resources.Language.DisplayTimeZone;

        /// <summary>
        /// ATTENDEESHOULDNOTEXISTMESSAGE and ATTENDEESHOULDNOTEXISTWARNINGMESSAGE read two distinct
        /// keys. Like every member here, they return the stored text without calling string.Format
        /// on it.
        /// </summary>
        public static string ATTENDEESHOULDNOTEXISTMESSAGE => Resources.Language.Attendeeshouldnotexistmessage;

        public static string ATTENDEESHOULDNOTEXISTWARNINGMESSAGE => Resources.Language.Attendeeshouldnotexistwarningmessage;

        public static string RESOURCENOTALLOWEDWARNING => Resources.Language.ResourceNotAllowedWarning;

    }
}
