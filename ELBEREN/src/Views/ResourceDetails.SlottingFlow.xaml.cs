/*
 * Code-behind for a resource detail page in a slotting flow. When the page appears, it gets its
 * view model, shows the booking date, blocks the resource and loads its auto add-ons. If a floor
 * plan context is set, it also refreshes whether participants are allowed. It then loads services
 * off the UI thread and sets button visibility on the main thread. Both click handlers use the
 * ViewModel that OnAppearing assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using ELBEREN.Models;
using ELBEREN.Services;
using ELBEREN.ViewModels;
using NodaTime;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceDetails : ContentPage
    {
        public ResourceDetails()
        {
            InitializeComponent();
        }

        private async void ButtonService_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                var buttonService = sender as Button;
                // The resource id comes from the button's AutomationId, and an empty id ends the
                // tap silently.
                var servicesForResourceId = buttonService.AutomationId;

                if (string.IsNullOrEmpty(servicesForResourceId))
                    return;

                var popupLoader = new PopupLoadingWindow();

                ViewModel.HandleSlottingServiceTapped(servicesForResourceId, popupLoader);
            }
            catch (Exception exception)
            {
                // Errors are logged rather than rethrown, including the one raised when the sender
                // is not a Button, so nothing escapes this async void handler.
                Common.LogHelper.TrackException(exception, new Dictionary<string, string>()
                {
                    {"method name","ButtonService_ClickedAsync in ResourceDetails"},
                    {"extra", "user data"},
                });
            }

        }

        private void BtnContinue_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.Resource.IsBooked)
            {
                MessagingCenter.Send(this, "ShowBookingsPage");
            }
            else
            {
                // This reads the page just beneath this one, so the stack is expected to hold at
                // least two pages.
                var previousPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                if (previousPage.GetType().Name == "BookingsPage")
                {
                    Navigation.PopAsync(true);
                }
                else
                {
                    Navigation.PopToRootAsync();

                    //Send message to parent page to refresh the listview after Order taken for respurce
                    MessagingCenter.Send(this, "ConsumeParentResource");
                }
            }
        }

        protected override async void OnAppearing()
        {
            var resourceDetail = BindingContext as Resource;
            try
            {
                ViewModel = ServiceLocator.Current.GetInstance<ResourceDetailViewModel>();
                ViewModel.Resource = BindingContext as Resource;

                BookingDate.Text = ViewModel.GetLongFormatDate(resourceDetail.BookingDate); 
                
                // The block result is kept to decide later whether the action buttons are shown.
                var blockResourceResult = await ViewModel.BlockResource();
                await ViewModel.CheckAndGetResourceAutoAddons(resourceDetail.ResourceId);

                ViewModel.IsLoaderVisibleinDetail = true;

                // IsAllowParticipants is refreshed only when both ids are present and a matching
                // resource type is found; otherwise the earlier shared value stays.
                if (Shared.Instance.FloorPlanToMobile != null && 
                !string.IsNullOrEmpty(Shared.Instance.FloorPlanToMobile.PropertyId) && 
                !string.IsNullOrEmpty(Shared.Instance.FloorPlanToMobile.ResourceTypeId))
                {
                    var resourcetypes = await ViewModel.GetResourceTypes(Shared.Instance.FloorPlanToMobile.PropertyId);
                    if (resourcetypes != null && resourcetypes.Any())
                    {
                        var resource = resourcetypes.FirstOrDefault(x => x.ResourceTypeId == Shared.Instance.FloorPlanToMobile.ResourceTypeId);
                        
                        if (resource != null)
                            Shared.Instance.IsAllowParticipants = resource.AllowParticipants;
                    }
                }

                // Because of ConfigureAwait(false), the code after this may continue off the UI
                // thread, which is why the view updates below are posted to the main thread.
                await System.Threading.Tasks.Task.Run(async () => await GetServicesForResource()).ConfigureAwait(false);
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnAttendees.IsVisible = Shared.Instance.IsAllowParticipants;
                    buttonLayout.IsVisible = blockResourceResult;
                    resourceDetail.IsBusy = false;
                });
            }
            catch (Exception exc)
            {
                // IsBusy is cleared here too, so a failure does not leave the resource marked
                // busy.
                resourceDetail.IsBusy = false;
                ViewModel.HandleExceptionResponse(exc);
            }
            
        }

        private async System.Threading.Tasks.Task GetServicesForResource()
        {
			await ViewModel.GetServicesForResource();
		}
    }
}
