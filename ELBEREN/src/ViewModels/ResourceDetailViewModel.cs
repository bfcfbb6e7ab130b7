/*
 * Holds the bindable state for a booking summary screen: caption strings from GeneralConstants,
 * the booking and resource shown, title and notes text, and many visibility, enable and loader
 * flags for two lookup pickers, one of ClientMatter entries and one of CodeLookup entries. Most
 * stateful members are a public field paired with a property whose setter stores the value and
 * then raises OnPropertyChanged, so bound views refresh only when the property, not the field, is
 * assigned. Commands forward taps, load-more and reset actions to handler methods. The constructor
 * copies user data from Shared.Instance and builds two tables of flag combinations.
 */
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Length limits of 300 for the title and 4000 for the notes. Being const, their values are
        /// copied into any code that reads them at build time, so changing them means rebuilding
        /// that code as well.
        /// </summary>
        public const int MaxTitleLength = 300;
        public const int MaxNotesLength = 4000;

        /// <summary>
        /// These are plain auto-properties that raise no change notification. DisplayName is filled
        /// from Shared.Instance.User in the constructor, and a later assignment to any of them will
        /// not refresh a view that is already bound.
        /// </summary>
        public string DisplayName { get; set; }
        public string BookingTime { get; set; }
        public ResourceItem ResourceItem { get; set; }
        public Models.Booking.Booking Booking { get; set; }
        /// <summary>
        /// Backing field for BookingDateLongFormat. Writing it directly skips the change event that
        /// the property setter raises.
        /// </summary>
        public string bookingDateLongFormat;
        /// <summary>
        /// Plain public field with no property wrapper, so it starts false and can never notify a
        /// binding when it changes.
        /// </summary>
        public bool IsSkipCutOffTimeValidationForDC = false;
        /// <summary>
        /// ServicesCountText is built from this value on every read. Neither member raises a change
        /// event, so a view showing that text refreshes only if
        /// OnPropertyChanged(nameof(ServicesCountText)) is raised somewhere.
        /// </summary>
        public int AddonCount { get; set; }
        /// <summary>
        /// Caption properties read GeneralConstants each time a binding evaluates them, so they
        /// show whatever the constant holds at that moment rather than a copy taken at
        /// construction.
        /// </summary>
        public string ResourceBookingTitleText => GeneralConstants.CAP_BOOKING_SUMMARY;
        public string PageTitleText => GeneralConstants.CAP_INFORMATION;
        public string CancelBookingText => GeneralConstants.CAP_CANCEL_BOOKING;

        public string TitleText => GeneralConstants.TITLE;
        public string OverviewText => GeneralConstants.OVERVIEW;
        public string NotesSpecialRequestText => GeneralConstants.NOTES_SPECIAL_REQUEST;
        public string HomeText => GeneralConstants.CAP_HOME;
        public string BookingReferenceIdText => GeneralConstants.YOUR_BOOKING_REFERENCE_ID;
        /// <summary>
        /// The "**" prefix marks this note, and the "*" suffix on the next caption marks the title
        /// as required, so the two markers can be matched up on screen.
        /// </summary>
        public string ResourceReqAuthText => "**" + GeneralConstants.RESOURCE_REQ_AUTH;
        public string TitleReqText => GeneralConstants.TITLE + "*";
        public string SubjectText => GeneralConstants.SUBJECT;
        public string NotesText => GeneralConstants.NOTES;
        public string FeaturesText => GeneralConstants.FEATURES;
        public string ConfirmBookingText => GeneralConstants.CAP_CONFIRM_BOOKING;
        public string BackToSearchText => GeneralConstants.CAP_BACK_TO_SEARCH;
        /// <summary>
        /// Reads ResourceItem on every evaluation, so ResourceItem must be set before the binding
        /// runs or the getter throws. For example, an ActualAttendeeCount of 4 gives the
        /// ATTENDEE_COUNT caption followed by ": 4".
        /// </summary>
        public string AttendeeCountText => $"{GeneralConstants.ATTENDEE_COUNT}: {ResourceItem.ActualAttendeeCount}";
        public string AttendeesText => GeneralConstants.ATTENDEES;
        /// <summary>
        /// A null Capacity falls back to "1", so a capacity of "12" gives the caption plus ": 12",
        /// while a missing one gives the caption plus ": 1". Resource itself must not be null when
        /// this is read.
        /// </summary>
        public string CapacityCountText => GeneralConstants.CAPACITY + ": " + (Resource.Capacity ?? "1");
        /// <summary>
        /// With AddonCount at 2, the text is the SERVICES caption followed by ": 2".
        /// </summary>
        public string ServicesCountText => $"{GeneralConstants.SERVICES}: {AddonCount}";
        /// <summary>
        /// Calls GetServicesText on each read, so the label follows the user's current language
        /// preference.
        /// </summary>
        public string ServicesLabelText => GetServicesText();
        public string ClientMatter => GeneralConstants.CLIENTMATTER;
        public string CodeLookup => GeneralConstants.CODELOOKUP;
        public string CheckInText => GeneralConstants.CHECKIN;
        public string CheckoutText => GeneralConstants.CHECKOUT;
        public string FloorPlanText => GeneralConstants.LOCATEONFLOORPLAN;
        public string AddServicesText => GeneralConstants.CAP_ADD_SERVICES;
        public string MyTimeText => GeneralConstants.MyTimeText;
        public string PropertyTimeText => GeneralConstants.SelectedPropertyTimeText;

        /// <summary>
        /// Builds a localized page title from the lowercased LanguagePreference, so "de-DE" and
        /// "de-de" reach the same case. Most paths fall back to "{ResourceTypeLabel} -
        /// {CAP_BOOKING_SUMMARY}", and a few languages replace it with a fixed string.
        /// LanguagePreference must be non-null, because ToLower is called on it.
        /// </summary>
        private string GetPageTitle()
        {
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "pl-pl":
                    // For Polish, only the room case changes the label ending; other resource
                    // types use the common format.
                    if (!Shared.Instance.IsRoom)
                    {
                        return $"{ResourceTypeLabel} - {GeneralConstants.CAP_BOOKING_SUMMARY}";
                    }
                    string label = ResourceTypeLabel;
                    // TrimEnd removes every trailing copy of the last character, not just one,
                    // before "A" is appended. For example, a label "ABCC" trims to "AB" and
                    // becomes "ABA". An empty label throws here, because label[label.Length - 1]
                    // indexes position -1.
                    return $"{label.TrimEnd(label[label.Length - 1])}A - {GeneralConstants.CAP_BOOKING_SUMMARY}";
                case "de-at":
                case "de-de":
                case "de-ch":
                    // The label is compared after lowercasing, so "Raum" and "RAUM" both match and
                    // return the fixed title, which does not include CAP_BOOKING_SUMMARY.
                    if (ResourceTypeLabel.ToLower() == "raum")
                    {
                        return $"Zusammenfassung – Raum";
                    }
                    return $"{ResourceTypeLabel} - {GeneralConstants.CAP_BOOKING_SUMMARY}";
                case "it-it":
                case "it-ch":
                    // Two labels map to fixed uppercase titles. Any other label in these Italian
                    // locales uses the common format.
                    if (ResourceTypeLabel.ToLower() == "camera")
                    {
                        return $"SALE - SOMMARIO PRENOTAZIONI";
                    }
                    if (ResourceTypeLabel.ToLower() == "scrivania")
                    {
                        return "SCRIVANIA - SOMMARIO PRENOTAZIONI";
                    }
                    return $"{ResourceTypeLabel} - {GeneralConstants.CAP_BOOKING_SUMMARY}";
                // Any language not listed above, including Polish, German and Italian variants
                // that are not named in a case, uses the common format.
                default:
                    return $"{ResourceTypeLabel} - {GeneralConstants.CAP_BOOKING_SUMMARY}";
            }
        }

        /// <summary>
        /// Backing field for Resource. CapacityCountText derives from it but is not re-notified
        /// when Resource changes, so bound capacity text keeps its old value until its own change
        /// event is raised.
        /// </summary>
        private ELBEREN.Models.Resource _resource;

        public ELBEREN.Models.Resource Resource
        {
            get => _resource;
            set
            {
                _resource = value;
                OnPropertyChanged(nameof(Resource));
            }
        }

        /// <summary>
        /// Public backing field for IsCancelBookingBtnVisible. Set the property instead so the
        /// cancel button's visibility updates on screen.
        /// </summary>
        public bool _IsCancelBookingBtnVisible;

        public bool IsCancelBookingBtnVisible
        {
            get => _IsCancelBookingBtnVisible;
            set
            {
                _IsCancelBookingBtnVisible = value;
                OnPropertyChanged(nameof(IsCancelBookingBtnVisible));
            }
        }

        /// <summary>
        /// Filled once in the constructor: 32 rows of 5 flags for client-matter and 16 rows of 4
        /// flags for code lookup. Each row's position in the list equals the number its flags spell
        /// out in binary.
        /// </summary>
        List<bool[]> clientMatterConfigs = new List<bool[]>();
        List<bool[]> codeLookUpconfigs = new List<bool[]>();

        /// <summary>
        /// Public backing fields for the properties further down. Each pairs with a property of the
        /// same name starting in uppercase, and only that property raises change notifications.
        /// </summary>
        public string clientMatterFeatureLabel;
        public string codeLookupFeatureLabel;

        public bool isClientMatterVisible = false;
        public bool isCodeLookupVisible = false;

        public bool isClientMatterListVisible = false;
        public bool isCodeLookupListVisible = false;

        public string codeLookupText;
        public string clientMatterText;

        /// <summary>
        /// Layout flags for how client and matter numbers and names are arranged. They all start
        /// false, so nothing in these layouts shows until a setter turns it on.
        /// </summary>
        public bool isClientNoNameandMatterNoName = false;
        public bool isClientNoNameandMatterNoNameSpareField = false;

        public bool isAnyThreeColumnField = false;

        /// <summary>
        /// Visibility flags for the paired layouts: client number with name, matter number with
        /// name, and the cross pairings of client and matter values.
        /// </summary>
        public bool isClientNoandNameVisible = false;
        public bool isMatterNoandNameVisible = false;
        public bool isClientNoandMatterNoVisible = false;
        public bool isClientNameandMatterNameVisible = false;
        public bool isClientNoandMatterNameVisible = false;
        public bool isMatterNoandClientNameVisible = false;

        /// <summary>
        /// Single-value visibility flags for client number, client name, matter number and matter
        /// name.
        /// </summary>
        public bool isClientNoVisible = false;
        public bool isClientNameVisible = false;
        public bool isMatterNoVisible = false;
        public bool isMatterNameVisible = false;

        public string clientMatterPlaceHolderText;
        public string codeLookupPlaceHolderText;

        public string clientMatterEditText;
        public string codeLookupEditText;

        /// <summary>
        /// Edit-text visibility flags for both pickers start hidden.
        /// </summary>
        public bool isclientMatterEditTextVisible = false;
        public bool iscodeLookupEditTextVisible = false;

        /// <summary>
        /// Load-more buttons for both pickers start hidden.
        /// </summary>
        public bool isClientMatterLoadMoreVisible = false;
        public bool isCodeLookupLoadMoreVisible = false;

        /// <summary>
        /// Each picker keeps three ObservableCollections: a master list, a temp list and a shown
        /// list. Calling Add or Remove on an existing instance raises CollectionChanged for bound
        /// lists, while assigning a new instance through the property raises PropertyChanged so the
        /// binding switches to the new collection.
        /// </summary>
        public ObservableCollection<ClientMatter> clientMatterMasterList = new ObservableCollection<ClientMatter>();
        public ObservableCollection<ClientMatter> clientMatterMasterListTemp = new ObservableCollection<ClientMatter>();
        public ObservableCollection<ClientMatter> clientMatterMasterShowedList = new ObservableCollection<ClientMatter>();

        /// <summary>
        /// Unlike the ObservableCollections, a List&lt;T&gt; raises nothing on Add or Remove. A
        /// view bound to a filter list sees changes only after a new list is assigned through
        /// ClientMatterFilterList or CodeLookupFilterList.
        /// </summary>
        public List<ClientMatter> clientMatterFilterList = new List<ClientMatter>();
        public List<CodeLookup> codeLookupFilterList = new List<CodeLookup>();

        /// <summary>
        /// Both counts start at 50. Assign them through LoadedCount and CodeLookupLoadedCount so
        /// that bound views are notified.
        /// </summary>
        public int loadedCount = 50;
        public int codeLookupLoadedCount = 50;

        public ObservableCollection<CodeLookup> codeLookupMasterList = new ObservableCollection<CodeLookup>();
        public ObservableCollection<CodeLookup> codeLookupMasterListTemp = new ObservableCollection<CodeLookup>();
        public ObservableCollection<CodeLookup> codeLookupMasterShowedList = new ObservableCollection<CodeLookup>();

        /// <summary>
        /// These start as new default instances rather than null, so their members can be read
        /// right after construction without a null check, until something assigns null.
        /// </summary>
        public ClientMatterConfiguration clientMatterConfigurationData = new ClientMatterConfiguration();
        public CodeLookupConfiguration codeLookupConfigurationData = new CodeLookupConfiguration();
        public BookingChargeback bookingChargeBackSelectedData = new BookingChargeback();

        public ClientMatter selectedClientMatter = new ClientMatter();
        public CodeLookup selectedCodeLookup = new CodeLookup();

        /// <summary>
        /// Starts as an empty list. The BookingChargebacks setter replaces the whole list and
        /// notifies, while adding items to it notifies nothing.
        /// </summary>
        public List<BookingChargeback> bookingChargebacks = new List<BookingChargeback>();

        public ObservableCollection<ClientMatter> ClientMatterMasterList
        {
            get => clientMatterMasterList;
            set
            {
                clientMatterMasterList = value;
                OnPropertyChanged(nameof(ClientMatterMasterList));
            }
        }
        public ObservableCollection<ClientMatter> ClientMatterMasterListTemp
        {
            get => clientMatterMasterListTemp;
            set
            {
                clientMatterMasterListTemp = value;
                OnPropertyChanged(nameof(ClientMatterMasterListTemp));
            }
        }
        public ObservableCollection<ClientMatter> ClientMatterMasterShowedList
        {
            get => clientMatterMasterShowedList;
            set
            {
                clientMatterMasterShowedList = value;
                OnPropertyChanged(nameof(ClientMatterMasterShowedList));
            }
        }

        /// <summary>
        /// Title and notes start as empty strings rather than null, so length checks against
        /// MaxTitleLength and MaxNotesLength can run before the user types anything.
        /// </summary>
        public string bookingTitle = string.Empty;
        public string bookingNotes = string.Empty;
        public string BookingTitle
        {
            get => bookingTitle;
            set
            {
                bookingTitle = value;
                OnPropertyChanged(nameof(BookingTitle));
            }
        }

        /// <summary>
        /// Wraps the public field declared near the top, raising a change event whenever the
        /// formatted date is assigned.
        /// </summary>
        public string BookingDateLongFormat
        {
            get => bookingDateLongFormat;
            set
            {
                bookingDateLongFormat = value;
                OnPropertyChanged(nameof(BookingDateLongFormat));
            }
        }
        public string BookingNotes
        {
            get => bookingNotes;
            set
            {
                bookingNotes = value;
                OnPropertyChanged(nameof(BookingNotes));
            }
        }
        /// <summary>
        /// Assigning a new list here is the only way the filter list notifies its bindings.
        /// </summary>
        public List<ClientMatter> ClientMatterFilterList
        {
            get => clientMatterFilterList;
            set
            {
                clientMatterFilterList = value;
                OnPropertyChanged(nameof(ClientMatterFilterList));
            }
        }
        public List<CodeLookup> CodeLookupFilterList
        {
            get => codeLookupFilterList;
            set
            {
                codeLookupFilterList = value;
                OnPropertyChanged(nameof(CodeLookupFilterList));
            }
        }

        public ObservableCollection<CodeLookup> CodeLookupMasterList
        {
            get => codeLookupMasterList;
            set
            {
                codeLookupMasterList = value;
                OnPropertyChanged(nameof(CodeLookupMasterList));
            }
        }
        public ObservableCollection<CodeLookup> CodeLookupMasterListTemp
        {
            get => codeLookupMasterListTemp;
            set
            {
                codeLookupMasterListTemp = value;
                OnPropertyChanged(nameof(CodeLookupMasterListTemp));
            }
        }
        public ObservableCollection<CodeLookup> CodeLookupMasterShowedList
        {
            get => codeLookupMasterShowedList;
            set
            {
                codeLookupMasterShowedList = value;
                OnPropertyChanged(nameof(CodeLookupMasterShowedList));
            }
        }

        /// <summary>
        /// Configuration objects for the two pickers. Replacing either one raises a change event
        /// for the whole object, not for its members.
        /// </summary>
        public ClientMatterConfiguration ClientMatterConfigurationData
        {
            get => clientMatterConfigurationData;
            set
            {
                clientMatterConfigurationData = value;
                OnPropertyChanged(nameof(ClientMatterConfigurationData));
            }
        }
        public CodeLookupConfiguration CodeLookupConfigurationData
        {
            get => codeLookupConfigurationData;
            set
            {
                codeLookupConfigurationData = value;
                OnPropertyChanged(nameof(CodeLookupConfigurationData));
            }
        }
        public BookingChargeback BookingChargeBackSelectedData
        {
            get => bookingChargeBackSelectedData;
            set
            {
                bookingChargeBackSelectedData = value;
                OnPropertyChanged(nameof(BookingChargeBackSelectedData));
            }
        }

        /// <summary>
        /// Feature labels shown for the client-matter and code-lookup sections.
        /// </summary>
        public string ClientMatterFeatureLabel
        {
            get => clientMatterFeatureLabel;
            set
            {
                clientMatterFeatureLabel = value;
                OnPropertyChanged(nameof(ClientMatterFeatureLabel));
            }
        }

        public string CodeLookupFeatureLabel
        {
            get => codeLookupFeatureLabel;
            set
            {
                codeLookupFeatureLabel = value;
                OnPropertyChanged(nameof(CodeLookupFeatureLabel));
            }
        }

        /// <summary>
        /// Controls whether each picker section, and separately its list, is shown.
        /// </summary>
        public bool IsClientMatterVisible
        {
            get => isClientMatterVisible;
            set
            {
                isClientMatterVisible = value;
                OnPropertyChanged(nameof(IsClientMatterVisible));
            }
        }

        public bool IsCodeLookupVisible
        {
            get => isCodeLookupVisible;
            set
            {
                isCodeLookupVisible = value;
                OnPropertyChanged(nameof(IsCodeLookupVisible));
            }
        }

        public bool IsClientMatterListVisible
        {
            get => isClientMatterListVisible;
            set
            {
                isClientMatterListVisible = value;
                OnPropertyChanged(nameof(IsClientMatterListVisible));
            }
        }

        public bool IsCodeLookupListVisible
        {
            get => isCodeLookupListVisible;
            set
            {
                isCodeLookupListVisible = value;
                OnPropertyChanged(nameof(IsCodeLookupListVisible));
            }
        }

        /// <summary>
        /// Text typed or shown in each picker's entry. The setter raises a change event on every
        /// keystroke that reaches it.
        /// </summary>
        public string CodeLookupText
        {
            get => codeLookupText;
            set
            {
                codeLookupText = value;
                OnPropertyChanged(nameof(CodeLookupText));
            }
        }

        public string ClientMatterText
        {
            get => clientMatterText;
            set
            {
                clientMatterText = value;
                OnPropertyChanged(nameof(ClientMatterText));
            }
        }

        /// <summary>
        /// The getter builds a new Command each time it is read. The parameter is the tapped
        /// ClientMatter, which is handed straight to ClientMatterTappedAsyc, so the item template
        /// must bind a ClientMatter as the command parameter.
        /// </summary>
        public ICommand ClientMatterTappedCommand
        {
            get => new Command<ClientMatter>(
                (ClientMatter arg) =>
                {
                    ClientMatterTappedAsyc(arg);
                });
        }

        /// <summary>
        /// Same pattern as the client-matter tap: a fresh Command on each read, forwarding the
        /// tapped CodeLookup to CodeLookupTappedAsyc.
        /// </summary>
        public ICommand CodeLookupTappedCommand
        {
            get => new Command<CodeLookup>(
                (CodeLookup arg) =>
                {
                    CodeLookupTappedAsyc(arg);
                });
        }

        /// <summary>
        /// The enable and searchable flags for both pickers default to true, unlike most flags in
        /// this class, which start false.
        /// </summary>
        public bool clientMatterEnable = true;
        public bool ClientMatterEnable
        {
            get => clientMatterEnable;
            set
            {
                clientMatterEnable = value;
                OnPropertyChanged(nameof(ClientMatterEnable));
            }
        }

        public bool isClientMatterTextSearchable = true;
        public bool IsClientMatterTextSearchable
        {
            get => isClientMatterTextSearchable;
            set
            {
                isClientMatterTextSearchable = value;
                OnPropertyChanged(nameof(IsClientMatterTextSearchable));
            }
        }

        public bool codeLookupEnable = true;
        public bool CodeLookupEnable
        {
            get => codeLookupEnable;
            set
            {
                codeLookupEnable = value;
                OnPropertyChanged(nameof(CodeLookupEnable));
            }
        }

        public bool isCodeLookupTextSearchable = true;
        public bool IsCodeLookupTextSearchable
        {
            get => isCodeLookupTextSearchable;
            set
            {
                isCodeLookupTextSearchable = value;
                OnPropertyChanged(nameof(IsCodeLookupTextSearchable));
            }
        }

        /// <summary>
        /// The property wrappers for the layout flags declared above. Setting any of them raises a
        /// change event for that single name only.
        /// </summary>
        public bool IsClientNoNameandMatterNoName
        {
            get => isClientNoNameandMatterNoName;
            set
            {
                isClientNoNameandMatterNoName = value;
                OnPropertyChanged(nameof(IsClientNoNameandMatterNoName));
            }
        }

        public bool IsClientNoNameandMatterNoNameSpareField
        {
            get => isClientNoNameandMatterNoNameSpareField;
            set
            {
                isClientNoNameandMatterNoNameSpareField = value;
                OnPropertyChanged(nameof(IsClientNoNameandMatterNoNameSpareField));
            }
        }

        public bool IsAnyThreeColumnField
        {
            get => isAnyThreeColumnField;
            set
            {
                isAnyThreeColumnField = value;
                OnPropertyChanged(nameof(IsAnyThreeColumnField));
            }
        }

        public bool IsClientNoandNameVisible
        {
            get => isClientNoandNameVisible;
            set
            {
                isClientNoandNameVisible = value;
                OnPropertyChanged(nameof(IsClientNoandNameVisible));
            }
        }

        public bool IsMatterNoandNameVisible
        {
            get => isMatterNoandNameVisible;
            set
            {
                isMatterNoandNameVisible = value;
                OnPropertyChanged(nameof(IsMatterNoandNameVisible));
            }
        }

        public bool IsClientNoandMatterNoVisible
        {
            get => isClientNoandMatterNoVisible;
            set
            {
                isClientNoandMatterNoVisible = value;
                OnPropertyChanged(nameof(IsClientNoandMatterNoVisible));
            }
        }

        public bool IsClientNameandMatterNameVisible
        {
            get => isClientNameandMatterNameVisible;
            set
            {
                isClientNameandMatterNameVisible = value;
                OnPropertyChanged(nameof(IsClientNameandMatterNameVisible));
            }
        }

        public bool IsClientNoandMatterNameVisible
        {
            get => isClientNoandMatterNameVisible;
            set
            {
                isClientNoandMatterNameVisible = value;
                OnPropertyChanged(nameof(IsClientNoandMatterNameVisible));
            }
        }

        public bool IsMatterNoandClientNameVisible
        {
            get => isMatterNoandClientNameVisible;
            set
            {
                isMatterNoandClientNameVisible = value;
                OnPropertyChanged(nameof(IsMatterNoandClientNameVisible));
            }
        }

        public bool IsClientNoVisible
        {
            get => isClientNoVisible;
            set
            {
                isClientNoVisible = value;
                OnPropertyChanged(nameof(IsClientNoVisible));
            }
        }

        public bool IsClientNameVisible
        {
            get => isClientNameVisible;
            set
            {
                isClientNameVisible = value;
                OnPropertyChanged(nameof(IsClientNameVisible));
            }
        }

        public bool IsMatterNoVisible
        {
            get => isMatterNoVisible;
            set
            {
                isMatterNoVisible = value;
                OnPropertyChanged(nameof(IsMatterNoVisible));
            }
        }

        public bool IsMatterNameVisible
        {
            get => isMatterNameVisible;
            set
            {
                isMatterNameVisible = value;
                OnPropertyChanged(nameof(IsMatterNameVisible));
            }
        }

        /// <summary>
        /// Placeholder and edit texts for the two pickers start null until they are assigned.
        /// </summary>
        public string ClientMatterPlaceHolderText
        {
            get => clientMatterPlaceHolderText;
            set
            {
                clientMatterPlaceHolderText = value;
                OnPropertyChanged(nameof(ClientMatterPlaceHolderText));
            }
        }

        public string CodeLookupPlaceHolderText
        {
            get => codeLookupPlaceHolderText;
            set
            {
                codeLookupPlaceHolderText = value;
                OnPropertyChanged(nameof(CodeLookupPlaceHolderText));
            }
        }
        public string ClientMatterEditText
        {
            get => clientMatterEditText;
            set
            {
                clientMatterEditText = value;
                OnPropertyChanged(nameof(ClientMatterEditText));
            }
        }

        public string CodeLookupEditText
        {
            get => codeLookupEditText;
            set
            {
                codeLookupEditText = value;
                OnPropertyChanged(nameof(CodeLookupEditText));
            }
        }

        public bool IsclientMatterEditTextVisible
        {
            get => isclientMatterEditTextVisible;
            set
            {
                isclientMatterEditTextVisible = value;
                OnPropertyChanged(nameof(IsclientMatterEditTextVisible));
            }
        }

        public bool IscodeLookupEditTextVisible
        {
            get => iscodeLookupEditTextVisible;
            set
            {
                iscodeLookupEditTextVisible = value;
                OnPropertyChanged(nameof(IscodeLookupEditTextVisible));
            }
        }

        /// <summary>
        /// Assigning through this property raises the change event that the public field skips.
        /// </summary>
        public int LoadedCount
        {
            get => loadedCount;
            set
            {
                loadedCount = value;
                OnPropertyChanged(nameof(LoadedCount));
            }
        }

        public int CodeLookupLoadedCount
        {
            get => codeLookupLoadedCount;
            set
            {
                codeLookupLoadedCount = value;
                OnPropertyChanged(nameof(CodeLookupLoadedCount));
            }
        }

        public bool IsClientMatterLoadMoreVisible
        {
            get => isClientMatterLoadMoreVisible;
            set
            {
                isClientMatterLoadMoreVisible = value;
                OnPropertyChanged(nameof(IsClientMatterLoadMoreVisible));
            }
        }

        public bool IsCodeLookupLoadMoreVisible
        {
            get => isCodeLookupLoadMoreVisible;
            set
            {
                isCodeLookupLoadMoreVisible = value;
                OnPropertyChanged(nameof(IsCodeLookupLoadMoreVisible));
            }
        }

        /// <summary>
        /// Starts false. It has a code-lookup counterpart, IsCDAnyThreeColumnField, just below.
        /// </summary>
        public bool isAllField = false;

        public bool IsAllField
        {
            get => isAllField;
            set
            {
                isAllField = value;
                OnPropertyChanged(nameof(IsAllField));
            }
        }
        public bool isCDAnyThreeColumnField = false;

        public bool IsCDAnyThreeColumnField
        {
            get => isCDAnyThreeColumnField;
            set
            {
                isCDAnyThreeColumnField = value;
                OnPropertyChanged(nameof(IsCDAnyThreeColumnField));
            }
        }

        /// <summary>
        /// Visibility flags for code-lookup field layouts. The digits name which of fields 1 to 4
        /// are shown: 12, 34, 13, 24, 14 and 23 are pairs, and 1 to 4 are single fields. All start
        /// false.
        /// </summary>
        public bool isField12Visible = false;
        public bool isField34Visible = false;
        public bool isField13Visible = false;
        public bool isField24Visible = false;
        public bool isField14Visible = false;
        public bool isField23Visible = false;

        public bool isField1Visible = false;
        public bool isField2Visible = false;
        public bool isField3Visible = false;
        public bool isField4Visible = false;

        public bool IsField12Visible
        {
            get => isField12Visible;
            set
            {
                isField12Visible = value;
                OnPropertyChanged(nameof(IsField12Visible));
            }
        }

        public bool IsField34Visible
        {
            get => isField34Visible;
            set
            {
                isField34Visible = value;
                OnPropertyChanged(nameof(IsField34Visible));
            }
        }

        public bool IsField13Visible
        {
            get => isField13Visible;
            set
            {
                isField13Visible = value;
                OnPropertyChanged(nameof(IsField13Visible));
            }
        }

        public bool IsField24Visible
        {
            get => isField24Visible;
            set
            {
                isField24Visible = value;
                OnPropertyChanged(nameof(IsField24Visible));
            }
        }

        public bool IsField14Visible
        {
            get => isField14Visible;
            set
            {
                isField14Visible = value;
                OnPropertyChanged(nameof(IsField14Visible));
            }
        }

        public bool IsField23Visible
        {
            get => isField23Visible;
            set
            {
                isField23Visible = value;
                OnPropertyChanged(nameof(IsField23Visible));
            }
        }

        public bool IsField1Visible
        {
            get => isField1Visible;
            set
            {
                isField1Visible = value;
                OnPropertyChanged(nameof(IsField1Visible));
            }
        }

        public bool IsField2Visible
        {
            get => isField2Visible;
            set
            {
                isField2Visible = value;
                OnPropertyChanged(nameof(IsField2Visible));
            }
        }

        public bool IsField3Visible
        {
            get => isField3Visible;
            set
            {
                isField3Visible = value;
                OnPropertyChanged(nameof(IsField3Visible));
            }
        }

        public bool IsField4Visible
        {
            get => isField4Visible;
            set
            {
                isField4Visible = value;
                OnPropertyChanged(nameof(IsField4Visible));
            }
        }

        /// <summary>
        /// Reset buttons for both pickers start hidden.
        /// </summary>
        public bool isClientMatterResetVisible = false;
        public bool isCodeLookupResetVisible = false;

        public bool IsClientMatterResetVisible
        {
            get => isClientMatterResetVisible;
            set
            {
                isClientMatterResetVisible = value;
                OnPropertyChanged(nameof(IsClientMatterResetVisible));
            }
        }

        public bool IsCodeLookupResetVisible
        {
            get => isCodeLookupResetVisible;
            set
            {
                isCodeLookupResetVisible = value;
                OnPropertyChanged(nameof(IsCodeLookupResetVisible));
            }
        }
        /// <summary>
        /// The selected item for each picker. Both start as new default instances rather than null.
        /// </summary>
        public ClientMatter SelectedClientMatter
        {
            get => selectedClientMatter;
            set
            {
                selectedClientMatter = value;
                OnPropertyChanged(nameof(SelectedClientMatter));
            }
        }

        public CodeLookup SelectedCodeLookup
        {
            get => selectedCodeLookup;
            set
            {
                selectedCodeLookup = value;
                OnPropertyChanged(nameof(SelectedCodeLookup));
            }
        }

        public List<BookingChargeback> BookingChargebacks
        {
            get => bookingChargebacks;
            set
            {
                bookingChargebacks = value;
                OnPropertyChanged(nameof(BookingChargebacks));
            }
        }

        /// <summary>
        /// Builds a new Command on each read that calls ClientMatterLoadMoreClicked with no
        /// parameter.
        /// </summary>
        public ICommand ClientMatterLoadMoreCommand
        {
            get => new Command(
                () =>
                {
                    ClientMatterLoadMoreClicked();
                });
        }


        /// <summary>
        /// Both pickers start non-editable.
        /// </summary>
        public bool isClientMatterEditable = false;
        public bool IsClientMatterEditable
        {
            get => isClientMatterEditable;
            set
            {
                isClientMatterEditable = value;
                OnPropertyChanged(nameof(IsClientMatterEditable));
            }
        }

        public bool isCodeLookupEditable = false;
        public bool IsCodeLookupEditable
        {
            get => isCodeLookupEditable;
            set
            {
                isCodeLookupEditable = value;
                OnPropertyChanged(nameof(IsCodeLookupEditable));
            }
        }

        /// <summary>
        /// Loader flags start hidden: one for the client-matter and GL-code lookups, and one for
        /// the detail view.
        /// </summary>
        public bool isClientMatterGLcodeLoaderVisible = false;
        public bool IsClientMatterGLcodeLoaderVisible
        {
            get => isClientMatterGLcodeLoaderVisible;
            set
            {
                isClientMatterGLcodeLoaderVisible = value;
                OnPropertyChanged(nameof(IsClientMatterGLcodeLoaderVisible));
            }
        }

        public bool isLoaderVisibleinDetail = false;
        public bool IsLoaderVisibleinDetail
        {
            get => isLoaderVisibleinDetail;
            set
            {
                isLoaderVisibleinDetail = value;
                OnPropertyChanged(nameof(IsLoaderVisibleinDetail));
            }
        }

        /// <summary>
        /// The property ID of the selected resource. It starts null until it is assigned.
        /// </summary>
        public string selectedResourcePropertyId;
        public string SelectedResourcePropertyId
        {
            get => selectedResourcePropertyId;
            set
            {
                selectedResourcePropertyId = value;
                OnPropertyChanged(nameof(SelectedResourcePropertyId));
            }
        }
   
        /// <summary>
        /// Builds a new Command on each read that calls CodeLookupLoadMoreClicked with no
        /// parameter.
        /// </summary>
        public ICommand CodeLookupLoadMoreCommand
        {
            get => new Command(
                () =>
                {
                    CodeLookupLoadMoreClicked();
                });
        }

        /// <summary>
        /// Each reset command passes the bound item to its reset handler, so the command parameter
        /// must be a ClientMatter or a CodeLookup respectively.
        /// </summary>
        public ICommand ClientMatterResetCommand
        {
            get => new Command<ClientMatter>(
                (ClientMatter arg) =>
                {
                    ClientMatterResetClicked(arg);
                });
        }

        public ICommand CodeLookupResetCommand
        {
            get => new Command<CodeLookup>(
                (CodeLookup arg) =>
                {
                    CodeLookupResetClicked(arg);
                });
        }

        /// <summary>
        /// Chargeback lookup configuration. It starts as a new default instance.
        /// </summary>
        public ChargebackLookupConfiguration chargeBackConfiguration = new ChargebackLookupConfiguration();

        public ChargebackLookupConfiguration ChargeBackConfiguration
        {
            get => chargeBackConfiguration;
            set
            {
                chargeBackConfiguration = value;
                OnPropertyChanged(nameof(ChargeBackConfiguration));
            }
        }

        /// <summary>
        /// Starts false. Set it through IsChargebackCountCheck so bindings update.
        /// </summary>
        public bool isChargebackCountCheck = false;

        public bool IsChargebackCountCheck
        {
            get => isChargebackCountCheck;
            set
            {
                isChargebackCountCheck = value;
                OnPropertyChanged(nameof(IsChargebackCountCheck));
            }
        }

        /// <summary>
        /// Private backing field, so the multi-booking cancel popup state can only be changed
        /// through IsMultiBookingCancelPopupActive, which always notifies.
        /// </summary>
        bool multiBookingCancelPopupActive = false;
        public bool IsMultiBookingCancelPopupActive
        {
            get => multiBookingCancelPopupActive;
            set
            {
                multiBookingCancelPopupActive = value;
                OnPropertyChanged(nameof(IsMultiBookingCancelPopupActive));
            }
        }

        /// <summary>
        /// Only "fr-ca", matched after lowercasing, gets DetailServices. Every other preference
        /// gets SERVICES.
        /// </summary>
        private string GetServicesText()
        {
            switch (Shared.Instance.User.LanguagePreference.ToLower())
            {
                case "fr-ca":
                    return $"{GeneralConstants.DetailServices}";
                default:
                    return $"{GeneralConstants.SERVICES}";
            }
        }

        /// <summary>
        /// Stores the api helper in _client, copies the display name and resource label from
        /// Shared.Instance, then fills the two flag tables. Shared.Instance.User must be set before
        /// this runs.
        /// </summary>
        public ResourceDetailViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
            DisplayName = Shared.Instance.User.DisplayName;
            ResourceTypeLabel = Shared.Instance.ResourceLabel;
            // Builds 32 rows, one for each value of i, with the bits of i from most to least
            // significant stored in row[0] to row[4]. For example, i = 19 is binary 10011 and
            // gives {true, false, false, true, true}.
            for (int i = 0; i < 32; i++)
            {
                bool[] row = new bool[5];
                row[0] = ((i >> 4) & 1) == 1;
                row[1] = ((i >> 3) & 1) == 1;
                row[2] = ((i >> 2) & 1) == 1;
                row[3] = ((i >> 1) & 1) == 1;
                row[4] = ((i >> 0) & 1) == 1;

                clientMatterConfigs.Add(row);
            }
            // Same scheme with 4 bits. For example, i = 6 is binary 0110 and gives {false, true,
            // true, false}, so all 16 combinations appear exactly once, in counting order.
            for (int i = 0; i < 16; i++)
            {
                bool[] row = new bool[4];
                row[0] = ((i >> 3) & 1) == 1;
                row[1] = ((i >> 2) & 1) == 1;
                row[2] = ((i >> 1) & 1) == 1;
                row[3] = ((i >> 0) & 1) == 1;

                codeLookUpconfigs.Add(row);
            }
        }
        
        /// <summary>
        /// Caption for the load-more buttons of both pickers.
        /// </summary>
        public string LoadMoreText => GeneralConstants.LOAD_MORE;
    }
}
