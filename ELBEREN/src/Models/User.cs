/*
 * Holds the signed-in user's profile, role id and permission flags, with ProfilePhotoPath working
 * out which photo to show from Shared.Instance state.
 */
using Xamarin.Forms;

using System;

namespace ELBEREN.Models
{
    public class User
    {
        public string RoleId { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
        public string AppUserId { get; set; }
        public bool IsAuthenticated { get; set; }
        public string Message { get; set; }
        public string PrimaryPropertyId { get; set; }
        public bool CanBook { get; set; }
        public bool CanCancel { get; set; }
        public bool CanBookAddon { get; set; }
        public bool CanOverrideCutoff { get; set; }
        public bool CanOverrideCurrentDay { get; set; }
        public bool CanOverrideFutureBooking { get; set; }
        public string LanguagePreference { get; set; }

        public System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Holds only the last computed path, and nothing reads it except the getter's return.
        /// </summary>
        private string _ProfilePhotoPath { get; set; }
        public bool IsAdmin { get; set; }
        /// <summary>
        /// Read-only in effect: the setter discards its value, and each read recomputes the path.
        /// If ProfileImageFileName is non-blank and Shared.Instance.IsUserUpdatedProfilePic is
        /// false, the result is ApiUrl plus "/api/Image/UserProfile/" and the file name; for
        /// "a.jpg" that gives ApiUrl followed by "/api/Image/UserProfile/a.jpg". Otherwise a
        /// non-empty Application.Current.Properties entry "profilePhoto-" plus the AppUserId of
        /// Shared.Instance.User, not of this object, is used. Failing both, the result is
        /// "userwhiteicon.png". The second branch needs Shared.Instance.User to be set.
        /// </summary>
        public string ProfilePhotoPath
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(ProfileImageFileName) && !Shared.Instance.IsUserUpdatedProfilePic)
                {
                    _ProfilePhotoPath = Shared.Instance.ApiUrl + String.Format("/api/Image/UserProfile/{0}", ProfileImageFileName);
                }
                else if (Application.Current.Properties.ContainsKey("profilePhoto-" + Shared.Instance.User.AppUserId) && !string.IsNullOrEmpty(Application.Current.Properties["profilePhoto-" + Shared.Instance.User.AppUserId].ToString()))
                {
                    _ProfilePhotoPath = Application.Current.Properties["profilePhoto-" + Shared.Instance.User.AppUserId].ToString();
                }
                else
                {
                    _ProfilePhotoPath = "userwhiteicon.png";
                }
                return _ProfilePhotoPath;
            }
            set
            {

            }
        }



        public bool CanOverrideCancelBooking { get; set; }
        public string JobTitle { get; set; }
        public string ProfileImageFileName { get; set; }
        public string DefaultAreaID { get; set; }
        public string DefaultResourceTypeId { get; set; }
        public int? DefaultNeighbourhoodId { get; set; }
        public string DefaultRoomResourceTypeId { get; set; }
        public string DefaultDeskResourceTypeId { get; set; }
    }
}
