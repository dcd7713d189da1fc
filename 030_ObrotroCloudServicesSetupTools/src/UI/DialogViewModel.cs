using System.Windows.Input;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// View model of a dialog window with a header and a Cancel command that closes it.
    /// </summary>
    public abstract class DialogViewModel : WindowViewModel
    {
        protected DialogViewModel()
        {
            CancelCommandInternal = new DialogCommand(InvokeCloseAction);
        }

        public string HeaderTitle
        {
            get { return Get(() => HeaderTitle); }
            protected set { Set(() => HeaderTitle, value); }
        }

        public string HeaderSubtitle
        {
            get { return Get(() => HeaderSubtitle); }
            protected set { Set(() => HeaderSubtitle, value); }
        }

        public ICommand CancelCommand => CancelCommandInternal;

        /// <summary>
        /// The Cancel command; a dialog turns it off while it must not be cancelled.
        /// </summary>
        protected DialogCommand CancelCommandInternal { get; }
    }
}
