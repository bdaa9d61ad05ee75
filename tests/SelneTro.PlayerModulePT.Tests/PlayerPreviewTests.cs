/*
 * Checks the engine commands built by the preview object that MateialPreviewFactory picks for a
 * material's type. For an element, SetDisplay gives the preview's size before GetCommand is
 * called, and the expected fit values follow from that 800x600 size. A transition's command is
 * built without a display size. The volume test covers the API client when there is no player.
 */
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.PlayerModulePT.PreviewModule.MaterialPreview;
using Xunit;

namespace SelneTro.PlayerModulePT.Tests
{
    /// <summary>
    /// The commands the player sends the engine to preview a material.
    /// </summary>
    public class PlayerPreviewTests
    {
        #region Material preview
        [Fact]
        public void ElementIsFittedIntoThePreviewKeepingItsAspectRatioOverAPlaceholderOfItsLength()
        {
            var element = new MaterialModel { _Type = MaterialType.element, PreviewPath = "star.png", EffectName = "Star", FpsLength = 100, Width = 1920, Height = 1080 };
            var preview = MateialPreviewFactory.Build(element);
            preview.SetDisplay(800, 600);

            var actions = preview.GetCommand(element).Actions;
            var placeholder = (AddClipContent)actions[0].Content;
            var clip = (AddClipContent)actions[1].Content;
            var fit = (AddFilterContent)clip.EffectIds.Single();

            Assert.True(preview.CreateAttachTrack());
            Assert.Equal(new[] { MovieCommand.AddClip, MovieCommand.AddClip }, actions.Select(a => a.Action));
            Assert.True(placeholder.PlaceholderMedia);
            // FpsLength 100 gives frames 0 to 99, ends inclusive, for both the placeholder and the
            // element clip.
            Assert.Equal(("0", "99", "0", "99"), (placeholder.In, placeholder.Out, clip.In, clip.Out));
            // Fitting 1920x1080 into 800x600 scales by 800/1920, which gives 800x450. The filter
            // holds the share of the preview, so width is 800/800 = 1 and height is 450/600 =
            // 0.75.
            Assert.Equal("1", fit.Property["width"]);
            Assert.Equal("0.75", fit.Property["height"]);
        }

        [Fact]
        public void TransitionJoinsTwoSampleClipsOverlappingOneSecondEachSide()
        {
            var transition = new MaterialModel { _Type = MaterialType.transition, EffectName = "Fade", EffectJson = new Dictionary<string, string> { ["softness"] = "0.2" } };
            var preview = MateialPreviewFactory.Build(transition);

            var actions = preview.GetCommand(transition).Actions;
            var start = (AddClipContent)actions[1].Content;
            var end = (AddClipContent)actions[2].Content;
            var join = (TransitionContent)actions[3].Content;

            Assert.Equal(MovieCommand.SetTransitionProperty, actions[3].Action);
            // The two sample clips meet at frames 124 and 125. With In and Out of 25 frames on
            // each side of the join, the one second in the test's name is 25 frames.
            Assert.Equal(124, start.EndTime);
            Assert.Equal(125, end.BeginTime);
            Assert.Equal(("25", "25"), (join.In, join.Out));
            // Both sample clips sit on Track1, as its clips 0 and 1.
            Assert.Equal((0, 1, "Track1", "Track1"), (join.Index_A, join.Index_B, join.TrackID_A, join.TrackID_B));
            Assert.Equal("0.2", join.Property["softness"]);
        }
        #endregion

        #region Volume
        [Fact]
        public void VolumeSetBeforeThePlayerIsCreatedIsNotAccepted()
        {
            // A null player makes SetVolume return false.
            Assert.False(ApiClient.SetVolume(null, 0.5));
        }
        #endregion
    }
}
