/*
 * Base class for the preview builders. A subclass supplies CreateCommand, and the public
 * GetCommand and CreateAttachTrack simply forward to CreateCommand and NeedAttachTrack.
 * PreviewContext.Display calls SetFileOperation and SetDisplay before GetCommand, because
 * subclasses read the display size and file helper stored there. Shared helpers compute a clip's
 * last frame, pick the playback service by media type and fill an AddClipContent with the common
 * fields.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Contants;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using System;
using System.Linq;

namespace SelneTro.PlayerModule.PreviewModule
{
    abstract class MaterialPreviewBase : IMaterialPreview
    {
        private IFileOpration _FileOperation;

        /// <summary>
        /// Display size used for fitting a material; it is 0 until SetDisplay is called.
        /// </summary>
        private int _DisplayWidth;
        private int _DisplayHeight;

        abstract protected CommandModel CreateCommand(MaterialModel materialModel);

        public bool CreateAttachTrack()
        {
            return NeedAttachTrack();
        }

        public void SetFileOperation(IFileOpration fileOpration)
        {
            this._FileOperation = fileOpration;
        }

        public void SetDisplay(int displayWidth, int displayHeight)
        {
            this._DisplayWidth = displayWidth;
            this._DisplayHeight = displayHeight;
        }

        protected int GetDisplayWidth()
        {
            return this._DisplayWidth;
        }
        protected int GetDisplayHeight()
        {
            return this._DisplayHeight;
        }

        public CommandModel GetCommand(MaterialModel materialModel)
        {
            return CreateCommand(materialModel);
        }
        /// <summary>
        /// Default is no attach track; ElementMaterialPreview overrides this to return true.
        /// </summary>
        virtual protected bool NeedAttachTrack()
        {
            return false;
        }

        protected int GetOut(MaterialModel materialModel)
        {
            return GetOut(materialModel.FpsLength);
        }

        /// <summary>
        /// Out is the inclusive last frame index: FpsLength 100 gives 99, and FpsLength 0 gives -1.
        /// </summary>
        protected int GetOut(int fpsLength)
        {
            return fpsLength - 1;
        }

        /// <summary>
        /// Only Media materials of category Pictures use "freeimage". Every other case, including
        /// titles and recorded voice, uses "avformat".
        /// </summary>
        protected string GetMLTService(MaterialModel materialModel)
        {
            if (!IsImage(materialModel))
            {
                return this.GetVideoMLTService();
            }
            return GetImageMLTService();
        }
        protected string GetVideoMLTService()
        {
            return "avformat";
        }
        protected string GetImageMLTService()
        {
            return "freeimage";
        }
        protected bool IsImage(MaterialModel materialModel)
        {
            return materialModel._Type == MaterialType.Media && materialModel.Category == MediaType.Pictures;
        }

        /// <summary>
        /// In and Out are stored as strings, BlankLength is always "0", and Type is always Video
        /// whatever the material. materialModel may be null, as it is for ElementMaterialPreview's
        /// background clip.
        /// </summary>
        protected AddClipContent CreateClipContent(string trackID, string title, int clipIn, int clipOut, int index, string mltService, string resource, MaterialModel materialModel)
        {
            AddClipContent content = new AddClipContent();
            content.In = string.Format("{0}", clipIn);
            content.Out = string.Format("{0}", clipOut);
            content.Index = index;
            content.MltService = mltService;
            content.RawModel = materialModel;
            content.Resource = resource;
            content.BlankLength = "0";
            content.Title = title;
            content.Type = ClipType.Video.ToString();
            content.TrackID = trackID;
            return content;
        }

        protected PropertiesInfo GetProperty(string filePath)
        {
            // Returns null when SetFileOperation was never called, because of the null-conditional
            // call.
            return this._FileOperation?.GetVideoProperties(filePath, string.Empty, 0);
        }

        protected  bool IsVideo(string ext)
        {
            // Unlike GetProperty, this has no null check, so SetFileOperation must have been
            // called first.
            return this._FileOperation.VideoTypeList.Contains(ext);
        }
    }
}
