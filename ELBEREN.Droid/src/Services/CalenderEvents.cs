// Stand-in for the device calendar (a device service): the stand-in device keeps its
// appointments in memory, so a search only meets events added while the app runs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELBEREN.Contracts;
using ELBEREN.Droid.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(CalenderEvents))]
namespace ELBEREN.Droid.Services
{
    public class CalenderEvents : ICalenderEvents
    {
        private static readonly List<(DateTime Start, DateTime End)> appointments = new List<(DateTime Start, DateTime End)>();

        public Task<bool> AddAppointment(DateTime startDate, DateTime expireDate, string title, string notes)
        {
            lock (appointments)
            {
                appointments.Add((startDate, expireDate));
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// True when a kept appointment has exactly the given start and end.
        /// </summary>
        public Task<bool> EventExists(DateTime startDate, DateTime expireDate)
        {
            lock (appointments)
            {
                return Task.FromResult(appointments.Contains((startDate, expireDate)));
            }
        }
    }
}
