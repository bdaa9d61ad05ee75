using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.StorageService.Services.MaterialNotFound;
using SelneTro.StorageService.Services.ProjectStorage;
using Xunit;

namespace SelneTro.StorageService.Services.Tests
{
    /// <summary>
    /// The materials of an opened project whose files are gone are marked lost, so the resources
    /// check lists them.
    /// </summary>
    public class MaterialNotFoundTests
    {
        [Fact]
        public void AStickerAddedFromTheLibraryIsMarkedLostWhenItsFileIsGone()
        {
            // A sticker as the library and the timeline add it, on an overlay track.
            var sticker = new MaterialModel { ID = "sticker1", _Type = MaterialType.Element, SourceFileAddress = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".gif") };

            var lost = Mark(new Segment { Type = MaterialType.Element, Content = new AddClipContent { ID = "clip1", RawModel = sticker } });

            Assert.True(sticker.IsNotFound);
            Assert.Contains(sticker, lost);
        }

        [Fact]
        public void ALostOnlineTextBubbleIsMarkedLost()
        {
            // A text clip with an online bubble, typed as the online materials type it.
            var bubble = new MaterialModel { ID = "bubble1", _Type = MaterialType.TextBubble, SourceFileAddress = "lost/bubble1.json" };

            var lost = Mark(new Segment { Type = MaterialType.Text, Content = new AddClipContent { ID = "text1", BubbleMaterial = bubble } });

            Assert.True(bubble.IsNotFound);
            Assert.Contains(bubble, lost);
        }

        [Fact]
        public void ALostOnlineMaterialIsDeletedFromAProjectWithoutSimpleTrackLists()
        {
            // A lost online clip first on the main track, then a clip without a raw model.
            var online = new MaterialModel { ID = "online1", _Type = MaterialType.Video, MaterialDownLoadUrl = "http://localhost/online1.mp4" };
            var rest = new AddClipContent { ID = "clip2", BeginTime = 100, EndTime = 149 };
            var track = new TrackContent(TrackType.Main, "Track1", false);
            track.Segments.Add(new Segment { Type = MaterialType.Video, Content = new AddClipContent { ID = "clip1", BeginTime = 0, EndTime = 99, RawModel = online } });
            track.Segments.Add(new Segment { Type = MaterialType.Video, Content = rest });
            var project = new ProjectManagementModel(null) { ProfessionalTrack = new ProfessionalTrackModel() };
            project.ProfessionalTrack.Tracks.Add(track);
            project.MaterialModelList.Add(online);
            // The simple-track log of the project has neither a video nor a track list.
            project._OperationLogs.Add(new OperationLog { _videos = null, Tracks = null });

            new ProjectMaterialManager().DeleteMaterial(project, new List<MaterialModel> { online });

            Assert.Empty(project.MaterialModelList);
            Assert.Same(rest, Assert.Single(track.Segments).Content);
            Assert.Equal(0, rest.BeginTime);
            Assert.Equal(49, rest.EndTime);
        }

        /// <summary>
        /// Marks the lost materials of a project whose overlay track holds the segment.
        /// </summary>
        private static List<MaterialModel> Mark(Segment segment)
        {
            var track = new TrackContent(TrackType.Material, "Track2", false);
            track.Segments.Add(segment);
            var project = new ProjectManagementModel(null) { ProfessionalTrack = new ProfessionalTrackModel() };
            project.ProfessionalTrack.Tracks.Add(track);

            // The constructor only looks up the logger of the running application.
            var mark = (MaterialNotFoundMark)FormatterServices.GetUninitializedObject(typeof(MaterialNotFoundMark));
            return mark.Mark(project);
        }
    }
}
