/*
 * Contract that returns the device's current orientation as a DeviceOrientations value.
 */
namespace ELBEREN.Contracts
{
    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
