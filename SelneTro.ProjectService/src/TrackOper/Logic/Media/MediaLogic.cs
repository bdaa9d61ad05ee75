/*
 * Edits the media row of the current project's log. Clips are found by Index, ID or time, then
 * inserted, removed, moved, trimmed, sped up or reversed, and each edit returns the engine command
 * for it. Edits that change order or length finish with LayoutVideos, which renumbers Index and
 * lays the row out from frame 0. The placeholder clip is added with Index int.MaxValue so it sorts
 * last, and Real leaves it out. Speed, fade and LUT work is forwarded to the professional-track
 * MediaLogic, which is created and disposed on each call.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using SelneTro.ProjectService.TrackOper.Logic.Interface;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic.Media
{
    /// <summary>
    /// Simple-track media row: clips laid end to end by Index, ended by a placeholder when the audio runs longer.
    /// </summary>
    public class MediaLogic : LegacyLogicBase, IMediaLogic
    {
        #region Find
        /// <summary>
        /// The result is a new list ordered by Index; changing that list does not change Videos.
        /// </summary>
        public List<AddClipContent> GetAllClip() => Videos.OrderBy(v => v.Index).ToList();

        /// <summary>
        /// Real is rebuilt on every access, so each read sorts and filters the row again.
        /// </summary>
        private List<AddClipContent> Real => GetAllClip().Where(v => !v.PlaceholderMedia).ToList();

        /// <summary>
        /// Number of clips in the row, the placeholder not counted.
        /// </summary>
        public int Count() => Real.Count;

        /// <summary>
        /// Index lookups depend on LayoutVideos having numbered the row 0..n-1. The placeholder
        /// also holds an index, so this can return it.
        /// </summary>
        public AddClipContent FindByIndex(int index) => Videos.FirstOrDefault(v => v.Index == index);

        public AddClipContent FindByClipID(string id) => Videos.FirstOrDefault(v => v.ID == id);

        public AddClipContent GetPlaceholder() => Videos.FirstOrDefault(v => v.PlaceholderMedia);

        /// <summary>
        /// End times are inclusive, so a time equal to a clip's EndTime matches that clip. Times
        /// beyond the real media can match the placeholder.
        /// </summary>
        public AddClipContent FindByTimeContainPlaceholderMedia(int time) => Videos.FirstOrDefault(v => v.BeginTime <= time && v.EndTime >= time);

        public List<AddClipContent> FindAllMediaClip() => Real.Where(c => !IsPicture(c)).ToList();

        public List<AddClipContent> FindAllPicClip() => Real.Where(IsPicture).ToList();

        public List<AddClipContent> GetAllNotTextClip() => Real.Where(c => c.RawModel == null || c.RawModel._Type != MaterialType.Text).ToList();

        public Tuple<AddClipContent, AddClipContent> FindThisAndNextMedia(int index) => Tuple.Create(FindByIndex(index), FindByIndex(index + 1));

        /// <summary>
        /// Real is ordered by Index, so its last element is the final real clip and the placeholder
        /// never counts as last media.
        /// </summary>
        public bool IsLastMedia(int index) => Real.Count > 0 && Real.Last().Index == index;

        /// <summary>
        /// An index held inside the row (0..count).
        /// </summary>
        public int ValidMediaIndex(int index) => Math.Max(0, Math.Min(index, Real.Count));

        private static bool IsPicture(AddClipContent clip)
        {
            var type = clip.RawModel?._Type;
            // Both picture material types count as a picture.
            return type == MaterialType.Image || type == MaterialType.picture;
        }

        /// <summary>
        /// In/out frames of the transitions before and after a clip (0 when none).
        /// </summary>
        public void GetUpNextTransitionInOut(AddClipContent clip, ref int transitionIn, ref int transitionOut)
        {
            // A transition whose ClipBID is this clip leads into it, and one whose ClipAID is this
            // clip leads out of it. Only the first match on each side is used.
            var before = Transitions.FirstOrDefault(t => t.ClipBID == clip.ID);
            var after = Transitions.FirstOrDefault(t => t.ClipAID == clip.ID);
            // The transition's Duration is turned into frames by multiplying by
            // FrameUtil.DefaultFps and rounding.
            transitionIn = before == null ? 0 : (int)Math.Round(before.Duration * FrameUtil.DefaultFps);
            transitionOut = after == null ? 0 : (int)Math.Round(after.Duration * FrameUtil.DefaultFps);
        }
        #endregion

        #region Add / delete / move
        public Tuple<AddClipContent, CommandModel> AddByMaterial(AddMediaEntity entity)
        {
            var material = entity.Material as MaterialModel;
            // A missing or negative In starts the clip at frame 0.
            int inFrame = Math.Max(0, entity.In ?? 0);
            // When Out is given, the source length is the Out minus In span converted by
            // TimeConverter.GetFPSLength. Otherwise it is the material's FpsLength, or 0 when
            // there is no material.
            int length = entity.Out.HasValue ? TimeConverter.GetFPSLength(entity.Out.Value - (entity.In ?? 0)) : material?.FpsLength ?? 0;
            // A zero or negative speed is treated as 1.
            double speed = entity.Speed <= 0 ? 1 : entity.Speed;
            // The played length is the source length divided by speed, rounded, and at least 1.
            // For example, 100 at speed 2 gives 50, and 100 at speed 0.5 gives 200.
            length = Math.Max(1, (int)Math.Round(length / speed));
            // Out follows the played length: In 10 with length 50 gives Out 59. BeginTime, EndTime
            // and Index here are provisional, because InsertClip and LayoutVideos replace them.
            var clip = new AddClipContent
            {
                ID = NewId(),
                TrackID = "Track0",
                RawModel = material,
                Type = entity.Type,
                Title = material?.DisplayName,
                Resource = ClipHelper.BuildResource(material?.SourceFileAddress ?? material?.MaterialPath, speed, entity.Reverse),
                In = inFrame.ToString(),
                Out = (inFrame + length - 1).ToString(),
                EffectIds = entity.EffectIds ?? new List<AddFilterContent>(),
                AttributeInfo = entity.AttributeInfo ?? new EffectAttributeModel(),
                Index = Real.Count,
                BeginTime = 0,
                EndTime = length - 1,
            };
            // The insert index is the number of real clips that begin before entity.BeginTime. The
            // new clip therefore goes in front of the first clip starting at or after that time.
            return Tuple.Create(clip, InsertClip(clip, Real.Count(c => c.BeginTime < entity.BeginTime)));
        }

        /// <summary>
        /// Puts a clip into the row at an index; the clips after it move back.
        /// </summary>
        public CommandModel InsertClip(AddClipContent clip, int index)
        {
            // Clamping to 0..Real.Count makes an index past the end append after the last real
            // clip. The placeholder's index is then at least that value, so it is pushed back and
            // stays last.
            index = ValidMediaIndex(index);
            // Clips at or after the target shift up by one to free the index. LayoutVideos then
            // renumbers the row without gaps.
            foreach (var other in Videos.Where(v => v.Index >= index))
            {
                other.Index++;
            }
            clip.Index = index;
            Videos.Add(clip);
            LayoutVideos();
            return Cmd(EngineAction.AddClip, clip);
        }

        public CommandModel DeleteClip(AddClipContent clip)
        {
            // After removal, LayoutVideos moves later clips earlier and shifts their indexes down
            // by one.
            Videos.Remove(clip);
            LayoutVideos();
            return Cmd(EngineAction.DeleteClip, clip);
        }

        public CommandModel MoveClip(int fromIndex, int toIndex)
        {
            // The clip is taken out and the row laid out again first, so toIndex counts positions
            // in the row without the moved clip.
            var clip = FindByIndex(fromIndex);
            if (clip == null)
            {
                // An unknown index changes nothing and returns an empty command.
                return new CommandModel();
            }
            Videos.Remove(clip);
            LayoutVideos();
            toIndex = ValidMediaIndex(toIndex);
            // The same shift as in InsertClip frees toIndex for the moved clip.
            foreach (var other in Videos.Where(v => v.Index >= toIndex))
            {
                other.Index++;
            }
            clip.Index = toIndex;
            Videos.Add(clip);
            LayoutVideos();
            return Cmd(EngineAction.UpdateClip, clip);
        }
        #endregion

        #region Placeholder
        /// <summary>
        /// Length the placeholder needs so the row reaches the end of the audio (0 = none).
        /// </summary>
        public int CalcPlaceholderDuration() => Math.Max(0, AudioEnd() - VideoEnd(false));

        public CommandModel AddPlaceholder(int duration)
        {
            // A length of zero or less, or an existing placeholder, gives an empty command;
            // AlterPlaceholder resizes an existing one.
            if (duration <= 0 || GetPlaceholder() != null)
            {
                return new CommandModel();
            }
            // Index int.MaxValue sorts the placeholder after every clip. LayoutVideos then gives
            // it the next index and a BeginTime at the row's end, keeping the length carried by
            // EndTime.
            var placeholder = new AddClipContent { ID = NewId(), TrackID = "Track0", PlaceholderMedia = true, In = "0", Out = (duration - 1).ToString(), Index = int.MaxValue, EndTime = duration - 1 };
            Videos.Add(placeholder);
            LayoutVideos();
            return Cmd(EngineAction.AddClip, placeholder);
        }

        public CommandModel DeletePlaceholder()
        {
            var placeholder = GetPlaceholder();
            // DeleteClip lays the row out again after removing the placeholder.
            return placeholder == null ? new CommandModel() : DeleteClip(placeholder);
        }

        public CommandModel AlterPlaceholder(int duration)
        {
            // A missing placeholder is created, and a length of zero or less removes it.
            var placeholder = GetPlaceholder();
            if (placeholder == null)
            {
                return AddPlaceholder(duration);
            }
            if (duration <= 0)
            {
                return DeletePlaceholder();
            }
            placeholder.Out = (duration - 1).ToString();
            // EndTime is set from the current BeginTime so LayoutVideos reads the new length.
            placeholder.EndTime = placeholder.BeginTime + duration - 1;
            LayoutVideos();
            return Cmd(EngineAction.UpdateClip, placeholder);
        }
        #endregion

        #region Trim / speed / reverse
        /// <summary>
        /// A trim of the clip at an index keeps its source range and the minimum length.
        /// </summary>
        public bool CanTrim(int index, int trimLeft, int trimRight, ref int newTrimLeft, ref int newTrimRight)
        {
            // Trim values are signed: a negative trimLeft extends the start earlier, and a
            // positive trimRight extends the end later.
            var clip = FindByIndex(index);
            if (clip == null)
            {
                return false;
            }
            int inFrame = int.TryParse(clip.In, out var i) ? i : 0;
            int outFrame = int.TryParse(clip.Out, out var o) ? o : 0;
            // Pictures have no source end. Other clips are capped one frame below the length
            // ClipHelper.GetSpeedPropertyLength returns for them.
            int max = IsPicture(clip) ? int.MaxValue : ClipHelper.GetSpeedPropertyLength(clip, 0.0) - 1;
            // A left trim may reach frame 0 but no further: In 10 with trimLeft -15 becomes -10.
            newTrimLeft = Math.Max(trimLeft, -inFrame);
            // The right trim is cut so Out stays within the cap: Out 90, cap 99 and trimRight 20
            // give 9.
            newTrimRight = Math.Min(trimRight, max - outFrame);
            // The length test uses the clamped values, and the ref results are set even when the
            // method returns false.
            return Duration(clip) - newTrimLeft + newTrimRight >= TimeConverter.GetMinFPS();
        }

        public CommandModel TrimClip(AddClipContent clip, int trimLeft, int trimRight, out int inFrame, out int outFrame)
        {
            // In moves by trimLeft but not below 0. Out moves by trimRight but not below the new
            // In, so at least one frame remains.
            inFrame = Math.Max(0, (int.TryParse(clip.In, out var i) ? i : 0) + trimLeft);
            outFrame = Math.Max(inFrame, (int.TryParse(clip.Out, out var o) ? o : 0) + trimRight);
            clip.In = inFrame.ToString();
            clip.Out = outFrame.ToString();
            // EndTime follows the new span before LayoutVideos shifts later clips. For example, In
            // 10 and Out 59 trimmed by 5 and -5 give In 15, Out 54 and a 40-frame clip.
            clip.EndTime = clip.BeginTime + outFrame - inFrame;
            LayoutVideos();
            return Cmd(EngineAction.UpdateClip, clip);
        }

        public bool CheckCanSetSpeed(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            // The clip's duration is scaled by speedLength / srcSpeedLength, and without a source
            // length the duration is kept. For example, 100 frames with 200 then 100 gives 50.
            int newLength = srcSpeedLength <= 0 ? Duration(clip) : (int)Math.Round(Duration(clip) * (double)speedLength / srcSpeedLength);
            return speed > 0 && newLength >= TimeConverter.GetMinFPS();
        }

        public Tuple<int, int, int, int, string, string> CalcMediaSpeedAndReverse(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            // The professional-track MediaLogic does the calculation and is disposed as soon as it
            // returns.
            using (var logic = new ProfessionalTrack.Logic.Media.MediaLogic())
            {
                return logic.CalcMediaSpeedAndReverse(clip, speed, srcSpeedLength, speedLength, reverse);
            }
        }

        public CommandModel SetMediaSpeedAndReverse(AddClipContent clip, int inFrame, int outFrame, string mltService, string resource, bool reverse, out int newIn, out int newOut)
        {
            // The given In and Out are applied unchanged and echoed back. EndTime takes the new
            // span before the row is laid out again.
            newIn = inFrame;
            newOut = outFrame;
            clip.In = inFrame.ToString();
            clip.Out = outFrame.ToString();
            clip.MltService = mltService;
            clip.Resource = resource;
            clip.EndTime = clip.BeginTime + outFrame - inFrame;
            LayoutVideos();
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Turns the clip's direction; in/out mirror within the material length.
        /// </summary>
        public CommandModel SetClipReverse(AddClipContent clip, int materialLength)
        {
            int inFrame = int.TryParse(clip.In, out var i) ? i : 0;
            int outFrame = int.TryParse(clip.Out, out var o) ? o : 0;
            // The new direction is the opposite of what ClipHelper reads from the current
            // resource. The resource is rebuilt keeping its current speed.
            bool reverse = !ClipHelper.GetIsReverse(clip.Resource);
            // In and Out are mirrored within the material and held at 0 or above. With length 100,
            // In 10 and Out 59 become In 40 and Out 89.
            clip.In = Math.Max(0, materialLength - 1 - outFrame).ToString();
            clip.Out = Math.Max(0, materialLength - 1 - inFrame).ToString();
            clip.Resource = ClipHelper.BuildResource(clip.Resource, ClipHelper.GetSpeed(clip.Resource), reverse);
            return Cmd(EngineAction.UpdateClip, clip);
        }
        #endregion

        #region Audio of a clip
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame, bool checkChange)
        {
            using (var logic = new ProfessionalTrack.Logic.Media.MediaLogic())
            {
                return logic.CalcAudioFadeInOutBySetTrim(clip, inFrame, outFrame, checkChange);
            }
        }

        /// <summary>
        /// This overload calls the four-argument version with checkChange set to true.
        /// </summary>
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame) => CalcAudioFadeInOutBySetTrim(clip, inFrame, outFrame, true);

        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetSpeed(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            using (var logic = new ProfessionalTrack.Logic.Media.MediaLogic())
            {
                return logic.CalcAudioFadeInOutBySetSpeed(clip, speed, srcSpeedLength, speedLength, reverse);
            }
        }

        public CommandModel ChangeAudioProperties(AddClipContent clip, double volume, int fadeIn, int fadeOut)
        {
            // Volume is written with the invariant culture, so its decimal separator does not
            // depend on the system locale.
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetAudio(clip, fadeIn, fadeOut, volume.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The int overload serves IMediaLogic and forwards to the double version.
        /// </summary>
        public CommandModel ChangeAudioProperties(AddClipContent clip, int volume, int fadeIn, int fadeOut) => ChangeAudioProperties(clip, (double)volume, fadeIn, fadeOut);
        #endregion

        #region Properties
        public CommandModel ChangeEffect(AddClipContent clip, float brightness, float saturation, float contrast)
        {
            // A clip without attributes gets a new set before the three values are written.
            clip.AttributeInfo = clip.AttributeInfo ?? new EffectAttributeModel();
            clip.AttributeInfo.Brightness = brightness;
            clip.AttributeInfo.Saturation = saturation;
            clip.AttributeInfo.Contrast = contrast;
            return Cmd(EngineAction.UpdateClip, clip);
        }

        public CommandModel ChangeLutEffect(AddClipContent clip, string lut3D, string lutPath)
        {
            using (var logic = new ProfessionalTrack.Logic.Media.MediaLogic())
            {
                return logic.ChangeLutEffect(clip, lut3D, lutPath);
            }
        }

        public CommandModel ChangeFlipRotation(AddClipContent clip, bool flipH, bool flipV, int rotation)
        {
            clip.AttributeInfo = clip.AttributeInfo ?? new EffectAttributeModel();
            clip.AttributeInfo.FlipH = flipH;
            clip.AttributeInfo.FlipV = flipV;
            // The rotate filter lives on AttributeInfo.FilterRotate and is created on first use
            // through ClipFilters.Create with no material. The rotation is stored as a string
            // under "rotation".
            var rotate = clip.AttributeInfo.FilterRotate ?? ClipFilters.Create(clip, null, "Rotate");
            rotate.Property = rotate.Property ?? new Dictionary<object, object>();
            rotate.Property["rotation"] = rotation.ToString();
            clip.AttributeInfo.FilterRotate = rotate;
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Crop of a clip; kept in its Crop filter.
        /// </summary>
        public CommandModel ChangeCrop(AddClipContent clip, string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo)
        {
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetCrop(clip, ClipFilters.Crop, ratioMode, left, top, right, bottom, cropMaxInfo));
        }

        /// <summary>
        /// Puts back a kept crop filter.
        /// </summary>
        public CommandModel ChangeCrop(AddClipContent clip, AddFilterContent crop)
        {
            // Every crop filter is removed first, so a null crop leaves the clip with no crop
            // filter and returns an empty command.
            ClipFilters.Filters(clip).RemoveAll(f => f.FilterType == ClipFilters.Crop);
            if (crop == null)
            {
                return new CommandModel();
            }
            // The filter type is forced to Crop so that later lookups by type find it.
            crop.FilterType = ClipFilters.Crop;
            ClipFilters.Filters(clip).Add(crop);
            return Cmd(EngineAction.UpdateFilter, crop);
        }

        public CommandModel DeleteCrop(AddClipContent clip)
        {
            // With no crop filter, nothing changes and the command is empty.
            var crop = ClipFilters.Get(clip, ClipFilters.Crop);
            if (crop == null)
            {
                return new CommandModel();
            }
            ClipFilters.Filters(clip).Remove(crop);
            return Cmd(EngineAction.DeleteFilter, crop);
        }
        #endregion
    }
}
