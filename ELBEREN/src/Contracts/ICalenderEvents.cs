using System;
using System.Threading.Tasks;

namespace ELBEREN.Contracts
{
    /// <summary>
    /// Each call reports success as a bool. EventExists matches on the exact start and end, so it
    /// can be checked before AddAppointment to avoid adding the same booking twice.
    /// </summary>
    public interface ICalenderEvents
    {
        /// <summary>
        /// Adds an appointment to default program.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="expireDate"></param>
        /// <param name="title"></param>
        /// <param name="notes"></param>
        /// <returns></returns>
        Task<bool> AddAppointment(DateTime startDate, DateTime expireDate, string title, string notes);
        /// <summary>
        /// Checks whether an event exists for the given dates
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="expireDate"></param>
        /// <returns></returns>
        Task<bool> EventExists(DateTime startDate, DateTime expireDate);
    }
}
