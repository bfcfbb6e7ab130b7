/*
 * Represents one day in a user's weekly availability view. Only CurrentDayStatusColor,
 * CurrentDayInitial and CurrentDay raise PropertyChanged; the date, month, year, weekday name,
 * status and weekend flag change silently.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ELBEREN.Models
{
    public class UserWeeklyAvailabilityModel : INotifyPropertyChanged
    {
        /// <summary>
        /// CurrentDateString, CurrentMonth, CurrentYear and CurrentDay are set on their own, not
        /// derived from CurrentDate, so whoever fills the object must keep them consistent.
        /// </summary>
        public DateTime CurrentDate { get; set; }
        public string CurrentDateString { get; set; }
        public int CurrentMonth { get; set; }
        public string Dayoftheweek { get; set; }

        private Color currentDayStatusColor;
        public Color CurrentDayStatusColor
        {
            get { return currentDayStatusColor; }
            set { currentDayStatusColor = value; FirePropertyChanged("CurrentDayStatusColor"); }
        }

        public int CurrentYear { get; set; }
        /// <summary>
        /// An int with no link to CurrentDayStatusColor, so changing it does not recolour anything.
        /// </summary>
        public int CurrentDayStatus { get; set; }

        private char currentDayInitial;
        public char CurrentDayInitial
        {
            get { return currentDayInitial; }
            set { currentDayInitial = value; FirePropertyChanged("CurrentDayInitial"); }
        }

        public bool IsWeekendCrossVisible { get; set; }

        private int currentDay;
        public int CurrentDay
        {
            get { return currentDay; }
            set { currentDay = value; FirePropertyChanged("CurrentDay"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
