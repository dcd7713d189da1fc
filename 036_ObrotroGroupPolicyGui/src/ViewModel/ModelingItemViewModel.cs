using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Windows.Threading;
using System.Globalization;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Gui.Resources;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// One row in the modeling report list. It copies the display fields from the model and formats
    /// the refresh time as a relative age.
    /// </summary>
    public class ModelingItemViewModel: INotifyPropertyChanged
    {
        public ModelingItemViewModel(ModelingListModel modeling)
        {
            Name = modeling.Name;
            LastRefreshed = modeling.LastRefreshed;
            Computer = modeling.Computer;
            User = modeling.User;
            Modeling = modeling;
        }

        #region Public Properties
        /// <summary>
        /// The name of the modeling report.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The user used to generate the modeling report. Can be an empty string if the user
        /// generated this modeling report chose not to select a user.
        /// </summary>
        public string User { get; private set; }

        /// <summary>
        /// The computer used to generate the modeling report. Can be an empty string if the user
        /// generated this modeling report chose not to select a computer.
        /// </summary>
        public string Computer { get; private set; }

        /// <summary>
        /// Store the full modeling item for when a LV requests a
        /// full ModelingItemViewModel to do certain things with.
        /// </summary>
        public ModelingListModel Modeling { get; private set; }

        /// <summary>
        /// The time since this modeling item has been refreshed
        /// </summary>
        private DateTime _lastRefreshed;
        public DateTime LastRefreshed
        {
            get
            {
                return _lastRefreshed;
            }
            private set
            {
                // Assigning an equal value raises no notification.
                if (_lastRefreshed == value) return;
                _lastRefreshed = value;
                OnPropertyChanged("LastRefreshed");
            }
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        public string LastRefreshedAsString
        {
            get
            {
                // A timestamp in the future counts as zero elapsed time. For example, 26 hours
                // elapsed gives Days 1 and uses the singular day string.
                var when = LastRefreshed <= DateTime.Now ? DateTime.Now - LastRefreshed : new TimeSpan(0,0,0);
                var strDays = when.Days == 1 ? Strings.StudioModeling_TimeAgo_DenominationDay(when.Days) : Strings.StudioModeling_TimeAgo_DenominationDays(when.Days);
                var strHours = when.Hours == 1 ?  Strings.StudioModeling_TimeAgo_DenominationHour(when.Hours) : Strings.StudioModeling_TimeAgo_DenominationHours(when.Hours);
                var strMinutes = when.Minutes == 1 ? Strings.StudioModeling_TimeAgo_DenominationMinute(when.Minutes) : Strings.StudioModeling_TimeAgo_DenominationMinutes(when.Minutes);

                // Under one day, minutes are shown below one hour and hours otherwise, with the
                // remainder dropped. For example, 2 h 40 m shows as 2 hours. Zero minutes uses the
                // plural string.
                if (when.Days < 1)
                {
                    return string.Format(CultureInfo.InvariantCulture, when.Hours < 1 ? strMinutes : strHours);

                }
                // From 7 days on, the date is shown in the current culture's short format. Between
                // 1 and 6 days, only whole days are shown.
                return when.Days >= 7 ? LastRefreshed.ToShortDateString() : string.Format(CultureInfo.InvariantCulture, strDays);
            }
        }

        public void Update()
        {
            // The text depends on DateTime.Now, so callers raise this notification to have
            // bindings read it again.
            OnPropertyChanged("LastRefreshedAsString");
        }

        /// <summary>
        /// Implements INotifyPropertyChanged.PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Triggers the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">the name of the data source property</param>
        void OnPropertyChanged(string propertyName)
        {
            // Any LastRefreshed change also raises LastRefreshedAsString, which is raised first.
            if (propertyName == "LastRefreshed")
            {
                OnPropertyChanged("LastRefreshedAsString");
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
