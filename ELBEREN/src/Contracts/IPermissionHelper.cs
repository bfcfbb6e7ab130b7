using System;
using System.Threading.Tasks;

namespace ELBEREN.Contracts
{
    /// <summary>
    /// The outcome comes through the callback. The returned task only signals that the call has
    /// finished.
    /// </summary>
    public interface IPermissionHelper
    {        
        /// <summary>
        /// To get device permission for calendar, camera and storage access
        /// </summary>
        /// <returns>void</returns>
        Task GetDevicePermissions(Action<bool> callback);

        /// <summary>
        /// To request device permission for calendar, camera and storage access
        /// </summary>
        /// <returns>void</returns>
        Task RequestDevicePermissions(Action<bool> callback);
    }
}
