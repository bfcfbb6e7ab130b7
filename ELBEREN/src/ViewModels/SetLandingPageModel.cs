/*
 * Backs a landing page with two alert texts taken from MessageConstants and an AlertDisply flag
 * whose setter raises a change notification, so a bound view can show or hide an alert; the
 * constructor stores the API helper.
 */
#region Namespace
using Microsoft.AppCenter.Analytics;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System.ComponentModel;
#endregion

namespace ELBEREN.ViewModels
{
    public class SetLandingPageModel : BaseViewModel, INotifyPropertyChanged
    {
        public string APIAlertMsgTxt = MessageConstants.Admin_ApiURLConnectionFailed;
        public string InterNetAlertMsgTxt = MessageConstants.API_Internet_Error;
        bool _alertDisply;
        public bool AlertDisply
        {
            get
            {
                return _alertDisply;
            }
            set
            {
                _alertDisply = value;
                OnPropertyChanged("AlertDisply");
            }
        }
        public SetLandingPageModel(IApiHelper apiHelper) : base()
        {
            _client = apiHelper;
        }
    }
}
