/*
 * Admin resource search page: as the user types, it asks the view model for matching resources and
 * lists their names, and picking one loads that resource's details and opens an update page for
 * it. The view model comes from the service locator and is also the binding context. The typing
 * handler stores the full result set in a field, and the selection handler looks the picked row up
 * there by ResourceId. Exceptions in either handler go to crash tracking instead of propagating.
 */
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models.Admin;
using ELBEREN.Utilities;
using ELBEREN.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ELBEREN.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindResource : ContentPage
    {
        public AdminResourceViewModel ViewModel;
        /// <summary>
        /// Holds every match from the latest search, not just the rows shown, so selection can
        /// resolve any listed item.
        /// </summary>
        private List<Models.Admin.SearchResource> searchedResourceList;

        private bool isItemSeletedFromList = false;

        private string selectedResourceName;
        
        public FindResource()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, GeneralConstants.BACK);

            ViewModel = ServiceLocator.Current.GetInstance<AdminResourceViewModel>();

            // Creates the shared search criteria only when none exists, so an existing one is
            // kept.
            if (Models.Shared.Instance.SearchCriteria == null)
            {
                Models.Shared.Instance.SearchCriteria = new Models.SearchCriteria();
            }

            //Automatically show the Keyboard.

            find_Resource.Focus();

            BindingContext = ViewModel;
        }

        async void find_Resource_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                String keyword = find_Resource.Text.Trim();

                // Searches only for admin users and at least three characters after trimming; for
                // example, "ab " trims to "ab" (2 characters), so the list is cleared instead.
                if (Models.Shared.Instance.User.IsAdmin && keyword != null && keyword.Length >= 3 && !isItemSeletedFromList
                    && find_Resource.Text != selectedResourceName)
                {
                    selectedResourceName = "";
                    // Each row's text is bound to the result's Name property.
                    var dataTemplate = new DataTemplate(typeof(TextCell));
                    dataTemplate.SetBinding(TextCell.TextProperty, "Name");
                    resourceList.ItemTemplate = dataTemplate;

                    searchedResourceList = await ViewModel.SearchResource(keyword);
                    if (searchedResourceList != null && searchedResourceList.Count > 0)
                    {
                        // Shows at most the first 20 results; with 35 matches, 20 appear while all
                        // 35 stay in searchedResourceList.
                        resourceList.ItemsSource = searchedResourceList.Take(20).ToList();
                    }
                    else
                    {
                        resourceList.ItemsSource = null;
                    }
                }
                else
                {
                    resourceList.ItemsSource = null;
                }

                if (keyword != null && keyword.Length == 0)
                {
                    isItemSeletedFromList = false;
                }

                isItemSeletedFromList = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        async void resourceList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                Models.Admin.SearchResource selectedItem = (Models.Admin.SearchResource)e.SelectedItem;
                // Matches on ResourceId against the full result list rather than using the tapped
                // object directly.
                Models.Admin.SearchResource searchedResource = searchedResourceList.Where(
                                        w => w.ResourceId == selectedItem.ResourceId)
                                        .FirstOrDefault();

                if (searchedResource != null && !string.IsNullOrEmpty(searchedResource.ResourceId))
                {
                    Models.Booking.ResourceItem resourceItem = await ViewModel.GetResourceDetail(searchedResource.ResourceId);
                    // Resource types are fetched only when both property and type ids are set; the
                    // update page opens either way.
                    if (resourceItem.PropertyId != null && resourceItem.ResourceTypeId != null)
                    {
                        await ViewModel.GetResourceTypes(resourceItem.PropertyId, resourceItem.ResourceTypeId);
                    }

                    await Navigation.PushAsync(new UpdateResource(resourceItem));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
