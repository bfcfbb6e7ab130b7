/*
 * Receives the broadcast sent when the managed app restrictions change, and copies MDM_APIURL and
 * MDM_COMPANYKEY into Shared when they are present. Unlike MainActivity.GetMDMAppConfig, it does
 * not check for blank values, clear saved logins or switch pages. Exceptions are reported to App
 * Center.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms;

namespace ELBEREN.Droid.Services
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new string[] { "android.intent.action.APPLICATION_RESTRICTIONS_CHANGED" })]
    public class RestrictionsChangedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                // The action is checked so any other intent delivered to this receiver is ignored.
                if (intent.Action == Intent.ActionApplicationRestrictionsChanged)
                {
                    Bundle appRestrictions = ((RestrictionsManager)context.GetSystemService(Context.RestrictionsService)).ApplicationRestrictions;
                    if (appRestrictions.ContainsKey("MDM_APIURL"))
                    {
                        Models.Shared.Instance.MDMAppConfig_ApiUrl = appRestrictions.GetString("MDM_APIURL");
                    }

                    if (appRestrictions.ContainsKey("MDM_COMPANYKEY"))
                    {
                        Models.Shared.Instance.CompanyKey = appRestrictions.GetString("MDM_COMPANYKEY");
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
    }
}
