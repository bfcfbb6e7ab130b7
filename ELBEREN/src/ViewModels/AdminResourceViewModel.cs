/*
 * Supports the admin screens for configuring the API connection and editing a resource. It exposes
 * upper-cased labels and version text, and it wraps server calls for searching resources, loading
 * resource types, saving a scan code, uploading a resource photo, validating a base URL and
 * checking server status. Most calls set IsBusy while they run. Those with a try block report
 * exceptions to App Center Crashes and return a default value instead of throwing. Version numbers
 * come from the platform IAppVersion service resolved in the constructor, and resource details are
 * fetched through the ScanViewModel found via the common service locator.
 */
using ELBEREN.Contracts;
using ELBEREN.Models;
using ELBEREN.Models.Admin;
using ELBEREN.Models.Booking;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public class AdminResourceViewModel : BaseViewModel, INotifyPropertyChanged
    {

        #region Private Propeties

        /// <summary>
        /// Resolved once as the global DependencyService instance, and the version properties query
        /// it on every read.
        /// </summary>
        private readonly IAppVersion _appVersion;

        #endregion

        #region Public Propeties

        public string UpdateApiTitleText => GeneralConstants.EDIT_API_URL.ToUpper();

        public string UpdateResourceTitleText => GeneralConstants.EDIT_RESOURCE_DETAIL.ToUpper();

        public string ApiUrlText => GeneralConstants.API_URL;

        public string VersionCheckText => GeneralConstants.VERSION_CHECK;

        public string UpdateText => GeneralConstants.UPDATE;

        public string SearchByNameText => GeneralConstants.SEARCH_BY_NAME;

        public string SearchResourceText => GeneralConstants.SEARCH_RESOURCE;

        /// <summary>
        /// Composed on each read from the APP_VERSION label, a colon and a space, then
        /// AppVersionName.
        /// </summary>
        public string AppVersionText => GeneralConstants.APP_VERSION + ": " + AppVersionName;

        public string ApiVersionText => GeneralConstants.API_VERSION + ": " + APIVersion;

        /// <summary>
        /// Reads ResourceDetail.Capacity each time it is read, so ResourceDetail must be set before
        /// this text is bound.
        /// </summary>
        public string CapacityText => GeneralConstants.CAPACITY + ": " + ResourceDetail.Capacity;

        public string CompanyKeyText => GeneralConstants.CompanyKey;

        public string CompKEYValidationText => GeneralConstants.CompKeyValidationText;

        public string APIURLValidationText => GeneralConstants.APIUrlValidationText;

        public string BackButtonText => GeneralConstants.BACK;

        public string ScanAPIText => GeneralConstants.ScanAPI.ToUpper();


        #endregion

        #region Property Propeties

        public AdminResourceViewModel(IApiHelper apiHelper)
        {
            _client = apiHelper;
            _appVersion = DependencyService.Get<IAppVersion>(DependencyFetchTarget.GlobalInstance);
        }


        /// <summary>
        /// These private auto-properties are the backing stores for the notifying public
        /// ApiBaseURL, CompanyKey and ResourceDetail properties.
        /// </summary>
        private string _apiBaseURL { get; set; }
        public string ApiBaseURL
        {
            get { return _apiBaseURL; }
            set
            {
                _apiBaseURL = value;
                OnPropertyChanged("ApiBaseURL");
            }
        }

        private string _companyKey { get; set; }
        public string CompanyKey
        {
            get { return _companyKey; }
            set
            {
                _companyKey = value;
                OnPropertyChanged("CompanyKey");
            }
        }

        private ResourceItem _resourceDetail { get; set; }
        public ResourceItem ResourceDetail
        {
            get { return _resourceDetail; }
            set
            {
                _resourceDetail = value;
                OnPropertyChanged("ResourceDetail");
            }
        }

        public string AppVersion
        {
            get
            {
                return _appVersion.GetVersion();
            }
        }

        public string AppVersionName
        {
            get
            {
                return _appVersion.GetVersionName();
            }
        }

        public string AppBuildNo
        {
            get
            {
                return _appVersion.GetBuild();
            }
        }

        public string ExampleUrl
        {
            get
            {
                return MessageConstants.Admin_ExampleAPIUrlBase;
            }
        }

        public string APIVersion
        {
            get
            {
                return "7.0.20190308.58548";
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Delegates to the ScanViewModel instance from the service locator, marking this view
        /// model busy while it waits, and returns the result unchanged.
        /// </summary>
        public async Task<ResourceItem> GetResourceDetail(string resourceID)
        {
            IsBusy = true;
            var result = await CommonServiceLocator.ServiceLocator.Current.GetInstance<ScanViewModel>().GetResourceDetail(resourceID);
            IsBusy = false;
            return result;
        }

        /// <summary>
        /// Searches resources by phrase with isAdmin set true. An exception leaves the empty list
        /// as the result, while a null server reply is passed back as is.
        /// </summary>
        public async Task<List<SearchResource>> SearchResource(string searchText)
        {
            IsBusy = true;
            List<SearchResource> result = new List<SearchResource>();
            try
            {
                var postJsonObject = new
                {
                    searchPhrase = searchText,
                    isAdmin = true
                };

                result = await _client.PostJsonAsync<dynamic, List<SearchResource>>("/api/Resource/SearchResourceNameList", postJsonObject).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return result;
        }

        /// <summary>
        /// Loads the resource types for PropertyID under the user's role and language. It then
        /// copies AllowParticipants from the type whose ResourceTypeId equals ResourceTypeID into
        /// Shared.Instance.IsAllowParticipants. The finally block clears IsBusy whether or not the
        /// request fails.
        /// </summary>
        public async Task<List<ResourceType>> GetResourceTypes(string PropertyID, string ResourceTypeID)
        {
            IsBusy = true;
            try
            {
                List<ResourceType> ResourceTypes = await _client.PostJsonAsync<dynamic, List<ResourceType>>("/api/ResourceType/GetResourceTypeListByPropertyIdRoleId", new
                {
                    propertyId = PropertyID,
                    roleId = Shared.Instance.User.RoleId,
                    languagePreference = Shared.Instance.User.LanguagePreference
                }).ConfigureAwait(false);
                // If no type matches, Find yields null and the property read throws. The catch
                // logs it and IsAllowParticipants keeps its earlier value.
                if (ResourceTypes != null)
                    Shared.Instance.IsAllowParticipants = ResourceTypes.Find(w => w.ResourceTypeId == ResourceTypeID).AllowParticipants;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
            return null;
        }

        /// <summary>
        /// Sends the new scan code for the resource. An exception leaves a default
        /// SaveResourceResponse as the result.
        /// </summary>
        public async Task<SaveResourceResponse> UpdateScanCode(string resourceId, string scanCode)
        {
            IsBusy = true;
            SaveResourceResponse result = new SaveResourceResponse();
            try
            {
                var postJsonObject = new
                {
                    resourceId = resourceId,
                    newScanCode = scanCode
                };

                result = await _client.PostJsonAsync<dynamic, SaveResourceResponse>("/api/Resource/SaveResourceScanCodeAndImage", postJsonObject).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return result;
        }

        /// <summary>
        /// Sends the photo stream to the resource's UploadImage endpoint. It reports success only
        /// when the reply, trimmed and lower-cased, equals the expected message, so "Image upload
        /// successfully " counts. An empty reply or an exception gives false.
        /// </summary>
        public async Task<bool> UploadResourcePhoto(Stream photoSteam, string resourceId, string fileName)
        {
            IsBusy = true;
            bool result = false;
            try
            {
                string url = string.Format("/api/Resource/{0}/UploadImage", resourceId);
                // Disposing the StreamContent at the end of the try block also disposes
                // photoSteam, so the caller cannot reuse that stream afterwards.
                using var streamContent = new StreamContent(photoSteam);
                // The part is sent as application/octet-stream, with the disposition name "file"
                // in literal quotes and the caller's file name.
                streamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("binary");
                streamContent.Headers.ContentDisposition.Name = $"\"file\"";
                streamContent.Headers.ContentDisposition.FileName = fileName;
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                var fileResponse = await _client.PostHttpAsync<string>(url, streamContent, false).ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(fileResponse) && fileResponse.ToLower().Trim() == "image upload successfully")
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return result;
        }

        /// <summary>
        /// Passes baseURL, a fixed client name and AppVersionName to the helper's check. An
        /// exception returns the empty Version object created above.
        /// </summary>
        public async Task<ELBEREN.Models.Version> ValidateApiBaseUrlAndCompatibility(string baseURL)
        {
            IsBusy = true;
            ELBEREN.Models.Version version = new ELBEREN.Models.Version();
            try
            {
                version = await _client.ValidateApiBaseUrlAndCompatibility(baseURL, "RendezvousMobile", AppVersionName).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            IsBusy = false;
            return version;
        }

        /// <summary>
        /// Leaves IsBusy untouched, unlike the other calls. Any exception is logged and reported as
        /// the server being unavailable, that is, false.
        /// </summary>
        public async Task<bool> CheckServerStatus(string BaseURL)
        {
            bool isAvailable = false;
            try
            {
                isAvailable = await _client.CheckServerStatus(BaseURL).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return isAvailable;
        }
        #endregion
    }
}
