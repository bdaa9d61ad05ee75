/*
 * Builds the background image for the edit preview at a timeline position. UpdateBackground finds
 * the clip in the project's first operation log that covers the position and maps the position to
 * a source frame. It then queues a job that calls the injected thumbnail delegate to write that
 * frame to one fixed temp JPEG, and runs BackgroundImage.ApplyFilter on that file. When the queue
 * reports completion, the registered background action gets the image path and the caller's
 * callback runs. RegisterUpdateEditEvent must come first, because UpdatePreviewEditData,
 * ClearBackground and the completion handler use the registered entity without a null check.
 * EditBackgroundModel keeps the last position, clip, frame and ratio used.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.OperationFlow;
using SelneTro.RatioService;

namespace SelneTro.OperationFlow.SimpleTrack.Edit
{
    public class EditController : IDisposable
    {
        private ILog _Logger;
        private IProjectManager _ProjectManager;
        private IResolutionConverter _ResolutionConverter;
        private EditRegisterRequestEntity _RegisterEntity;
        private TaskQueueManager<Func<string>> _TaskQueueManager;
        private string _ImagePath;
        private EditBackgroundModel _BackgroundModel;
        private Func<EditBackgroundEntity, string> _ThumbBackgroundFunc;
        private BackgroundImage _BackgroundImage;
        private Action _AfterGetBackground;

        public EditController(Func<EditBackgroundEntity, string> thumbBackgroundFunc)
        {
            _Logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current as Application);
            _ProjectManager = ApplicationServiceExtensions.GetService<IProjectManager>(Application.Current as Application);
            _ResolutionConverter = ApplicationServiceExtensions.GetService<IResolutionConverter>(Application.Current as Application);
            // Every request writes to and reads from this one path, so each queued job overwrites
            // the image left by the previous one.
            _ImagePath = Path.Combine(PathUtils.TempFilesCachPath, "preview_edit.jpg");
            _TaskQueueManager = new TaskQueueManager<Func<string>>(_Logger);
            // The queue runs an item simply by invoking it, so all the work of a background job
            // lives inside the lambda built in UpdateEditBackground.
            _TaskQueueManager.QueueAction = (func) => func.Invoke();
            _TaskQueueManager.QueueCompleted += _taskQueueManager_QueueCompleted;
            _ThumbBackgroundFunc = thumbBackgroundFunc;
            _BackgroundImage = new BackgroundImage(_Logger);
            _BackgroundModel = new EditBackgroundModel();
        }

        public void RegisterUpdateEditEvent(EditRegisterRequestEntity entity)
        {
            _RegisterEntity = entity;
        }

        public void UpdatePreviewEditData(EditRequestEntity entity)
        {
            _RegisterEntity.UpdateEditAction.Invoke(entity.EditElementList, entity.SelectionElementList);
        }

        public void ClearBackground()
        {
            _RegisterEntity.UpdateEditBackgroundAction?.Invoke(string.Empty);
        }

        /// <summary>
        /// If no clip covers the position, for example in a gap between clips, the callback runs at
        /// once and the background is not touched. Otherwise the callback is stored and runs from
        /// QueueCompleted, and each call replaces the stored callback, so only the latest one is
        /// invoked.
        /// </summary>
        public void UpdateBackground(int position, Action action)
        {
            _AfterGetBackground = action;
            var operationLog = _ProjectManager.CurrentProject._OperationLogs.FirstOrDefault();
            var videoClipContent = GetClipContent(position, operationLog);
            if (videoClipContent == null)
            {
                action?.Invoke();
                return;
            }
            UpdateEditBackground(position, videoClipContent, operationLog);
        }

        private AddClipContent GetClipContent(int currentFrame, OperationLog operationLog)
        {
            // Both bounds are inclusive, so a clip with BeginTime 100 and EndTime 200 matches
            // positions 100 through 200. Where two clips share a boundary frame, the one earlier
            // in the list wins.
            return operationLog._videos.FirstOrDefault(k => k.BeginTime <= currentFrame && k.EndTime >= currentFrame);
        }

        private void UpdateEditBackground(int position, AddClipContent videoClipContent, OperationLog operationLog)
        {
            var frame = GetVideoPosition(position, videoClipContent, operationLog);
            // The clip size is read here, before the job is queued; the thumbnail delegate
            // receives it as the output size.
            var imageWidth = videoClipContent.RawModel.Width;
            var imageHeight = videoClipContent.RawModel.Height;
            var ratio = _ProjectManager.CurrentProject.AspectRatio;
            // The target size for the filter is an 800x450 base converted by the resolution
            // converter to the project's aspect ratio.
            var displaySize = _ResolutionConverter.ConvertSize(new Size(800, 450), new Size(ratio.RatioX, ratio.RatioY));
            _TaskQueueManager.EnqueueQueue(() =>
            {
                // The result of Update is only printed, and the screenshot is taken whether or not
                // any value changed.
                var noChanged = _BackgroundModel.Update(position, videoClipContent.ID, frame, ratio.RatioX, ratio.RatioY);
                Console.WriteLine($">>{position},{videoClipContent.ID},{frame},{noChanged}");
                _BackgroundModel.IsCompleted = false;
                ScreenshotImage(frame, imageWidth, imageHeight, videoClipContent.RawModel);
                // IsCompleted is true only if a file exists at the temp path after the delegate
                // returns.
                _BackgroundModel.IsCompleted = File.Exists(_ImagePath);
                _BackgroundImage.ApplyFilter(_ImagePath, videoClipContent, new System.Drawing.Size((int)displaySize.Width, (int)displaySize.Height));
                return string.Empty;
            });
        }

        private void ScreenshotImage(int frame, int width, int height, MaterialModel materialModel)
        {
            _ThumbBackgroundFunc?.Invoke(new EditBackgroundEntity()
            {
                Position = frame,
                ImageOutPath = _ImagePath,
                Width = width,
                Height = height,
                MaterialModel = materialModel
            });
        }

        /// <summary>
        /// Maps a timeline position to a frame of the source: subtract the clip's BeginTime, add
        /// its In point, multiply by the speed, and when reversed count back from the last frame.
        /// Example: position 150, BeginTime 100, In "20", speed 2 gives (150-100+20)*2 = 140, and
        /// reversed with FpsLength 500 it gives 500-1-140 = 359. On an exception, such as an In
        /// that int.Parse rejects, it logs and returns the position as adjusted so far.
        /// </summary>
        private int GetVideoPosition(int position, AddClipContent content, OperationLog operationLog)
        {
            try
            {
                operationLog._videos.SynchronousData();
                var diff = content.BeginTime;
                position = position - diff + int.Parse(content.In);
                var speed = _RegisterEntity.GetSpeedValueFunc(content.Resource);
                var isRevert = _RegisterEntity.GetRevertFunc(content.Resource);
                var tmp = position * speed;
                if (isRevert)
                {
                    position = (int)(content.RawModel.FpsLength - 1 - tmp);
                }
                else
                {
                    position = (int)tmp;
                }
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.尚未检查错误, ex.Message, ex);
            }
            return position;
        }

        #region Event

        /// <summary>
        /// Sends the fixed temp path, not e.Result, to the registered background action; e.Result
        /// is only logged. The stored callback runs afterwards.
        /// </summary>
        private void _taskQueueManager_QueueCompleted(object sender, FuncCompletedEventArgs e)
        {
            if (_RegisterEntity.UpdateEditBackgroundAction != null)
            {
                _Logger.Log(LogType.正常流程, "Set Background Image :" + e.Result);
                _RegisterEntity.UpdateEditBackgroundAction.Invoke(_ImagePath);
            }
            _AfterGetBackground?.Invoke();
        }

        #endregion

        #region IDispose

        public void Dispose()
        {
            _RegisterEntity?.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// Remembers the values of the last background request so that a request repeating them exactly
    /// can be detected.
    /// </summary>
    public class EditBackgroundModel
    {
        public string ClipID { get; private set; }
        public int Progress { get; private set; }
        public int Frame { get; private set; }
        public int RatioX { get; private set; }
        public int RatioY { get; private set; }
        public bool IsCompleted { get; set; }

        /// <summary>
        /// Stores all five values and returns true when any of them differs from what is stored.
        /// Otherwise it leaves the state unchanged and returns false. The starting state is a null
        /// clip ID and zeros, so a first call with a non-null clip ID returns true.
        /// </summary>
        public bool Update(int position, string clipID, int frame, int ratioX, int ratioY)
        {
            var needUpdate = NeedUpdate(position, clipID, frame, ratioX, ratioY);
            if (needUpdate)
            {
                Progress = position;
                ClipID = clipID;
                Frame = frame;
                RatioX = ratioX;
                RatioY = ratioY;
            }
            return needUpdate;
        }

        private bool NeedUpdate(int position, string clipID, int frame, int ratioX, int ratioY)
        {
            return Progress != position ||
                   ClipID != clipID ||
                   Frame != frame ||
                   RatioX != ratioX ||
                   RatioY != ratioY;
        }
    }
}
