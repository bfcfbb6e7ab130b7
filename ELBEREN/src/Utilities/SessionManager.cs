using System;
using ELBEREN.Models;
using Xamarin.Forms;

namespace ELBEREN.Utilities
{
    /// <summary>
    /// The signed-in user's session. It starts at login and every touch extends it; it ends when the
    /// user logs out, or once it has gone unused for Timeout the user is told (SESSIONTITLE,
    /// SESSIONMESSAGE) and logged out.
    /// </summary>
    public class SessionManager
    {
        public static SessionManager Instance { get; } = new SessionManager();

        public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(20);

        private int session;
        private bool isActive;
        private DateTime lastActivity;

        public void StartSession()
        {
            int current = ++session;
            isActive = true;
            ExtendSession();
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!isActive || current != session || Shared.Instance.User == null)
                    return false;
                if (DateTime.UtcNow - lastActivity < Timeout)
                    return true;
                EndSession();
                Application.Current.MainPage.DisplayAlert(GeneralConstants.SESSIONTITLE, GeneralConstants.SESSIONMESSAGE, MessageConstants.Alert_Ok);
                PageHelper.LogOut();
                return false;
            });
        }

        public void ExtendSession()
        {
            lastActivity = DateTime.UtcNow;
        }

        public void EndSession()
        {
            isActive = false;
        }
    }
}
