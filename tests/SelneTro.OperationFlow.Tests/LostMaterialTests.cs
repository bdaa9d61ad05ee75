using System.Collections.Generic;
using System.Runtime.Serialization;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.StorageService.Impl;
using Xunit;

namespace SelneTro.OperationFlow.Tests
{
    /// <summary>
    /// The lost materials of an opened project, which the resources-check window lists and
    /// LostOnlineMaterialController downloads.
    /// </summary>
    public class LostMaterialTests
    {
        [Fact]
        public void ALostOnlineTextBubbleIsMarkedNotFound()
        {
            // A text clip with an online bubble, typed as the online materials type it.
            var bubble = new MaterialModel { ID = "bubble1", _Type = MaterialType.TextBubble, SourceFileAddress = "lost/bubble1.json" };
            var track = new TrackContent(TrackType.Material, "Track2", false);
            track.Segments.Add(new Segment { Type = MaterialType.Text, Content = new AddClipContent { ID = "text1", BubbleMaterial = bubble } });
            var project = new Models.ProjectManagementModel(null) { ProfessionalTrack = new ProfessionalTrackModel() };
            project.ProfessionalTrack.Tracks.Add(track);

            // ProjectManagerImpl.MarkNotFound's marker; its constructor only fetches a logger.
            var markType = typeof(ProjectManagerImpl).Assembly.GetType("SelneTro.StorageService.Services.MaterialNotFound.MaterialNotFoundMark");
            var mark = FormatterServices.GetUninitializedObject(markType);
            var lost = (List<MaterialModel>)markType.GetMethod("Mark").Invoke(mark, new object[] { project });

            Assert.Same(bubble, Assert.Single(lost));
            Assert.True(bubble.IsNotFound);
        }
    }
}
