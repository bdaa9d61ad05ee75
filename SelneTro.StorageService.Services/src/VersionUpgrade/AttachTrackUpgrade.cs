/*
 * Converts the attached tracks of an old operation log into subtitle tracks on a professional
 * track model during a project upgrade. Log tracks are taken in ascending Level order, and each
 * one becomes a new subtitle track numbered from 2. Its segments are then passed to the animation
 * or text item upgraders, which fill that new track.
 */
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using System;
using System.Linq;

namespace SelneTro.StorageService.Services.VersionUpgrade {
    class AttachTrackUpgrade {
        public static void Upgrade(OperationLog operationLog, ProfessionalTrackModel professionalTrack, Version projectVersion) {
            ConvertAttachTrack(operationLog, professionalTrack, projectVersion);
        }

        private static void ConvertAttachTrack(OperationLog operationLog,
            ProfessionalTrackModel professionalTrack,
            Version projectVersion) {
            // Numbering runs from 2 to 9, so at most eight log tracks convert. The ninth sorted
            // track sees level 10 and ends the whole conversion, so it and any later tracks are
            // dropped.
            int level = 2;
            foreach (var track in operationLog.Tracks.OrderBy(t => t.Level).ToList()) {
                if (level > 9) {
                    return;
                }
                TrackContent trackContent;
                trackContent = new TrackContent(TrackType.SUBTITLE, $"Track{level}", false) {
                    Level = level
                };
                // The track is added before its segments, so a log track with no segments still
                // yields an empty subtitle track.
                professionalTrack.Tracks.Add(trackContent);
                level++;
                foreach (AddClipContent data in track.Segments) {
                    MaterialModel rawData = data.RawModel;

                    if (rawData._Type == MaterialType.ANIMATION) {
                        // int.Parse throws if BlankLength is not an integer, which aborts the
                        // upgrade.
                        TrackItem.AnimationTrackItem.Upgrade(trackContent, data,
                            int.Parse(data.BlankLength));
                    }
                    else if (rawData._Type == MaterialType.SUBTITLES) {
                        // Video text subtitles are skipped, so only plain text subtitles convert.
                        if (!rawData.IsVideoText()) {
                            TrackItem.TextTrackItem.Upgrade(trackContent, data,
                                int.Parse(data.BlankLength));
                        }
                    }
                    else {
                        // Any other material type stops the upgrade with an exception.
                        throw new Exception($"ConvertAttachTrack fail.Can`t find material _Type:[{rawData._Type}]");
                    }
                }
            }
        }
    }
}
