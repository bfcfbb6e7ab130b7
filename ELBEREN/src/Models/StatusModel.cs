/*
 * Represents a status entry that binds to the UI. IsIconVisible, StatusColor and BorderStatusColor
 * raise PropertyChanged on every set, even when the value does not change, while StatusId,
 * StatusName and StatusColorCode are plain properties that raise nothing.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ELBEREN.Models
{
    public class StatusModel : INotifyPropertyChanged
    {
        public int StatusId { get; set; }
        public string StatusName { get; set; }
        private bool isIconVisible { get; set; }
        public bool IsIconVisible
        {
            get { return isIconVisible; }
            set { isIconVisible = value; FirePropertyChanged("IsIconVisible"); }
        }
        public string StatusColorCode { get; set; }
        private Color statusColor;
        /// <summary>
        /// StatusColorCode is a separate string, and setting it does not update this Color.
        /// </summary>
        public Color StatusColor
        {
            get { return statusColor; }
            set { statusColor = value; FirePropertyChanged("StatusColor"); }
        }

        /// <summary>
        /// Starts at a fixed hex colour, so a border shows before any status colour is assigned.
        /// </summary>
        private Color borderStatusColor = Color.FromHex("#D5D8DF");
        public Color BorderStatusColor
        {
            get { return borderStatusColor; }
            set { borderStatusColor = value; FirePropertyChanged("BorderStatusColor"); }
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
