/*
 * Implements the app's IPermissionHelper on Android by checking and requesting camera permission
 * through the Plugin.Permissions CrossPermissions API. Each call stores its callback in a shared
 * field and delivers the result through it. The bool-returning overload wraps the callback form
 * and returns the captured result. Exceptions are reported to App Center Crashes and passed to the
 * caller as false.
 */
using System;
using System.Threading.Tasks;
using Android;
using Microsoft.AppCenter.Crashes;
using ELBEREN.Contracts;
using ELBEREN.Droid.Renderers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

[assembly: Dependency(typeof(PermissonsHelper))]

namespace ELBEREN.Droid.Renderers
{
    public class PermissonsHelper : IPermissionHelper
    {
        private Action<bool> _onFinished;

        /// <summary>
        /// Prompts for camera access only when it is not already granted; true means access was
        /// granted either before or after the prompt.
        /// </summary>
        public async Task GetDevicePermissions(Action<bool> callback)
        {
            _onFinished = callback;
            try
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (cameraStatus != PermissionStatus.Granted)
                {
                    var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    if (status[Permission.Camera] != PermissionStatus.Granted)
                    {
                        _onFinished.Invoke(false);
                        return;
                    }

                    _onFinished.Invoke(true);
                    return;
                }

                _onFinished.Invoke(true);
            }
            catch (Exception ex)
            {
                _onFinished.Invoke(false);
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Asks for camera access without checking the current status first, and reports false for
        /// any result other than Granted.
        /// </summary>
        public async Task RequestDevicePermissions(Action<bool> callback)
        {
            _onFinished = callback;
            try
            {
                var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                if (status[Permission.Camera] != PermissionStatus.Granted)
                {
                    _onFinished.Invoke(false);
                    return;
                }

                _onFinished.Invoke(true);
            }
            catch (Exception ex)
            {
                _onFinished.Invoke(false);
                Crashes.TrackError(ex);
            }
        }

        public async Task<bool> GetDevicePermissions()
        {
            var granted = false;
            // The callback runs inside the awaited call, so granted holds its result once the
            // await completes.
            await GetDevicePermissions(result => granted = result);
            return granted;
        }
    }
}
