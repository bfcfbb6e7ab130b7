/*
 * Device orientation values; Undefined is the first and default value.
 */
namespace ELBEREN.Contracts
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait,
    }
}
