/*
 * Draws a spinner from twelve paths whose strokes always follow the control's Foreground, and
 * animates it by restarting one of twelve fade storyboards on each tick of a 0.1-second
 * DispatcherTimer, in round-robin order, so a full cycle takes 1.2 seconds. The timer runs only
 * while the control is visible. It is re-checked on Loaded and on visibility changes, and stopped
 * on Unloaded. A parallel flag array records which storyboards were begun, so each one can be
 * removed before it restarts or when the timer stops.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Obrotro.Presentation.Controls
{
    public partial class ProgressSpinner
    {
        #region Properties

        #region StoryboardInterval

        private static readonly TimeSpan StoryboardInterval = TimeSpan.FromSeconds(0.1);

        #endregion

        #region StoryboardCount

        const int StoryboardCount = 12;

        #endregion

        #region Paths

        /// <summary>
        /// Indexed 0 to 11 in the same order as the storyboards, though each tick only animates
        /// through its storyboard.
        /// </summary>
        private readonly System.Windows.Shapes.Path[] _paths;

        #endregion

        #region Storyboards

        private readonly Storyboard[] _storyboards;

        #endregion

        #region RunningStoryboards

        /// <summary>
        /// True between Begin and Remove for the storyboard at the same index, so Remove is skipped
        /// for storyboards that were never started.
        /// </summary>
        private readonly bool[] _runningStoryboards;

        #endregion

        #region Timer

        private readonly DispatcherTimer _timer;

        #endregion

        #region NextFade

        /// <summary>
        /// Index of the storyboard the next tick restarts, always in 0..11.
        /// </summary>
        private int _nextFade;

        #endregion

        #endregion

        #region Constructors

        public ProgressSpinner()
        {
            InitializeComponent();
            _paths = new[]
            {
                Path1,
                Path2,
                Path3,
                Path4,
                Path5,
                Path6,
                Path7,
                Path8,
                Path9,
                Path10,
                Path11,
                Path12,
            };
            // Storyboards are looked up by resource key, so FindResource throws during
            // construction if any of the twelve keys cannot be resolved.
            _storyboards = Enumerable.Range(1, StoryboardCount).Select(i => (Storyboard)FindResource("Fade" + i)).ToArray();
            _runningStoryboards = new bool[StoryboardCount];
            _timer = new DispatcherTimer
            {
                Interval = StoryboardInterval,
            };
            _timer.Tick += Tick;
            IsVisibleChanged += (_, _) => StartStopTimer();
            Loaded += (_, _) => StartStopTimer();
            Unloaded += (_, _) => StopTimer();
            // Copies the current Foreground once _paths exists; later changes arrive through
            // OnPropertyChanged.
            UpdateForegroundColor();
        }

        #endregion

        #region Control overrides

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Any Foreground change reaches here, including one inherited from a parent.
            if (e.Property == ForegroundProperty)
            {
                UpdateForegroundColor();
            }
        }

        #endregion

        #region Private members

        private void UpdateForegroundColor()
        {
            foreach (var path in _paths)
            {
                path.Stroke = Foreground;
            }
        }

        private void StartTimer()
        {
            if (!_timer.IsEnabled)
            {
                _timer.Start();
            }
        }

        private void StopTimer()
        {
            // Storyboards are only cleaned up when the timer was actually running, so repeated
            // stop calls do nothing.
            if (_timer.IsEnabled)
            {
                _timer.Stop();
                for (var i = 0; i < StoryboardCount; i++)
                {
                    StopStoryboard(i);
                }
            }
        }

        private void StartStopTimer()
        {
            if (IsVisible)
            {
                StartTimer();
            }
            else
            {
                StopTimer();
            }
        }

        private void Tick(object sender, EventArgs e)
        {
            var fade = _nextFade;
            // Removes the previous run of this storyboard before beginning it again, so the fade
            // always restarts from the beginning.
            StopStoryboard(fade);
            // Begins the storyboard as controllable, which lets StopStoryboard remove it later
            // with the same containing object.
            _storyboards[fade].Begin(this, true);
            _runningStoryboards[fade] = true;
            // Wraps around, for example from 11 to (11 + 1) % 12 = 0.
            _nextFade = (fade + 1) % StoryboardCount;
        }

        private void StopStoryboard(int fade)
        {
            if (!_runningStoryboards[fade])
            {
                return;
            }
            _storyboards[fade].Remove(this);
            _runningStoryboards[fade] = false;
        }
        #endregion
    }
}
