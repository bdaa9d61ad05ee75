/*
 * A list item that shows one video thumbnail on its image brush. When it loads, it uses the cached
 * PNG if the file exists. Otherwise it queues a job on the auto task service that asks the FFmpeg
 * service to write the model's frame to that path, and then loads the file. The bitmap is decoded
 * from an in-memory copy of the file, frozen, and assigned through the dispatcher at Background
 * priority. The brush is cleared on Unloaded, so an item taken out of the tree lets go of its
 * picture.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.AutoTaskService.Tasks;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.TemplateModulePT.Models;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace SelneTro.TemplateModulePT.Controls.VirtualizingThumb
{
    /// <summary>
    /// ThumbListBoxItem.xaml 的交互逻辑
    /// </summary>
    public partial class ThumbListBoxItem : UserControl
    {
        /// <summary>
        /// The change callback passes only non-null models on to SetThumbModel; the picture itself
        /// is fetched in the Loaded handler.
        /// </summary>
        public static readonly DependencyProperty ThumbModelProperty = DependencyProperty
            .Register("ThumbModel", typeof(ThumbVirtualModel), typeof(ThumbListBoxItem),
                new PropertyMetadata(null, OnThumbModelChanged));

        public ThumbVirtualModel ThumbModel
        {
            get { return (ThumbVirtualModel) GetValue(ThumbModelProperty); }
            set { SetValue(ThumbModelProperty, value); }
        }

        private static void OnThumbModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thumb = d as ThumbListBoxItem;
            if (thumb != null)
            {
                var thumbModel = e.NewValue as ThumbVirtualModel;
                if (thumbModel != null)
                {
                    thumb.SetThumbModel(thumbModel);
                }
            }
        }

        private IFFmpeg _ffmpeg;

        private IAutoTaskJobService _autoTask;

        public ThumbListBoxItem()
        {
            InitializeComponent();

            // Both services are resolved once per item. FrameToImage skips extraction when no
            // FFmpeg service was resolved.
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
            _autoTask = Application.Current.GetService<IAutoTaskJobService>();

            this.Loaded += ThumbImage_Loaded;
            this.Unloaded += ThumbImage_Unloaded;
        }

        public void SetThumbModel(ThumbVirtualModel thumbModel)
        {

        }

        /// <summary>
        /// Clearing the source drops the item's reference to the bitmap while the item is out of
        /// the visual tree. Loading it again reloads the picture.
        /// </summary>
        private void ThumbImage_Unloaded(object sender, RoutedEventArgs e)
        {
            ImageBrush.ImageSource = null;
        }

        private void ThumbImage_Loaded(object sender, RoutedEventArgs e)
        {
            var virtualModel = ThumbModel;

            // Without a model or an existing source video there is nothing to extract or show, so
            // the brush stays empty.
            if (virtualModel == null
                || File.Exists(virtualModel.SourceFile) == false)
            {
                return;
            }

            if (File.Exists(virtualModel.ThumbImagePath) == false)
            {
                // Extraction runs as a queued task rather than inside the Loaded handler. The
                // lambda captures the model read at load time.
                _autoTask.AddTask(new QueueTask(() => { FrameToImage(virtualModel); }, "", null));
            }
            else
            {
                ConvertFileToImage();
            }
        }

        private void FrameToImage(ThumbVirtualModel virtualModel)
        {
            // Checked again because another queued job for the same frame may have written the
            // file while this one waited.
            if (File.Exists(virtualModel.ThumbImagePath) == false)
            {
                _ffmpeg?.VideoFrameToImage(virtualModel.SourceFile, virtualModel.Frame, virtualModel.ThumbImagePath,
                    virtualModel.Width, virtualModel.Height);
            }

            ConvertFileToImage();
        }

        private void ConvertFileToImage()
        {
            // The brush is always set on the control's dispatcher, whichever thread reaches this
            // method.
            this.Dispatcher.BeginInvoke((Action) (() =>
            {
                ImageBrush.ImageSource = Convert();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Reads the current ThumbModel, not the one captured when the job was queued. It returns
        /// null when either file is missing or decoding throws.
        /// </summary>
        private BitmapImage Convert()
        {
            if (ThumbModel == null
                || File.Exists(ThumbModel.SourceFile) == false)
            {
                return null;
            }

            try
            {
                if (File.Exists(ThumbModel.ThumbImagePath) == false)
                {
                    return null;
                }

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The whole file is read into memory, and OnLoad decodes it during EndInit, so the
                // PNG is not held open after the using block. Freeze makes the bitmap usable from
                // any thread.
                using (var ms = new MemoryStream(File.ReadAllBytes(ThumbModel.ThumbImagePath)))
                {
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = ms;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }

                return bitmapImage;
            }
            catch
            {
                return null;
            }
        }
    }
}
