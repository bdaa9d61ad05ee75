/*
 * Video tab of the property editor. SetSegments turns a list of clips into MediaItemModel rows,
 * each wired to trim and replace commands and given a thumbnail that is loaded asynchronously. The
 * tab then keeps the rows in step with the timeline by handling add and delete messages sent under
 * the TemplateMedia token. Trim opens a dialog and replace opens a file picker. Both pass their
 * result to the TemplateService of the ServiceFactory singleton and do not edit MediaItems
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using SelneTro.Bll.Services;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.TemplateModulePT.Models;
using SelneTro.TemplateModulePT.Models.PropertyEdit;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.Views.PropertyEdit;
using SelneTro.UICommon.Dialog;
using MVVMLight.Messaging;

namespace SelneTro.TemplateModulePT.ViewModels.PropertyEdit
{
    /// <summary>
    /// Vm 视频
    /// </summary>
    public class VideoTabPageVm: PropertyEditTabModel
    {
        /// <summary>
        /// Null until SetSegments runs; the add and delete handlers do nothing while it is null.
        /// </summary>
        private ObservableCollection<MediaItemModel> _mediaItems;

        public ObservableCollection<MediaItemModel> MediaItems
        {
            get { return _mediaItems; }
            private set { SetProperty(ref _mediaItems, value); }
        }

        private List<AddClipContent> _segments;

        /// <summary>
        /// 访问异步方法
        /// </summary>
        private Action<MediaItemModel> _funcImageSource;

        private IFileOpration _fileOpration;

        private ILog _logger;
        private IDialogService _dialogService;
        private ThumbManager _thumbManager;

        /// <summary>
        /// Resolves the file, log and dialog services from Application.Current and builds a
        /// ThumbManager on the thumbnail cache path for imports. It also subscribes to
        /// TemplateMedia track messages with this instance as the recipient.
        /// </summary>
        public VideoTabPageVm(string header, FrameworkElement content, string icon)
            : base(header, content, icon)
        {
            _funcImageSource = ConvertImageSource;
            _fileOpration = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            _logger = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            _dialogService = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<IDialogService>(Application.Current);
            _thumbManager = new ThumbManager(_logger, PathUtils.ThumbCachePath);
            Messenger.Default.Register<ProfessionalTrackEventEntity>(this, TemplateTrackMessageTokenType.TemplateMedia, OnTemplateTrackEvent);
        }

        /// <summary>
        /// Builds a new collection rather than clearing the old one, adding one row per segment in
        /// list order; the rows are not sorted here.
        /// </summary>
        public void SetSegments(List<AddClipContent> segments)
        {
            _segments = segments;

            MediaItems = new ObservableCollection<MediaItemModel>();

            segments.ForEach(t =>
            {
                var item = CreateMediaItemModel(t);
                MediaItems.Add(item);
            }
            );
        }

        /// <summary>
        /// Attaches the two commands, then starts ConvertImageSource through the delegate's
        /// BeginInvoke. The row is returned at once, and its ImageSource is filled in later, or
        /// never if no thumbnail file exists.
        /// </summary>
        private MediaItemModel CreateMediaItemModel(AddClipContent clipContent)
        {
            var item = new MediaItemModel(clipContent);
            item.TrimButtonCommand = new CommandBase(DoTrimButtonCommand);
            item.ReplaceButtonCommand = new CommandBase(DoReplaceButtonCommand);
            _funcImageSource.BeginInvoke(item, null, null);
            return item;
        }

        /// <summary>
        /// Expects the row as the command parameter. Only a true dialog result applies the trim,
        /// passing the edited clip's ID, track and duration with the frame chosen in the view.
        /// </summary>
        private void DoTrimButtonCommand(object obj)
        {
            var mediaItem = obj as MediaItemModel;
            if (mediaItem != null)
            {
                var trimView = new TrimMaterialView(ClipContentModel.From(mediaItem.ClipContent));
                var ret = trimView.ShowDialog();
                if (ret == true)
                {
                    var newClip = trimView.ClipContent;
                    SingletonBase<ServiceFactory>.Instance.TemplateService.TrimMedia(newClip.Id, newClip.TrackId, trimView.Frame, newClip.Duration);
                }
            }
        }

        private void DoReplaceButtonCommand(object obj)
        {
            var mediaItem = obj as MediaItemModel;
            if (mediaItem == null)
            {
                return;
            }

            // Exactly one file must be picked; cancelling or picking several files returns without
            // change.
            var paths = _fileOpration.GetFilesByCommDialog(GetFilterVideoImageFiles(), false);
            if (paths == null || paths.Count != 1)
            {
                return;
            }

            var path = paths.First();
            // Builds a material from the chosen file using this tab's ThumbManager; a null result
            // stops the replace.
            var newMaterial = _fileOpration.GetModelByFileImport(path, _thumbManager);
            if (newMaterial == null || !CheckCanReplace(mediaItem.Duration, newMaterial))
            {
                return;
            }

            SingletonBase<ServiceFactory>.Instance.TemplateService.ReplaceMedia(mediaItem.Id, newMaterial, 0, 0);
        }

        /// <summary>
        /// Rejects only local videos with fewer frames than the clip's duration, after showing an
        /// error dialog. For example, a 200-frame video for a 250-frame clip fails, while 250
        /// frames or any non-video material passes.
        /// </summary>
        private bool CheckCanReplace(int duration, SelneTro.Models.MaterialModel material)
        {
            if (material._Type == MaterialType.Local && material.Category == MediaType.Videos && material.FpsLength < duration)
            {
                var op = new DialogOptions()
                {
                    DialogTitle = "Error",
                    Buttons = ButtonType.OKCancel,
                    DialogMessage = "The material is too short to replace."
                };
                _dialogService?.ShowMessageDialog(op);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one open-dialog filter labeled Video Files that lists video extensions first and
        /// image extensions after; for example, "Video Files|*.mp4;*.png;" when each list holds one
        /// entry.
        /// </summary>
        private string GetFilterVideoImageFiles()
        {
            var imageFormats = _fileOpration.ImageTypeList.ToList();
            var videoFormats = _fileOpration.VideoTypeList.ToList();
            videoFormats.AddRange(imageFormats);

            var sbResult = CombineStr(videoFormats);
            return string.Format("{0}|{1}", "Video Files", sbResult);
        }

        /// <summary>
        /// Prefixes each entry with * and ends it with ;, so the result keeps a trailing semicolon;
        /// an empty list gives an empty builder.
        /// </summary>
        private StringBuilder CombineStr(List<string> source)
        {
            StringBuilder sbResult = new StringBuilder();
            source.ForEach(a =>
            {
                sbResult.Append(@"*");
                sbResult.Append(a);
                sbResult.Append(";");
            });
            return sbResult;
        }


        /// <summary>
        /// Starts from the material's thumbnail path and, for local materials, maps it per clip ID
        /// through ImageSourceUtil. It sets ImageSource only when that file exists, and any
        /// exception is written to the console together with the path.
        /// </summary>
        private void ConvertImageSource(MediaItemModel item)
        {
            string path = item.Material.ThumImagePath;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                string imagePath = path;
                if (item.Material._Type == MaterialType.Local)
                {
                    imagePath = ImageSourceUtil.GetThumbImageOfMaterialView(imagePath, item.Id);
                }

                if (System.IO.File.Exists(imagePath))
                {
                    path = imagePath;
                    item.ImageSource = ImageSourceUtil.GetImageSource(path);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("load image source [get thumb image]: " + e.Message + " -- file : " + path);
            }
        }

        /// <summary>
        /// Handles only DeleteTrackMedia and AddTrackMedia; other event types are ignored.
        /// </summary>
        private void OnTemplateTrackEvent(ProfessionalTrackEventEntity trackEvent)
        {
            if (trackEvent.EventType == ProfessionalTrackEventType.DeleteTrackMedia)
            {
                OnDeleteTrackMedia(trackEvent);
            }
            else if (trackEvent.EventType == ProfessionalTrackEventType.AddTrackMedia)
            {
                OnAddTrackMedia(trackEvent);
            }
        }

        private void OnDeleteTrackMedia(ProfessionalTrackEventEntity trackEvent)
        {
            if (MediaItems == null)
            {
                return;
            }

            var clipContent = trackEvent.EventData as AddClipContent;
            
            if ( clipContent == null )
            {
                return;
            }

            // Matches by clip ID and removes only the first matching row.
            var item = MediaItems?.FirstOrDefault(t => t.Id == clipContent.ID);
            if (item != null)
            {
                MediaItems.Remove(item);
            }
        }

        private void OnAddTrackMedia( ProfessionalTrackEventEntity trackEvent)
        {
            if (MediaItems == null)
            {
                return;
            }

            var clipContent = trackEvent.EventData as AddClipContent;
            
            if ( clipContent == null )
            {
                return;
            }

            // The new row is inserted at the clip's Index, and SortItem then reorders every row by
            // BeginTime, so the final position follows start time.
            var item = CreateMediaItemModel(clipContent);
            MediaItems.Insert(item.Index, item);

            SortItem();
        }

        /// <summary>
        /// ToList takes a snapshot before the deferred OrderBy is enumerated, so clearing
        /// MediaItems does not empty the sorted sequence. OrderBy is stable, so rows with equal
        /// BeginTime keep their order; Clear and each re-add raise collection events.
        /// </summary>
        private void SortItem()
        {
            var srcMediaItems = MediaItems.ToList().OrderBy(t => t.BeginTime);
            MediaItems.Clear();
            foreach (var item in srcMediaItems)
            {
                MediaItems.Add(item);
            }
        }
    }
}
