/*
 * Builds a transition preview: two sample clips on Track1 joined by a transition whose properties
 * come from the material's effect JSON. GetPreviewResource must run first, because it sets
 * _isNewVideoTransition and the two resource paths that GetClipContent reads. If the effect's
 * resource is a video file, both sides are still images 40 frames long. Otherwise they are webm
 * clips whose length is read from the file. The result is a placeholder covering both clips, two
 * AddClip actions and one SetTransitionProperty action. For video transitions the copied
 * properties are replaced with a loader dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using System.IO;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 创建转场预览命令
    /// </summary>
    class TransitionMaterialPreview : MaterialPreviewBase
    {
        #region Field
        /// <summary>
        /// 预览开始资源
        /// </summary>
        private string _StartResource;

        /// <summary>
        /// 预览结束资源
        /// </summary>
        private string _EndResource;

        /// <summary>
        /// 转场时长
        /// </summary>
        private int _TransitionTime;

        /// <summary>
        /// 是否是新视频转场预览,兼容旧资源
        /// </summary>
        private bool _isNewVideoTransition = false;
        #endregion

        #region Constructor
        /// <summary>
        /// 实例化<see cref="TransitionMaterialPreview"/>
        /// </summary>
        public TransitionMaterialPreview()
        {
            // In seconds: CalculateTransition turns 2 into 50 frames at 25 per second, split 25
            // and 25 for a crossover.
            _TransitionTime = 2;
        }
        #endregion

        private void GetPreviewResource(MaterialModel materialModel)
        {
            // The flag is reset on every call, so a reused instance does not keep the previous
            // material's choice.
            _isNewVideoTransition = false;
            if (materialModel.EffectJson != null && materialModel.EffectJson.ContainsKey("resource"))
            {
                string resource = materialModel.EffectJson["resource"].ToString();
                // The extension is lowercased before the IsVideo check.
                if (IsVideo(Path.GetExtension(resource).ToLower()))
                {
                    _isNewVideoTransition = true;
                }
            }
            if (_isNewVideoTransition)
            {
                // A video transition previews over two still images as its A and B sides.
                _StartResource = System.IO.Path.Combine(PathUtils.ResCachePath, @"BaseVideo", @"preview1.jpg");
                _EndResource = System.IO.Path.Combine(PathUtils.ResCachePath, @"BaseVideo", @"preview2.jpg");
            }
            else
            {
                _StartResource = System.IO.Path.Combine(PathUtils.ResCachePath, @"BaseVideo", @"preview2.webm");
                _EndResource = System.IO.Path.Combine(PathUtils.ResCachePath, @"BaseVideo", @"preview3.webm");
            }
        }

        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            string trackId = "Track1";
            string title = materialModel.DisplayName;

            GetPreviewResource(materialModel);

            AddClipContent startClip = GetClipContent(trackId, title, _StartResource, 0);
            AddClipContent endClip = GetClipContent(trackId, title, _EndResource, 1);

            // Out is inclusive, so the end clip starts one frame after the start clip's last
            // frame. With still images Out is 39, so the start clip ends at 39, the end clip
            // begins at 40 and ends at 79.
            startClip.EndTime = int.Parse(startClip.Out);
            endClip.BeginTime = startClip.EndTime + 1;
            endClip.EndTime = endClip.BeginTime + int.Parse(endClip.Out);

            TransitionContent transition = CreateTransitionContent(startClip, endClip, materialModel);

            if (materialModel.TransitionType == "Video")
                CreateVideoTransition(transition, materialModel);

            CommandModel commandModel = new CommandModel();
            // The placeholder reaches from frame 0 to the end clip's BeginTime plus its Duration,
            // so both clips fit on the track.
            commandModel.Combine(AddPlaceholder(endClip.BeginTime + endClip.Duration));
            commandModel.Add(MovieCommand.AddClip, startClip);
            commandModel.Add(MovieCommand.AddClip, endClip);

            commandModel.Add(MovieCommand.SetTransitionProperty, transition);
            return commandModel;
        }

        private AddClipContent GetClipContent(string trackID, string title, string resourceFile, int index)
        {
            int _in = 0;
            // 125 frames is the fallback, kept only when probing the webm file gives no video
            // information.
            int _out = GetOut(125);
            string mltService = GetVideoMLTService();

            if (_isNewVideoTransition)
            {
                mltService = GetImageMLTService();
                // Still images get a fixed Out of 39, which is 40 frames.
                _out = 39;
            }
            else
            {
                var info = GetProperty(resourceFile);
                if (info != null && info.Video != null)
                {
                    // Out is inclusive, so a 125-frame video gives 124.
                    _out = info.Video.Length - 1;
                }
            }

            return CreateClipContent(trackID, title, _in, _out, index, mltService, resourceFile, null);
        }

        private TransitionContent CreateTransitionContent(AddClipContent startClip, AddClipContent endClip, MaterialModel materialModel)
        {
            // Copies every effect JSON entry into an object-keyed dictionary that becomes the
            // transition's properties as they are.
            Dictionary<object, object> dic = materialModel.EffectJson.ToDictionary(a => (object)a.Key, a => (object)a.Value);

            int _in;
            int _out;
            // With the default 2 seconds, a crossover gives In 25 and Out 25.
            CalculateTransition(_TransitionTime, TransitionType.Crossover, out _in, out _out);

            var transition = new TransitionContent
            {
                In = string.Format("{0}", _in),
                Out = string.Format("{0}", _out),
                Index_A = startClip.Index, //当前转场片段，A素材所在轨道里的片段位置         
                Index_B = endClip.Index,   //当前转场片段，B素材所在轨道里的片段位置
                Title = materialModel.EffectName,//转场名
                TrackID_A = startClip.TrackID,   //当前转场片段A素材所在轨道ID         
                TrackID_B = endClip.TrackID,   //当前转场片段B素材所在轨道ID
                Property = dic,
                TrackType = TransitionCategory.Video
            };
            return transition;
        }

        /// <summary>
        /// 创建视频转场
        /// </summary>
        /// <param name="transition">转场内容</param>
        private void CreateVideoTransition(TransitionContent transition, MaterialModel data)
        {
            if (data.TransitionType == "Video")
            {
                // Title becomes the UserClip name and is then reused as the "mlt_service" value
                // below.
                transition.Title = ClipType.UserClip.ToString();

                // Reads "resource" from the properties copied from EffectJson, so a video
                // transition's effect must contain that key.
                string path = transition.Property["resource"].ToString();

                // The new dictionary replaces every copied effect entry. It blends track 0 into
                // track 1 through the loader factory, using the effect's resource file.
                Dictionary<object, object> dic = new Dictionary<object, object>()
                {
                    { "a_track", "0" },
                    { "b_track" ,"1"},
                    { "factory" ,@"loader"},
                    { "resource",path },
                    { "mlt_service",transition.Title},
                    { "fullpath","1"}
                };

                transition.Property = dic;

            }
        }

        /// <summary>
        /// 计算转场时长
        /// </summary>
        /// <param name="transitionTime">转场时长</param>
        /// <param name="transitionType">转场类型</param>
        /// <param name="transitionIn">转场入点</param>
        /// <param name="transitionOut">转场出点</param>
        private void CalculateTransition(int transitionTime, TransitionType transitionType, out int transitionIn, out int transitionOut)
        {
            // 25 frames per second. For a crossover the odd frame goes to Out: 3 seconds gives 75
            // frames, so In is 37 and Out is 38.
            int time = (int)(25 * transitionTime);
            switch (transitionType)
            {
                case TransitionType.Crossover:
                    transitionIn = time / 2;
                    transitionOut = time - transitionIn;
                    break;
                case TransitionType.FadeIn:
                    transitionIn = time;
                    transitionOut = 0;
                    break;
                case TransitionType.FadeOut:
                    transitionIn = 0;
                    transitionOut = time;
                    break;
                // Any other type gives a zero-length transition on both sides.
                default:
                    transitionIn = 0;
                    transitionOut = 0;
                    break;
            }
        }
    }
}
