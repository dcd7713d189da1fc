/*
 * Holds the state of a search box and debounces typing. Each SearchText change restarts a
 * one-second timer. When the timer fires, Update sets IsSearchActive from the text and calls the
 * owner's Execute or Cancel delegate. Clear, which CancelCommand also runs, stops the timer,
 * empties the text and runs Update at once. Values live in a PropertyBag whose change events are
 * re-raised as PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.Presentation.Input;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class SearchViewModel : INotifyPropertyChanged
    {
        public SearchViewModel()
        {
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            // The command parameter is ignored.
            CancelCommand = new RelayCommand((o) => Clear());

            //  Create the timer
            var interval = TimeSpan.FromSeconds(1.0);
            Timer = new DispatcherTimer(interval, DispatcherPriority.Normal, (s, e) => TimerCallback(), Dispatcher.CurrentDispatcher);
        }

        PropertyBag PropertyBag { get; set; } 

        #region Exposed Model 

        public bool SearchHasFocus 
        {
            get
            {
                return PropertyBag.Get<bool>("SearchHasFocus");
            }
            set
            {
                PropertyBag.Set("SearchHasFocus", value);
            }
        }

        public string SearchText 
        {
            get
            {
                return PropertyBag.Get<string>("SearchText");
            }
            set
            {
                PropertyBag.Set("SearchText", value);
            }
        }

        public string SearchHintText
        {
            get
            {
                return PropertyBag.Get<string>("SearchHintText");
            }
            set
            {
                PropertyBag.Set("SearchHintText", value);
            }
        }

        public bool IsSearchActive
        {
            get
            {
                return PropertyBag.Get<bool>("IsSearchActive");
            }
            private set
            {
                PropertyBag.Set("IsSearchActive", value);
            }
        }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Both delegates are optional; Update skips whichever is null.
        /// </summary>
        public Action Execute { get; set; }

        public Action Cancel { get; set; }

        #endregion

        #region Methods

        public void Clear()
        {
            // Update runs right away here. A countdown restarted by the text change later reaches
            // Update with search already inactive, so it calls neither delegate.
            Timer.Stop();

            SearchText = null;
            Update();
        }

        #endregion
 
        #region Delay

        DispatcherTimer Timer { get; set; }

        private void TimerCallback()
        {
            Timer.Stop();

            Update();
        }

        #endregion

        #region Update

        /// <summary>
        /// Execute runs on every update that has text, even if search was already active, so each
        /// debounced edit searches again. Cancel runs only when search goes from active to
        /// inactive. Example: "ab" gives Execute, clearing it gives Cancel, and a further empty
        /// update does nothing.
        /// </summary>
        private void Update()
        {
            var text = SearchText;
            // The previous state is read before it is overwritten, to detect the
            // active-to-inactive transition.
            var active = IsSearchActive;

            //  Active?
            var isActive = (!string.IsNullOrEmpty(text));
            IsSearchActive = isActive;

            if (isActive)
            {
                Execute?.Invoke();
            }
            else if (active)
            {
                Cancel?.Invoke();
            }
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            switch (name) 
            {
                // Typing "abc" with gaps under one second restarts the countdown each time, so
                // Update runs once, a second after the last keystroke.
                case "SearchText":
                    Timer.Stop();
                    Timer.Start();
                    break;
            }

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
