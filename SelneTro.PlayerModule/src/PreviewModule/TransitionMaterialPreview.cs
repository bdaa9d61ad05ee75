/*
 * Builds the preview of a transition material from two back-to-back clips on Track0. Between them
 * goes either a regular transition entry or, for TransitionType "Video", a third clip on a
 * separate track. That clip plays the transition's own resource, centred on the cut and
 * time-warped when its length differs from the slot. GetPreviewResource must run first: it sets
 * the two source paths and the _isNewVideoTransition flag that GetClipContent reads. All timing
 * uses a fixed 25 frames per second.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SelneTro.PlayerModule.PreviewModule
{
    internal class TransitionMaterialPreview : MaterialPreviewBase
    {
        // 素材资源1
        private string _StartResource;

        // 素材资源2
        private string _EndResource;

        // 转场时间
        private int _TransitionTime;

        // 是否是视频转场
        private bool _isNewVideoTransition;

        public TransitionMaterialPreview()
        {
            // This is in seconds: CalculateTransition turns 2 into 25 * 2 = 50 frames.
            _TransitionTime = 2;
        }

        private void GetPreviewResource(MaterialModel materialModel)
        {
            // The flag is reset on every call, so a previous material's choice never carries over
            // to the next one.
            _isNewVideoTransition = false;
            //检查是否是后来添加的视频转场
            if (materialModel.EffectJson != null && materialModel.EffectJson.ContainsKey("resource"))
            {
                string path = materialModel.EffectJson["resource"].ToString();
                string ext = Path.GetExtension(path).ToLower();
                // When the effect's own resource is a video, the two sides are shown as still
                // images and not as videos.
                if (IsVideo(ext))
                {
                    _isNewVideoTransition = true;
                }
            }
            if (_isNewVideoTransition)
            {
                _StartResource = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview1.jpg");
                _EndResource = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview2.jpg");
            }
            else
            {
                _StartResource = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview2.webm");
                _EndResource = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview3.webm");
            }
        }

        /// <summary>
        /// 创建一个命令
        /// </summary>
        /// <param name="materialModel">素材信息</param>
        /// <returns></returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            const string TrackID = "Track0";
            string title = materialModel.DisplayName;
            GetPreviewResource(materialModel);
            // The clips get indexes 0 and 1 on the same track, and the transition later refers to
            // them by these indexes.
            var upClip = GetClipContent(TrackID, title, _StartResource, 0);
            var nextClip = GetClipContent(TrackID, title, _EndResource, 1);
            // The clips are laid end to end. If the first clip's Out is "124", its EndTime is 124,
            // the second begins at 125 and ends at 125 plus its own Out.
            upClip.EndTime = int.Parse(upClip.Out);
            nextClip.BeginTime = upClip.EndTime + 1;
            nextClip.EndTime = nextClip.BeginTime + int.Parse(nextClip.Out);
            var transition = CreateTransitionContent(upClip, nextClip, materialModel);
            // The video variant adds a third clip built from the effect JSON, and needs the
            // BeginTime set just above to centre that clip on the cut.
            if (materialModel.TransitionType == "Video")
            {
                CreateVideoTransitionContent(materialModel, transition, upClip, nextClip);
            }
            var cmds = new CommandModel();
            cmds.Add(MovieCommand.AddClip, upClip);
            cmds.Add(MovieCommand.AddClip, nextClip);
            // A video transition is sent as an extra AddClip. Otherwise the transition entry is
            // sent with AddTransition.
            if (materialModel.TransitionType == "Video")
            {
                cmds.Add(MovieCommand.AddClip, transition.VideoTransition);
            }
            else
            {
                cmds.Add(MovieCommand.AddTransition, transition);
            }
            return cmds;
        }

        /// <summary>
        /// 生成预览视频片段
        /// </summary>
        private AddClipContent GetClipContent(string trackID, string title, string resourceFile, int index)
        {
            int begin = 0;
            int end = GetOut(125);
            string mltService = GetVideoMLTService();
            // Image sources get the image service and a fixed out point of 39, and no file lookup
            // is made for them.
            if (_isNewVideoTransition)
            {
                mltService = GetImageMLTService();
                end = 39;
            }
            else
            {
                // For video sources, the file's video length replaces the GetOut(125) fallback
                // when the lookup yields one.
                PropertiesInfo info = GetProperty(resourceFile);
                if (info != null)
                {
                    if (info.Video != null)
                    {
                        end = info.Video.Length;
                    }
                }
            }
            // The index doubles as the layer argument, so the two clips get layers 0 and 1.
            return CreateClipContent(trackID, title, begin, end, index, mltService, resourceFile, null);
        }

        /// <summary>
        /// 生成转场
        /// </summary>
        private AddTransitionContent CreateTransitionContent(AddClipContent startClip, AddClipContent endClip, MaterialModel materialModel)
        {
            Dictionary<object, object> property = materialModel.EffectJson.ToDictionary(a => (object)a.Key, a => (object)a.Value);
            // This always uses the Center split: 50 frames gives in 25 and out 25.
            CalculateTransition(_TransitionTime, TransitionType.Center, out int transitionIn, out int transitionOut);
            AddTransitionContent materialContent = new AddTransitionContent()
            {
                In = string.Format("{0}", transitionIn),
                Out = string.Format("{0}", transitionOut),
                Index_A = startClip.Index,
                Index_B = endClip.Index,
                Title = materialModel.EffectName,
                TrackID_A = startClip.TrackID,
                TrackID_B = endClip.TrackID,
                Property = property,
                TrackType = TransitionCategory.Dissolve
            };
            return materialContent;
        }

        /// <summary>
        /// 生成视频转场
        /// </summary>
        private void CreateVideoTransitionContent(MaterialModel material, AddTransitionContent transitionContent,
            AddClipContent upClip, AddClipContent nextClip)
        {
            // Copies each effect JSON entry onto the AddClipContent property of the same name by
            // reflection. Keys with no matching property are ignored. A value of the wrong type
            // makes SetValue throw. The In and Out used later must come from here.
            AddClipContent clip = new AddClipContent { TrackID = "TrackTransition" };
            var dict = material.EffectJson;
            var propertyInfo = typeof(AddClipContent).GetProperties();
            foreach (var item in dict)
            {
                var itemKey = item.Key;
                var itemValue = item.Value;
                var prop = propertyInfo.FirstOrDefault(t => t.Name == itemKey);
                prop?.SetValue(clip, itemValue);
            }
            // The clip takes the transition entry's ID, so both describe the same transition.
            clip.ID = transitionContent.ID;
            transitionContent.VideoTransition = clip;
            UpdateVideoTransition(transitionContent, upClip, nextClip);
        }

        private void UpdateVideoTransition(AddTransitionContent videoTransition, AddClipContent upClip, AddClipContent nextClip)
        {
            AddClipContent clip = videoTransition.VideoTransition;
            // Duration is taken as seconds. For a Duration of 1.0 the length is 25 frames and the
            // half is 12. With the second clip starting at 125, the transition clip spans 113 to
            // 138.
            int length = (int)(videoTransition.Duration * 25);
            int begin = nextClip.BeginTime;
            int half = (int)(length / 2.0);
            begin -= half;
            clip.BeginTime = begin;
            clip.EndTime = begin + length;
            // BlankLength is set to the clip's start frame as text, so the transition track stays
            // empty up to that frame.
            clip.BlankLength = clip.BeginTime.ToString();
            int lengthFPS = TimeConverter.GetFPSLength(clip.EndTime - clip.BeginTime);
            // These parse the In and Out copied from the effect JSON, so both must be present as
            // integer strings or int.Parse throws.
            int ctrlIn = int.Parse(clip.In);
            int ctrlOut = int.Parse(clip.Out);
            int ctrlLength = TimeConverter.GetFPSLength(ctrlOut - ctrlIn);
            Dictionary<object, object> property = videoTransition.Property;
            // Only the video path reaches this point, and it requires a "resource" key in the
            // effect JSON or the lookup throws.
            string resource = property["resource"].ToString();
            clip.Resource = resource;
            clip.MltService = "avformat";
            // speed is the ratio of the resource's own length to the slot length. If the resource
            // is twice as long as the slot, speed is 2.0, the service becomes timewarp with
            // "2:resource", and Out is divided by 2.
            double speed = ctrlLength / (lengthFPS * 1.0);
            if (speed != 1)
            {
                clip.MltService = "timewarp";
                clip.Resource = string.Format("{0}:{1}", Math.Round(speed, 2), resource);
                ctrlOut = GetSpeedPropertyLength(int.Parse(clip.Out), speed);
            }
            lengthFPS = TimeConverter.GetFPSLength(ctrlOut - ctrlIn);
            clip.Out = ctrlOut.ToString();
            // EndTime is recomputed from the possibly rescaled Out, so it can differ from the
            // begin + length value set above.
            clip.EndTime = clip.BeginTime + TimeConverter.GetOut(lengthFPS);
        }

        /// <summary>
        /// Dividing by the speed and truncating shortens a clip sped up by speed &gt; 1 and
        /// lengthens one slowed down by speed &lt; 1.
        /// </summary>
        private int GetSpeedPropertyLength(int fpsLength, double speed)
        {
            return (int)(fpsLength / speed);
        }

        /// <summary>
        /// Splits transitionTime * 25 frames into in and out parts according to the anchor type.
        /// Only Center is used in this file.
        /// </summary>
        private void CalculateTransition(int transitionTime, TransitionType transitionType, out int transitionIn, out int transitionOut)
        {
            int length = (int)(25 * transitionTime);
            switch (transitionType)
            {
                case TransitionType.Center:
                    transitionIn = length / 2;
                    // An odd length puts the extra frame on the out side: 25 frames gives in 12
                    // and out 13.
                    transitionOut = length - transitionIn;
                    break;
                case TransitionType.OutPoint:
                    transitionIn = length;
                    transitionOut = 0;
                    break;

                case TransitionType.InPoint:
                    transitionIn = 0;
                    transitionOut = length;
                    break;

                // Any other type yields a zero-length transition on both sides.
                default:
                    transitionIn = 0;
                    transitionOut = 0;
                    break;
            }
        }
    }
}
