// Stands in for the device calendar behind ICalenderEvents: appointments are kept in this process.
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
        private readonly List<(DateTime Start, DateTime End, string Title, string Notes)> appointments = new List<(DateTime, DateTime, string, string)>();

        public Task<bool> AddAppointment(DateTime startDate, DateTime expireDate, string title, string notes)
        {
            lock (appointments)
            {
                appointments.Add((startDate, expireDate, title, notes));
            }
            return Task.FromResult(true);
        }

        public Task<bool> EventExists(DateTime startDate, DateTime expireDate)
        {
            lock (appointments)
            {
                return Task.FromResult(appointments.Exists(a => a.Start == startDate && a.End == expireDate));
            }
        }
    }
}
