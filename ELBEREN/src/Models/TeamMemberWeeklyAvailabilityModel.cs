/*
 * Holds a team member's row for a weekly view: name, initial and photo, with TeamMemberWeeklyData
 * holding TeamMemberWeeklyDataModel entries. Only TeamMemberPhoto and RandomBackgroundColor raise
 * PropertyChanged; the other members change without notifying bindings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace ELBEREN.Models
{
    public class TeamMemberWeeklyAvailabilityModel : INotifyPropertyChanged
    {
        public string TeamMemberName { get; set; }
        public string TeamMemberNameInitial { get; set; }
        public string TeamMemberProfileImageFileName { get; set; }

        private ImageSource teamMemberPhoto;
        public ImageSource TeamMemberPhoto
        {
            get { return teamMemberPhoto; }
            set
            {
                teamMemberPhoto = value;
                FirePropertyChanged("TeamMemberPhoto");
            }
        }
        /// <summary>
        /// Not linked to TeamMemberPhoto, so setting a photo does not change it.
        /// </summary>
        public bool IsTeamMemberPhotoVisible { get; set; }

        private Color randomBackgroundColor;
        public Color RandomBackgroundColor
        {
            get { return randomBackgroundColor; }
            set { randomBackgroundColor = value; FirePropertyChanged("RandomBackgroundColor"); }
        }

        /// <summary>
        /// Initialised empty, so entries can be added without a null check.
        /// </summary>
        public List<TeamMemberWeeklyDataModel> TeamMemberWeeklyData { get; set; } = new List<TeamMemberWeeklyDataModel>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string propertyName)
        {
            // The null-conditional call reads the handler once, so it does not throw when no
            // handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    public class TeamMemberWeeklyDataModel
    {
        public char CurrentDayInitial { get; set; }
        public int CurrentDayStatus { get; set; }
        public Color CurrentDayStatusColor { get; set; }
        public bool IsWeekendCrossVisible { get; set; }
    }
}
