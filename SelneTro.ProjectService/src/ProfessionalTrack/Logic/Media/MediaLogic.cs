using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.PropertyEditModel.ClipAnimation;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Media
{
    /// <summary>
    /// Video and image clips: the main track ("Track1", clips follow each other without gaps) and the
    /// attach tracks, with their speed, trims, filters/effects/motions and properties.
    /// </summary>
    public class MediaLogic : LogicBase
    {
        #region Find
        public AddClipContent FindClip(string id, string trackId) => Find<AddClipContent>(id, trackId);

        public AddClipContent FindMainTrackClip(string id) => Find<AddClipContent>(id, MainTrackId);

        public AddClipContent FindByTime(int time, string trackId)
        {
            return Contents(trackId).OfType<AddClipContent>().FirstOrDefault(c => c.BeginTime <= time && c.EndTime >= time);
        }

        public IList<AddClipContent> FindAllPicClip(string trackId) => Contents(trackId).OfType<AddClipContent>().Where(IsPicture).ToList();

        public IList<AddClipContent> FindAllMediaClip(string trackId) => Contents(trackId).OfType<AddClipContent>().Where(c => !IsPicture(c) && !c.PlaceholderMedia).ToList();

        /// <summary>
        /// Clips of a track that begin at or after a time.
        /// </summary>
        public List<AddClipContent> GetTimeAfterClip(int time, string trackId)
        {
            return Contents(trackId).OfType<AddClipContent>().Where(c => c.BeginTime >= time && !c.PlaceholderMedia).ToList();
        }

        /// <summary>
        /// Attach-track contents that begin within the span of a main-track clip (they follow it).
        /// </summary>
        public List<ContentBase> GetMainClipRelational(AddClipContent mainClip)
        {
            return VideoTracks.Where(t => t.ID != MainTrackId).SelectMany(t => SegmentsOf(t)).Select(s => s.Content)
                .Where(c => c != null && !(c is TransitionContent) && c.BeginTime >= mainClip.BeginTime && c.BeginTime <= mainClip.EndTime).ToList();
        }

        private static bool IsPicture(AddClipContent clip)
        {
            var type = clip.RawModel?._Type;
            return type == MaterialType.Image || type == MaterialType.picture;
        }
        #endregion

        #region Add / delete
        /// <summary>
        /// Creates a clip from a material (in/out in ms, speed and direction) and puts it on its track.
        /// </summary>
        public Tuple<AddClipContent, CommandModel> AddByMaterial(AddMediaEntity entity)
        {
            var material = entity.Material as MaterialModel;
            int inFrame = Math.Max(0, entity.In ?? 0);
            int length = entity.Out.HasValue
                ? TimeConverter.GetFPSLength(entity.Out.Value - (entity.In ?? 0))
                : material.FpsLength;
            double speed = entity.Speed <= 0 ? 1 : entity.Speed;
            int speedLength = Math.Max(1, (int)Math.Round(length / speed));
            var clip = new AddClipContent
            {
                ID = NewId(),
                TrackID = string.IsNullOrEmpty(entity.TrackId) ? MainTrackId : entity.TrackId,
                RawModel = material,
                Type = entity.Type,
                Title = material?.DisplayName,
                Resource = ClipHelper.BuildResource(material?.SourceFileAddress ?? material?.MaterialPath, speed, entity.Reverse),
                In = inFrame.ToString(),
                Out = (inFrame + speedLength - 1).ToString(),
                EffectIds = entity.EffectIds ?? new List<AddFilterContent>(),
                AttributeInfo = entity.AttributeInfo ?? new EffectAttributeModel(),
                KeyFrameBaseEntities = entity.KeyFrameBaseEntities,
                SourceSpeedTotalFrames = entity.SourceSpeedTotalFrames,
                SourceDuration = material?.FpsLength ?? 0,
            };
            clip.AttributeInfo.LUT3D = entity.LUT3D ?? clip.AttributeInfo.LUT3D;
            clip.AttributeInfo.Brightness = entity.Brightness;
            clip.AttributeInfo.Saturation = entity.Saturation;
            clip.AttributeInfo.Contrast = entity.Contrast;
            SetTime(clip, entity.BeginTime, entity.BeginTime + speedLength - 1);
            return Tuple.Create(clip, AddClip(clip));
        }

        public CommandModel AddClip(AddClipContent clip)
        {
            Insert(clip, MaterialType.Video);
            return Cmd(EngineAction.AddClip, clip);
        }

        public CommandModel DeleteClip(AddClipContent clip)
        {
            Remove(clip);
            return Cmd(EngineAction.DeleteClip, clip);
        }

        /// <summary>
        /// Main track: the time a clip added at a time goes to (the main track has no gaps: a time past the
        /// end goes to the end, a time inside a clip to that clip's end, or its begin in its first half when dragged).
        /// </summary>
        public int GetMainTrackAddTime(int time, bool dragAdd)
        {
            var clips = Contents(MainTrackId).OfType<AddClipContent>().Where(c => !c.PlaceholderMedia).ToList();
            if (clips.Count == 0)
            {
                return 0;
            }
            var under = clips.FirstOrDefault(c => c.BeginTime <= time && c.EndTime >= time);
            if (under == null)
            {
                return time > clips.Max(c => c.EndTime) ? clips.Max(c => c.EndTime) + 1 : time;
            }
            return dragAdd && time - under.BeginTime < Duration(under) / 2 ? under.BeginTime : under.EndTime + 1;
        }

        /// <summary>
        /// Id of the engine's placeholder clip on the main track.
        /// </summary>
        private const string PlaceholderId = "placeholder";

        /// <summary>
        /// Moves the engine's placeholder clip (timeline end marker) behind the last content; the
        /// placeholder is not kept in the track model.
        /// </summary>
        public CommandModel AppendPlaceholder()
        {
            var command = Cmd(EngineAction.DeleteClip, new AddClipContent { ID = PlaceholderId, TrackID = MainTrackId, PlaceholderMedia = true });
            int begin = MaxTime() + 1;
            var placeholder = new AddClipContent { ID = PlaceholderId, TrackID = MainTrackId, PlaceholderMedia = true, In = "0", Out = "0" };
            SetTime(placeholder, begin, begin);
            command.Combine(Cmd(EngineAction.AddClip, placeholder));
            return command;
        }

        /// <summary>
        /// New begin/end of the main-track clips after deleted clips close up.
        /// </summary>
        public List<TrackClipOperEntity> HandelMainTrackByDelete(List<AddClipContent> deleted)
        {
            var ids = new HashSet<string>(deleted.Select(d => d.ID));
            var result = new List<TrackClipOperEntity>();
            int time = 0;
            foreach (var clip in Contents(MainTrackId).OfType<AddClipContent>().Where(c => !c.PlaceholderMedia && !ids.Contains(c.ID)))
            {
                if (clip.BeginTime != time)
                {
                    result.Add(new TrackClipOperEntity { ClipContent = clip, BeginTime = time, EndTime = time + Duration(clip) - 1, Action = TrackClipOperAction.Update });
                }
                time += Duration(clip);
            }
            return result;
        }

        /// <summary>
        /// Main-track clips after a clip shifted by a change of its length.
        /// </summary>
        public List<TrackClipOperEntity> UpdateAfterClipBeginEndTime(AddClipContent clip, int change)
        {
            return Contents(clip.TrackID).OfType<AddClipContent>().Where(c => c.ID != clip.ID && c.BeginTime > clip.BeginTime && !c.PlaceholderMedia)
                .Select(c => new TrackClipOperEntity { ClipContent = c, BeginTime = c.BeginTime + change, EndTime = c.EndTime + change, Action = TrackClipOperAction.Update }).ToList();
        }

        /// <summary>
        /// Main track: moving a clip to a time gives its new index and the new times of all clips that shift.
        /// </summary>
        public List<TrackClipOperEntity> FindByMoveMainTrackMedia(AddClipContent clip, int toTime, out int toIndex)
        {
            var others = Contents(MainTrackId).OfType<AddClipContent>().Where(c => c.ID != clip.ID && !c.PlaceholderMedia).ToList();
            toIndex = others.Count(c => c.BeginTime + Duration(c) / 2 < toTime);
            var order = new List<AddClipContent>(others);
            order.Insert(toIndex, clip);
            var result = new List<TrackClipOperEntity>();
            int time = 0;
            foreach (var c in order)
            {
                if (c.BeginTime != time)
                {
                    result.Add(new TrackClipOperEntity { ClipContent = c, BeginTime = time, EndTime = time + Duration(c) - 1, Action = ReferenceEquals(c, clip) ? TrackClipOperAction.Move : TrackClipOperAction.Update });
                }
                time += Duration(c);
            }
            return result;
        }

        /// <summary>
        /// Clips that change because a clip changes speed: later main-track clips move, attach clips
        /// under the new span are left; on an attach track the clips the clip now runs into are cut or deleted.
        /// </summary>
        public List<TrackClipOperEntity> FinMediaOperBySpeed(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            int newLength = srcSpeedLength <= 0 ? Duration(clip) : (int)Math.Round(Duration(clip) * (double)speedLength / srcSpeedLength);
            int change = newLength - Duration(clip);
            if (clip.TrackID == MainTrackId)
            {
                return UpdateAfterClipBeginEndTime(clip, change);
            }
            int newEnd = clip.BeginTime + newLength - 1;
            var result = new List<TrackClipOperEntity>();
            foreach (var c in Contents(clip.TrackID).Where(c => c.ID != clip.ID && c.BeginTime > clip.BeginTime && c.BeginTime <= newEnd))
            {
                result.Add(c.EndTime <= newEnd
                    ? new TrackClipOperEntity { ClipContent = c, BeginTime = c.BeginTime, EndTime = c.EndTime, Action = TrackClipOperAction.Delete }
                    : new TrackClipOperEntity { ClipContent = c, BeginTime = newEnd + 1, EndTime = c.EndTime, Action = TrackClipOperAction.Update });
            }
            return result;
        }
        #endregion

        #region Move / trim / time
        public CommandModel Move(AddClipContent clip, int index, int beginTime, int endTime)
        {
            clip.Index = index;
            SetTime(clip, beginTime, endTime);
            var track = FindTrack(clip.TrackID);
            if (track != null)
            {
                Reindex(track);
            }
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Moves a clip to another track and begin time, trimmed by the given edges.
        /// </summary>
        public CommandModel MoveTrimClip(AddClipContent clip, int beginTime, int trimLeft, int trimRight)
        {
            var command = new CommandModel();
            command.Combine(Cmd(EngineAction.DeleteClip, clip));
            Remove(clip);
            TrimSource(clip, trimLeft, trimRight);
            SetTime(clip, beginTime, beginTime + Duration(clip) - 1);
            Insert(clip, MaterialType.Video);
            command.Combine(Cmd(EngineAction.AddClip, clip));
            return command;
        }

        public CommandModel UpdateBeginEndTime(AddClipContent clip, int beginTime, int endTime)
        {
            SetTime(clip, beginTime, endTime);
            var track = FindTrack(clip.TrackID);
            if (track != null)
            {
                Reindex(track);
            }
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Main-track trim: the source in/out and the length change, the begin stays.
        /// </summary>
        public CommandModel TrimMainClip(AddClipContent clip, int trimLeft, int trimRight)
        {
            TrimSource(clip, trimLeft, trimRight);
            SetTime(clip, clip.BeginTime, clip.EndTime - trimLeft + trimRight);
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Attach-track trim: the left trim moves the begin.
        /// </summary>
        public CommandModel TrimAttachClip(AddClipContent clip, int trimLeft, int trimRight)
        {
            TrimSource(clip, trimLeft, trimRight);
            SetTime(clip, clip.BeginTime + trimLeft, clip.EndTime + trimRight);
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// A main-track trim keeps the source in range: In can't go below 0, Out not past the material.
        /// </summary>
        public bool CanTrimMainMedia(AddClipContent clip, int trimLeft, int trimRight, out int newTrimLeft, out int newTrimRight)
        {
            int inFrame = ParseFrame(clip.In);
            int outFrame = ParseFrame(clip.Out);
            int max = IsPicture(clip) ? int.MaxValue : ClipHelper.GetSpeedPropertyLength(clip, 0.0) - 1;
            newTrimLeft = Math.Max(trimLeft, -inFrame);
            newTrimRight = Math.Min(trimRight, max - outFrame);
            int length = Duration(clip) - newTrimLeft + newTrimRight;
            return length >= TimeConverter.GetMinFPS() && (newTrimLeft != 0 || newTrimRight != 0);
        }

        private static void TrimSource(AddClipContent clip, int trimLeft, int trimRight)
        {
            clip.In = Math.Max(0, ParseFrame(clip.In) + trimLeft).ToString();
            clip.Out = Math.Max(0, ParseFrame(clip.Out) + trimRight).ToString();
        }

        private static int ParseFrame(string value) => int.TryParse(value, out var frame) ? frame : 0;
        #endregion

        #region Speed
        /// <summary>
        /// Whether a speed fits: an attach clip must not run into the next clip of its track.
        /// </summary>
        public bool CheckCanSetSpeed(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            if (speed <= 0)
            {
                return false;
            }
            int newLength = srcSpeedLength <= 0 ? Duration(clip) : (int)Math.Round(Duration(clip) * (double)speedLength / srcSpeedLength);
            if (newLength < TimeConverter.GetMinFPS())
            {
                return false;
            }
            return clip.TrackID == MainTrackId || newLength <= Duration(clip) || IsFree(clip.TrackID, clip.BeginTime, clip.BeginTime + newLength - 1, clip.ID);
        }

        /// <summary>
        /// New (in, out, source start, source duration, service, resource) of a clip at a speed, turned
        /// round when <paramref name="reverse"/> is set; in/out scale from the old speed length to the new one,
        /// turning round mirrors them.
        /// </summary>
        public Tuple<int, int, int, int, string, string> CalcMediaSpeedAndReverse(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            if (srcSpeedLength <= 0 || speedLength <= 0)
            {
                return null;
            }
            double scale = (double)speedLength / srcSpeedLength;
            int inFrame = (int)Math.Round(ParseFrame(clip.In) * scale);
            int length = Math.Max(1, (int)Math.Round(Duration(clip) * scale));
            if (reverse)
            {
                inFrame = Math.Max(0, speedLength - inFrame - length);
            }
            bool reversed = reverse != ClipHelper.GetIsReverse(clip.Resource);
            var service = speed == 1 && !reversed ? "avformat" : "timewarp";
            return Tuple.Create(inFrame, inFrame + length - 1, clip.SourceStart, clip.SourceDuration, service, ClipHelper.BuildResource(clip.Resource, speed, reversed));
        }

        public CommandModel SetMediaSpeedAndReverse(AddClipContent clip, int inFrame, int outFrame, int speedLength, string mltService, string resource, bool reverse, out int newIn, out int newOut)
        {
            newIn = inFrame;
            newOut = outFrame;
            clip.In = inFrame.ToString();
            clip.Out = outFrame.ToString();
            clip.MltService = mltService;
            clip.Resource = resource;
            clip.SourceSpeedTotalFrames = speedLength;
            SetTime(clip, clip.BeginTime, clip.BeginTime + outFrame - inFrame);
            return Cmd(EngineAction.UpdateClip, clip);
        }
        #endregion

        #region Audio of a clip
        /// <summary>
        /// Fades of a clip after a trim to [in, out]: fades longer than the new length are shortened.
        /// Returns (current, new) or null when nothing changes.
        /// </summary>
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame, bool checkChange = true)
        {
            var src = ClipFilters.GetAudio(clip);
            int length = Math.Max(0, outFrame - inFrame + 1);
            var dest = new AudioEditPropertiesModel(Math.Min(src.FadeIn, length), Math.Min(src.FadeOut, length), src.VolumeGain);
            if (checkChange && dest.FadeIn == src.FadeIn && dest.FadeOut == src.FadeOut)
            {
                return null;
            }
            return Tuple.Create(src, dest);
        }

        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetTrim(AddClipContent clip, int inFrame, int outFrame)
        {
            return CalcAudioFadeInOutBySetTrim(clip, inFrame, outFrame, true);
        }

        /// <summary>
        /// Fades of a clip after a speed change scale with its length.
        /// </summary>
        public Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> CalcAudioFadeInOutBySetSpeed(AddClipContent clip, double speed, int srcSpeedLength, int speedLength, bool reverse)
        {
            var src = ClipFilters.GetAudio(clip);
            if (srcSpeedLength <= 0 || (src.FadeIn == 0 && src.FadeOut == 0))
            {
                return null;
            }
            double scale = (double)speedLength / srcSpeedLength;
            var dest = new AudioEditPropertiesModel((int)Math.Round(src.FadeIn * scale), (int)Math.Round(src.FadeOut * scale), src.VolumeGain);
            return Tuple.Create(src, dest);
        }

        /// <summary>
        /// Gain and fades of a clip, as given (a mute comes as gain 0); <paramref name="isTrim"/> marks
        /// fades a trim cut short.
        /// </summary>
        public CommandModel ChangeAudioProperties(AddClipContent clip, double volume, int fadeIn, int fadeOut, bool isTrim)
        {
            var filter = ClipFilters.SetAudio(clip, fadeIn, fadeOut, volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return Cmd(EngineAction.UpdateFilter, filter);
        }

        public CommandModel ChangeAudioProperties(AddClipContent clip, int volume, int fadeIn, int fadeOut, bool isTrim)
        {
            return ChangeAudioProperties(clip, (double)volume, fadeIn, fadeOut, isTrim);
        }
        #endregion

        #region Filters, effects, motions
        public Tuple<AddFilterContent, CommandModel> AddFilter(AddClipContent clip, MaterialModel material) => AddClipFilter(clip, material, ClipFilters.Filter, true);

        public CommandModel AddFilter(AddClipContent clip, AddFilterContent filter) => Attach(clip, filter);

        public CommandModel DeleteFilter(AddClipContent clip, string id) => Detach(clip, id);

        public Tuple<AddFilterContent, CommandModel> AddEffect(AddClipContent clip, MaterialModel material) => AddClipFilter(clip, material, ClipFilters.Effect, false);

        public CommandModel AddEffect(AddClipContent clip, AddFilterContent filter) => Attach(clip, filter);

        public CommandModel DeleteEffect(AddClipContent clip, string id) => Detach(clip, id);

        public Tuple<AddFilterContent, CommandModel> AddMotion(AddClipContent clip, MaterialModel material) => AddClipFilter(clip, material, ClipFilters.Motion, true);

        public CommandModel AddMotion(AddClipContent clip, AddFilterContent filter) => Attach(clip, filter);

        public CommandModel DeleteMotion(AddClipContent clip, string id) => Detach(clip, id);

        /// <summary>
        /// A clip carries one filter and one motion (a new one replaces the old); effects add up.
        /// </summary>
        private Tuple<AddFilterContent, CommandModel> AddClipFilter(AddClipContent clip, MaterialModel material, string filterType, bool single)
        {
            var command = new CommandModel();
            if (single)
            {
                foreach (var old in ClipFilters.Filters(clip).Where(f => f.FilterType == filterType).ToList())
                {
                    command.Combine(Detach(clip, old.ID));
                }
            }
            var filter = ClipFilters.Create(clip, material, filterType);
            command.Combine(Attach(clip, filter));
            return Tuple.Create(filter, command);
        }

        private static CommandModel Attach(AddClipContent clip, AddFilterContent filter)
        {
            if (filter == null)
            {
                return new CommandModel();
            }
            filter.ClipID = clip.ID;
            filter.TrackID = clip.TrackID;
            if (!ClipFilters.Filters(clip).Contains(filter))
            {
                ClipFilters.Filters(clip).Add(filter);
            }
            return Cmd(EngineAction.AddFilter, filter);
        }

        private static CommandModel Detach(AddClipContent clip, string id)
        {
            var filter = ClipFilters.Filters(clip).FirstOrDefault(f => f.ID == id);
            if (filter == null)
            {
                return new CommandModel();
            }
            ClipFilters.Filters(clip).Remove(filter);
            return Cmd(EngineAction.DeleteFilter, filter);
        }

        public CommandModel AddClipAnimation(AddClipContent clip, List<ClipAnimationPropertiesModel> animations)
        {
            var filter = ClipFilters.GetOrAdd(clip, ClipFilters.ClipAnimation);
            filter.Property["animations"] = Newtonsoft.Json.JsonConvert.SerializeObject(animations ?? new List<ClipAnimationPropertiesModel>());
            return Cmd(EngineAction.UpdateFilter, filter);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Position/scale/rotation of a clip on the canvas.
        /// </summary>
        public CommandModel EditLocationScale(AddClipContent clip, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest)
        {
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetPlacement(clip, dest, false));
        }

        public CommandModel ChangeColorEffect(AddClipContent clip, float brightness, float saturation, float contrast)
        {
            clip.AttributeInfo = clip.AttributeInfo ?? new EffectAttributeModel();
            clip.AttributeInfo.Brightness = brightness;
            clip.AttributeInfo.Saturation = saturation;
            clip.AttributeInfo.Contrast = contrast;
            return Cmd(EngineAction.UpdateClip, clip);
        }

        public CommandModel ChangeLutEffect(AddClipContent clip, string lut3D, string lutPath)
        {
            clip.AttributeInfo = clip.AttributeInfo ?? new EffectAttributeModel();
            clip.AttributeInfo.LUT3D = lut3D;
            var lut = clip.AttributeInfo.LutFilter ?? ClipFilters.Create(clip, null, "LUT");
            lut.Property = lut.Property ?? new Dictionary<object, object>();
            lut.Property["lut"] = lutPath;
            clip.AttributeInfo.LutFilter = lut;
            return Cmd(EngineAction.UpdateClip, clip);
        }

        /// <summary>
        /// Crop of a clip; kept in its ColorCorrection filter.
        /// </summary>
        public CommandModel ChangeCrop(AddClipContent clip, string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo)
        {
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetCrop(clip, ClipFilters.ColorCorrection, ratioMode, left, top, right, bottom, cropMaxInfo));
        }
        #endregion
    }
}
