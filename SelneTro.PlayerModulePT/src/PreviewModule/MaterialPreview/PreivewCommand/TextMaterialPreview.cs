/*
 * Builds the preview command for a text material. CreateCommand either hands the work to
 * CreateTextTemplate for template text or builds one clip from the material's text video on
 * Track1, placed after a placeholder. The template path appends actions to the passed command in a
 * fixed order. Media templates get a placeholder, a clip, an attribute filter with default
 * transform values and a watermark filter. Other templates get a single clip on Track0. Both
 * template paths copy the material's PlayUrl file into the temp cache and point at the copy.
 */
using System;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 创建文本预览命令
    /// </summary>
    class TextMaterialPreview : MaterialPreviewBase
    {
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            var command = new CommandModel();


            // Template text returns early, so the placeholder and clip built below are never added
            // for it.
            if (!string.IsNullOrEmpty(materialModel.TextType) && materialModel.TextType == Models.Model.Text.TextConstant._TextTemplate)
            {
                //新文字模板逻辑调整
                CreateTextTemplate(materialModel, command);
                return command;
            }            
            string playUrl = materialModel.TextVideoPath;
            string mltServie = GetMLTService(materialModel);

            int _in = 0;
            int _out = GetOut(materialModel);

            string trackId = "Track1";
            string title = materialModel.EffectName;

            AddClipContent addClipContent = CreateClipContent(trackId, title, _in, _out, 0, mltServie, playUrl, materialModel);
 

            // The placeholder counts frames inclusively: with _in 0 and _out 249 it is 250 frames
            // long.
            command.Combine(AddPlaceholder(_out - _in + 1));
            command.Add(MovieCommand.AddClip, addClipContent);
            return command;
        }

        /// <summary>
        /// Fills commandModel in place instead of returning a new command; the caller returns the
        /// same instance it passed in.
        /// </summary>
        private void CreateTextTemplate(MaterialModel materialModel, CommandModel commandModel)
        {
            bool isNewWatermark = materialModel.IsMediaTextTemplate();
            if (isNewWatermark)
            {
                // The placeholder spans FpsLength frames while the clip's Out is FpsLength - 1
                // because Out is inclusive: FpsLength 100 gives a clip ending at frame 99.
                CommandModel placeCommand = AddPlaceholder(materialModel.FpsLength);
                commandModel.Combine(placeCommand);
                // The clip plays the material's PreviewPath on Track1 and takes its service from
                // the effect JSON's "mlt_service" entry.
                AddClipContent addClipContent = new AddClipContent()
                {
                    In = $"{materialModel.In}",
                    Out = $"{materialModel.FpsLength - 1}",
                    Index = 0,
                    MltService = materialModel.EffectJson["mlt_service"],
                    RawModel = materialModel,
                    Resource = materialModel.PreviewPath,
                    BlankLength = "0",
                    Title = materialModel.DisplayName,
                    Type = ClipType.UserClip.ToString(),
                    TrackID = string.Format("Track{0}", 1)
                };
                CommandModel command = new CommandModel();
                command.Add(new JsonActionBase(MovieCommand.AddClip, addClipContent ));                
                commandModel.Combine(command);

                // The filter is tied to the clip just added through the clip's ID and track, so it
                // must be built after addClipContent.
                AddFilterContent addFilter = new AddFilterContent()
                {
                    Property = new System.Collections.Generic.Dictionary<object, object> { },
                    ClipID = addClipContent.ID,
                    Title = "attribute",
                    TrackID = addClipContent.TrackID,
                };

                var propertyDic = addFilter.Property;
                // A fresh ResizeEditPropertiesModel supplies the default transform, so the preview
                // starts unflipped, unrotated and unscaled as that model defines. Width and height
                // reuse the scale values, and flips are written as "1" or "0".
                ResizeEditPropertiesModel pp = new ResizeEditPropertiesModel();
                propertyDic.Add("avfilter.hflip", $"{(pp.Flip_H ? "1" : "0")}");
                propertyDic.Add("avfilter.vflip", $"{(pp.Flip_V ? "1" : "0")}");

                propertyDic.Add("transition.fix_rotate_x", $"{pp.Rotate}");
                propertyDic.Add("scale.x", $"{pp.Scale_X}");
                propertyDic.Add("scale.y", $"{pp.Scale_Y}");
                propertyDic.Add("transform.x", $"{pp.Transform_X}");
                propertyDic.Add("transform.y", $"{pp.Transform_Y}");

                propertyDic.Add("width", $"{pp.Scale_X}");
                propertyDic.Add("height", $"{pp.Scale_Y}");
                propertyDic.Add("alpha", $"{pp.Alpha}");
                propertyDic.Add("clipType", ClipContentType.TransitionClip.ToString());
                CommandModel command1 = new CommandModel();
                command1.Add(new JsonActionBase(MovieCommand.AddFilter, addFilter));
                commandModel.Combine(command1);

                //=====添加相关水印记录变量
                var htmlTmp = Path.Combine(PathUtils.TempFilesCachPath, $"{addClipContent.ID}.HTML");
                // The HTML is copied under the clip's ID with overwrite on, so a clip ID seen
                // again replaces the earlier copy. The watermark filter reads the copy, not the
                // original. File.Copy throws if PlayUrl does not exist.
                File.Copy(materialModel.PlayUrl, htmlTmp, true);
                AddFilterContent addFilterContent = new AddFilterContent()
                {
                    Property = new System.Collections.Generic.Dictionary<object, object>
                    {
                        {"mlt_service", "watermark"},
                        {"resource", htmlTmp },
                        {"clipType",ClipContentType.EffectClip.ToString()}
                    }

                    ,
                    ClipID = addClipContent.ID,
                    ID = addClipContent.ID + "_watermark",
                    In = addClipContent.In,
                    Out = addClipContent.Out,
                    TrackID = addClipContent.TrackID,
                    Title = "watermark"
                };
                CommandModel addWatermark = new CommandModel();
                var jsonC = new JsonActionBase(MovieCommand.AddFilter, addFilterContent);
                addWatermark.Add(jsonC);
                commandModel.Combine(addWatermark);
                return;
            }

            // Templates that are not media templates get one clip on Track0 and no placeholder or
            // filters.
            AddClipContent addClipContent2 = new AddClipContent()
            {
                Resource = materialModel.PlayUrl,
                BlankLength = "0",
                Index = 0,
                In = $"{materialModel.In}",
                Out = $"{materialModel.FpsLength - 1}",
                Title = materialModel.DisplayName,
                Type = ClipType.UserClip.ToString(),
                TrackID = string.Format("Track{0}", 0)
            };
            var htmlFile2 = addClipContent2.ID + ".HTML";
            var copyFilesPath1 = Path.Combine(PathUtils.TempFilesCachPath, htmlFile2);
            File.Copy(materialModel.PlayUrl, copyFilesPath1, true);
            // Resource first holds PlayUrl and is then replaced by the cached copy, which is named
            // after the clip's ID and so can only be built once the clip exists.
            addClipContent2.Resource = copyFilesPath1;
            CommandModel command2 = new CommandModel();
            command2.Add(MovieCommand.AddClip, addClipContent2);
            commandModel.Combine(command2);

        }

    }
}
