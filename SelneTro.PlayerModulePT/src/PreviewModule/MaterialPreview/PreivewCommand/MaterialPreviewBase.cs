/*
 * Shared base for the material previews. A subclass implements CreateCommand, and the public
 * GetCommand only forwards to it. Callers first pass in a file-operation service and the display
 * size through SetFileOperation and SetDisplay. These are stored in fields that subclasses read
 * back through GetProperty, IsVideo and the display getters. The helpers build the parts every
 * preview command uses: a content clip via CreateClipContent, a Track0 placeholder image clip via
 * AddPlaceholder, the last-frame index via GetOut, and the service string via GetMLTService.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using System.IO;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 素材预览基类
    /// </summary>
    internal abstract class MaterialPreviewBase : IMaterialPreview
    {
        /// <summary>
        /// 文件操作
        /// </summary>
        private IFileOpration _FileOperation;

        /// <summary>
        /// 显示宽度
        /// </summary>
        private int _DisplayWidth;

        /// <summary>
        /// 显示高度
        /// </summary>
        private int _DisplayHeight;

        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>命令模型</returns>
        protected abstract CommandModel CreateCommand(MaterialModel materialModel);

        /// <summary>
        /// 创建附加轨道
        /// </summary>
        /// <returns>bool</returns>
        public bool CreateAttachTrack()
        {
            // Public wrapper over the virtual NeedAttachTrack, so a subclass decides the answer by
            // overriding that method.
            return NeedAttachTrack();
        }

        /// <summary>
        /// 设置文件操作
        /// </summary>
        /// <param name="fileOpration">文件操作</param>
        public void SetFileOperation(IFileOpration fileOpration)
        {
            _FileOperation = fileOpration;
        }

        /// <summary>
        /// 设置显示大小
        /// </summary>
        /// <param name="displayWidth">显示宽度</param>
        /// <param name="displayHeight">显示高度</param>
        public void SetDisplay(int displayWidth, int displayHeight)
        {
            _DisplayWidth = displayWidth;
            _DisplayHeight = displayHeight;
        }

        /// <summary>
        /// 获取显示宽度
        /// </summary>
        /// <returns>int</returns>
        protected int GetDisplayWidth()
        {
            return _DisplayWidth;
        }

        /// <summary>
        /// 获取显示高度
        /// </summary>
        /// <returns>int</returns>
        protected int GetDisplayHeight()
        {
            return _DisplayHeight;
        }

        /// <summary>
        /// 获得命令
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>命令模型</returns>
        public CommandModel GetCommand(MaterialModel materialModel)
        {
            return CreateCommand(materialModel);
        }

        /// <summary>
        /// 需要附加轨道
        /// </summary>
        /// <returns>bool</returns>
        protected virtual bool NeedAttachTrack()
        {
            // By default no attached track is requested; only subclasses that override this report
            // true.
            return false;
        }

        /// <summary>
        /// 获得结束点
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>int</returns>
        protected int GetOut(MaterialModel materialModel)
        {
            return GetOut(materialModel.FpsLength);
        }

        /// <summary>
        /// 获得结束点
        /// </summary>
        /// <param name="fpsLength">片段长度</param>
        /// <returns>int</returns>
        protected int GetOut(int fpsLength)
        {
            // Converts a length in frames to the inclusive end frame of a clip that starts at 0:
            // 125 frames end at frame 124, and a length of 0 yields -1.
            return (fpsLength - 1);
        }

        /// <summary>
        /// 获得MLT服务
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>string</returns>
        protected string GetMLTService(MaterialModel materialModel)
        {
            // Anything IsImage rejects, including rigid videos and all non-rigid materials, gets
            // the video service.
            if (!IsImage(materialModel))
            {
                return GetVideoMLTService();
            }

            return GetImageMLTService();
        }

        /// <summary>
        /// 获取视频MLT服务
        /// </summary>
        /// <returns>string</returns>
        protected string GetVideoMLTService()
        {
            return "avformat";
        }

        /// <summary>
        /// 获取图片MLT服务
        /// </summary>
        /// <returns>string</returns>
        protected string GetImageMLTService()
        {
            return "freeimage";
        }

        /// <summary>
        /// 是图片
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>bool</returns>
        protected bool IsImage(MaterialModel materialModel)
        {
            // Both conditions must hold, so a picture whose _Type is not Rigid is still treated as
            // non-image here.
            return ((materialModel._Type == MaterialType.Rigid) && (materialModel.Category == MediaType.Pictures));
        }

        /// <summary>
        /// 创建片段内容
        /// </summary>
        /// <param name="trackID">轨道ID</param>
        /// <param name="title">标题</param>
        /// <param name="clipIn">片段开始</param>
        /// <param name="clipOut">片段结束</param>
        /// <param name="index">位置索引</param>
        /// <param name="mltService">MLT服务</param>
        /// <param name="resource">资源文件</param>
        /// <param name="materialModel">素材模型</param>
        /// <returns>Resize片段内容</returns>
        protected AddClipContent CreateClipContent(string trackID, string title, int clipIn, int clipOut, int index, string mltService, string resource, MaterialModel materialModel)
        {
            // In and Out are stored as strings, and EffectMaterialPreview parses them back with
            // int.Parse. RawModel may be null, because the effect and motion previews pass null,
            // while ElementMaterialPreview reads RawModel.Width and Height and so must pass a
            // model.
            AddClipContent result = new AddClipContent
            {
                In = $"{clipIn}",
                Out = $"{clipOut}",
                Index = index,
                MltService = mltService,
                RawModel = materialModel,
                Resource = resource,
                BlankLength = "0",
                Title = title,
                Type = ClipType.Common.ToString(),
                TrackID = trackID
            };

            return result;
        }

        /// <summary>
        /// 增加占位
        /// </summary>
        /// <param name="duration">时间</param>
        /// <returns>命令模型</returns>
        protected CommandModel AddPlaceholder(int duration)
        {
            int srIn = 0;
            // The placeholder covers frames 0 to duration - 1. Callers pass clipOut - clipIn + 1,
            // so a 0–124 content clip gets a 125-frame placeholder that also ends at 124.
            int srOut = duration - 1;
            string imagePath = Path.Combine(PathUtils.ImagesAppPath, "default.png");

            // A temporary picture model pointing at the default image. Its DisplayName is not set
            // here, and whatever it holds becomes the clip title.
            MaterialModel materialModel = new MaterialModel()
            {
                PreviewPath = imagePath,
                ThumImagePath = imagePath,
                Category = MediaType.Pictures
            };

            // The placeholder goes on Track0 with the image service. It is flagged
            // PlaceholderMedia, with SourceStart 0 and SourceDuration equal to the requested
            // length.
            AddClipContent clipContent = new AddClipContent
            {
                In = srIn.ToString(),
                Out = srOut.ToString(),
                Index = 0,
                MltService = "freeimage",
                Resource = materialModel.PreviewPath,
                Title = materialModel.DisplayName,
                Type = ClipType.Common.ToString(),
                TrackID = "Track0",
                RawModel = materialModel,

                SourceStart = srIn,
                SourceDuration = duration,
                PlaceholderMedia = true
            };

            CommandModel cmd = new CommandModel();
            cmd.Add(MovieCommand.AddClip, clipContent);

            return cmd;
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <returns>属性信息</returns>
        protected PropertiesInfo GetProperty(string filePath)
        {
            // Returns null when no file-operation service has been set, so callers must check the
            // result, as MotionMaterialPreview does.
            return _FileOperation?.GetVideoProperties(filePath, "", 0);
        }

        /// <summary>
        /// 是视频
        /// </summary>
        /// <param name="ext">扩展名</param>
        /// <returns>bool</returns>
        protected bool IsVideo(string ext)
        {
            // Unlike GetProperty, this dereferences the service directly, so it requires
            // SetFileOperation to have been called.
            return _FileOperation.VideoTypeList.Contains(ext);
        }
    }
}
