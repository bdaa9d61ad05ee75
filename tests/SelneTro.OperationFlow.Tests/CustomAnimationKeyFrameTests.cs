using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.TrackKeyFrame;
using Xunit;

namespace SelneTro.OperationFlow.Tests
{
    /// <summary>
    /// The keyframes applied in the keyframe tab stay on the clip, which the tab reads back, and
    /// undo brings the old ones back.
    /// </summary>
    public class CustomAnimationKeyFrameTests
    {
        [Fact]
        public void ApplyingKeyFramesPutsThemOnTheClipAndUndoBringsTheOldOnesBack()
        {
            var clip = new AddClipContent { ID = "clip1" };
            var old = new CustomAnimationKeyFrameEntity { Offset = 0 };
            clip.KeyFrameBaseEntities.Add(old);
            // What the tab's Apply sends as SrcProperties and DestProperties (an old key and a new one).
            var src = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(clip);
            var dest = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(clip);
            dest.CustomAnimationKeyFrameEntities.Add(new CustomAnimationKeyFrameEntity { Offset = 25 });

            // What EditClipCustomAnimationKeyFrameCommand.Execute, then its UnExecute, call.
            new TrackKeyFrameLogic().UpdateClipCustomAnimationKeyFrameModel(clip, dest.CustomAnimationKeyFrameEntities);
            var applied = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(clip);
            new TrackKeyFrameLogic().UpdateClipCustomAnimationKeyFrameModel(clip, src.CustomAnimationKeyFrameEntities);
            var undone = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(clip);

            Assert.Equal(new[] { 0, 25 }, applied.CustomAnimationKeyFrameEntities.Select(k => k.Offset));
            Assert.Equal(new[] { 0 }, undone.CustomAnimationKeyFrameEntities.Select(k => k.Offset));
        }
    }
}
