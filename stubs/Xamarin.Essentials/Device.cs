// Stands in for Xamarin.Essentials' device facts (DeviceInfo, DevicePlatform, DeviceDisplay) and
// Permissions: the app runs as on an Android phone whose permissions are granted.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public override bool Equals(object obj) => obj is DevicePlatform other && other.name == name;

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? "";
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed to Android in this stub; Xamarin.Essentials reports the platform the app runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>A portrait 1080 × 1920 phone screen.</summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920);
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>
            /// Both calls give Granted at once in this stub; Xamarin.Essentials asks the platform,
            /// and a request may prompt the user.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class Camera : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();
    }
}
