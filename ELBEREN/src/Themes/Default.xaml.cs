/*
 * Loads a theme resource dictionary, then overwrites app-wide color resources: first with fixed
 * navbar defaults, then with any client colors stored as hex strings in
 * Application.Current.Properties. Each stored key feeds one or more resource keys, so one saved
 * value recolors several UI elements at once. The stored keys are checked in a fixed order. A
 * failure while reading or parsing is reported to App Center and stops the remaining overrides,
 * but colors already written stay in place.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ELBEREN.ViewModels;
namespace ELBEREN.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Default : ResourceDictionary
    {
        public BaseViewModel ViewModel;
        public Dictionary<string, string> ReplaceMap { get; set; }

        public Default()
        {
            InitializeComponent();
            // These defaults are written before GetDynamicThemeColors runs, so a stored client
            // background or section-3 color replaces them; when no such value is stored, these
            // defaults stay.
            Application.Current.Resources["Navbarcolor"] = Color.FromHex("#2e4595");
            Application.Current.Resources["NavbarTxtcolor"] = Color.FromHex("#FFFFFF");
            // The method is public, so it can be called again later to re-apply the stored colors
            // over the current resources.
            GetDynamicThemeColors();
        }
        public void GetDynamicThemeColors()
        {
            try
            {
                // An override applies only when the key exists and its string form is non-empty. A
                // stored null value makes ToString throw, which goes to the catch and skips every
                // later section.
                if (Application.Current.Properties.ContainsKey("ClientBackGroundColor") && !string.IsNullOrEmpty(Application.Current.Properties["ClientBackGroundColor"].ToString()))
                {
                    // FromHex takes a string such as "#2e4595". This one client color drives the
                    // navbar, the dark background and Primary together.
                    Application.Current.Resources["Navbarcolor"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                    Application.Current.Resources["DarkBackgroundColor"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                    Application.Current.Resources["Primary"] = Color.FromHex(Application.Current.Properties["ClientBackGroundColor"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("MobileGlobalSection1Colour") && !string.IsNullOrEmpty(Application.Current.Properties["MobileGlobalSection1Colour"].ToString()))
                {
                    Application.Current.Resources["ButtonColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection1Colour"].ToString());
                    Application.Current.Resources["SubHeaderBGColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection1Colour"].ToString());
                    Application.Current.Resources["Active"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection1Colour"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("MobileGlobalSection2Colour") && !string.IsNullOrEmpty(Application.Current.Properties["MobileGlobalSection2Colour"].ToString()))
                {
                    Application.Current.Resources["LightBackgroundColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection2Colour"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("MobileGlobalSection3Colour") && !string.IsNullOrEmpty(Application.Current.Properties["MobileGlobalSection3Colour"].ToString()))
                {
                    Application.Current.Resources["SubHeaderButtonTextColour"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection3Colour"].ToString());
                    Application.Current.Resources["HeaderTextColour"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection3Colour"].ToString());
                    // This section-3 color also replaces the white NavbarTxtcolor default set in
                    // the constructor.
                    Application.Current.Resources["NavbarTxtcolor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection3Colour"].ToString());
                    Application.Current.Resources["ButtonTextColour"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection3Colour"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("MobileGlobalSection4Colour") && !string.IsNullOrEmpty(Application.Current.Properties["MobileGlobalSection4Colour"].ToString()))
                {
                    Application.Current.Resources["IntervalBgColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection4Colour"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("MobileGlobalSection5Colour") && !string.IsNullOrEmpty(Application.Current.Properties["MobileGlobalSection5Colour"].ToString()))
                {
                    Application.Current.Resources["SubHeaderDateTimeBGColor"] = Color.FromHex(Application.Current.Properties["MobileGlobalSection5Colour"].ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions, for example from a malformed hex string, are reported rather than
                // rethrown, so a bad stored color does not make theme creation fail.
                Crashes.TrackError(ex);
            }
        }
    }
}
