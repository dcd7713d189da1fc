using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Obrotro.Console.CommonControls.DialogHost;

namespace Obrotro.Windows
{
    /// <summary>
    /// Runs a piece of work off the UI thread while the caller waits (the UI keeps running; with UseProgressDialog a
    /// modal progress window with Title and Message is shown), then raises RunWorkerCompleted on the caller's thread
    /// with the work's exception, if any. RunWorkerAsync returns only after that.
    /// </summary>
    public sealed class TaskProcessor
    {
        private readonly IDialogHost _dialogHost;

        public TaskProcessor(IDialogHost dialogHost)
        {
            _dialogHost = dialogHost;
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public bool UseProgressDialog { get; set; }

        public event DoWorkEventHandler DoWork;

        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        public void RunWorkerAsync()
        {
            var args = new DoWorkEventArgs(null);
            Exception error = null;
            var task = Task.Run(() =>
            {
                try
                {
                    DoWork?.Invoke(this, args);
                }
                catch (Exception e)
                {
                    error = e;
                }
            });

            var dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
            if (dispatcher != null)
            {
                if (UseProgressDialog && _dialogHost != null)
                {
                    var window = new Window
                    {
                        Title = Title,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        ResizeMode = ResizeMode.NoResize,
                        Content = new StackPanel
                        {
                            Margin = new Thickness(12),
                            Children =
                            {
                                new TextBlock { Text = Message, Margin = new Thickness(0, 0, 0, 8) },
                                new ProgressBar { IsIndeterminate = true, Width = 300, Height = 16 }
                            }
                        }
                    };
                    task.ContinueWith(t => dispatcher.BeginInvoke(new System.Action(window.Close)));
                    if (!task.IsCompleted)
                    {
                        _dialogHost.ShowDialog(window);
                    }
                }
                // Keeps the UI thread's messages running until the work is done.
                var frame = new DispatcherFrame();
                task.ContinueWith(t => frame.Continue = false);
                if (!task.IsCompleted)
                {
                    Dispatcher.PushFrame(frame);
                }
            }
            task.Wait();
            RunWorkerCompleted?.Invoke(this, new RunWorkerCompletedEventArgs(args.Result, error, args.Cancel));
        }
    }
}
