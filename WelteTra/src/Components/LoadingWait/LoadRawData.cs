using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SelneTro.Translation;

namespace WelteTra.Components.LoadingWait
{
    /// <summary>
    /// Progress dialog over a background work: the work reports its step (and the name of the item) and
    /// the dialog closes when the work ends. Cancel asks the work to stop.
    /// </summary>
    public class LoadRawData : Window
    {
        #region Fields
        private readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private readonly ProgressBar _progressBar = new ProgressBar { Height = 6, Minimum = 0 };
        private readonly TextBlock _itemName = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        #endregion

        #region Constructor
        public LoadRawData()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Height;
            Width = 360;
            ShowInTaskbar = false;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;

            var cancel = new Button { Content = LanguageExtend._T("Common_Cancel"), MinWidth = 96, HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            cancel.Click += (s, e) => _worker.CancelAsync();
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(_itemName);
            panel.Children.Add(_progressBar);
            panel.Children.Add(cancel);
            Content = panel;

            _worker.ProgressChanged += (s, e) =>
            {
                _progressBar.Value = e.ProgressPercentage + 1;
                _itemName.Text = e.UserState as string;
            };
            _worker.RunWorkerCompleted += (s, e) => Close();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The number of steps the work reports.
        /// </summary>
        public void SetMaxnum(int maxnum)
        {
            _progressBar.Maximum = maxnum;
        }

        /// <summary>
        /// Runs <paramref name="work"/> in the background; its sender is the worker to report progress to
        /// and to read CancellationPending from.
        /// </summary>
        public void DoWork(DoWorkEventHandler work)
        {
            _worker.DoWork += work;
            _worker.RunWorkerAsync();
        }
        #endregion
    }
}
