/*
 * Splash content that plays a start GIF chosen by the saved language, then shows an animated
 * progress bar. ComplatedAsync polls from a worker thread until the GIF has finished and the bar
 * has passed a random threshold, and then fills the bar to 100. Dispose detaches the handlers and
 * releases the GIF.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SelneTro.Controls.GifImage;
using SelneTro.Translation;

namespace WelteTra.AppStart
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingView : UserControl
    {
        GifImage gifImage;
        Storyboard updateProgressStory;
        bool gifComplete = false;
        
        public Action OnGifImage_Complated;

        /// <summary>
        /// A saved alias other than empty or "en" selects a localized file, e.g. "de" gives
        /// Images\start_de.gif. Any failure while reading the alias keeps start.gif. Inserting at
        /// index 0 puts the GIF first among the layout's children.
        /// </summary>
        public LoadingView()
        {
            InitializeComponent();
            string configPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolreVio SelneTro", "Language.ini");
            string gifPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images\\start.gif");
            try
            {
                var alias = LanguageLoader.GetSaveLanguageAlias(configPath);
                if (!string.IsNullOrEmpty(alias) && alias != "en")
                {
                    gifPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"Images\\start_{alias}.gif");
                }
            }
            catch (Exception)
            {
                
            }
            gifImage = new GifImage(gifPath);
            gifImage.Complated += GifImage_Complated;
            layout.Children.Insert(0, gifImage);
            Loaded += LoadingView_Loaded;
        }
        
        /// <summary>
        /// Begins the storyboard as controllable so Complated can stop it later. The event is
        /// raised asynchronously through BeginInvoke.
        /// </summary>
        private void GifImage_Complated(object sender, EventArgs e)
        {
            progressBar.Visibility = Visibility.Visible;
            updateProgressStory = this.Resources["ProcessStoryboard"] as Storyboard;
            updateProgressStory?.Begin(this, true);
            gifComplete = true;
            OnGifImage_Complated?.BeginInvoke(null, null);
        }

        private void LoadingView_Loaded(object sender, RoutedEventArgs e)
        {
            gifImage.StartAnimate(false);
        }

        public bool CheckComplated()
        {
            return gifComplete;
        }
        
        /// <summary>
        /// The threshold is drawn from 0 to 9. The bar is read on the UI thread every 100 ms, e.g.
        /// with a threshold of 7 the loop ends once the GIF is done and the storyboard has moved
        /// the bar to 7.
        /// </summary>
        public async Task ComplatedAsync()
        {
            await Task.Run(() =>
            {
                var threshold = new Random().Next(0, 10);
                while (true)
                {
                    var progress = this.Dispatcher.Invoke(() =>
                    {
                        return progressBar.Value;
                    });
                    
                    
                    if (gifComplete && progress >= threshold)
                        break;
                    System.Threading.Thread.Sleep(100);
                }
                Complated();
                System.Threading.Thread.Sleep(30);
            });
        }
        
        void Complated()
        {
            if (gifComplete)
            {
                this.Dispatcher.Invoke(() => { updateProgressStory?.Stop(this); progressBar.Value = 100; });
            }
        }
        public void Dispose()
        {
            Loaded-= LoadingView_Loaded;
            gifImage.Complated -= GifImage_Complated;
            gifImage.StopAnimate();
            gifImage.Dispose();
            gifImage = null;
        }
    }

}
