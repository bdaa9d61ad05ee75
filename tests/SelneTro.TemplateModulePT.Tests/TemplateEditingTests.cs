/*
 * Checks the arithmetic of the layout converters behind the template editor's canvas, and of
 * ClipContentModel.From, which fills the trim dialog from a clip. Each converter turns a position
 * on one canvas into an offset, then back into a rectangle on a canvas of another size. Text
 * offsets are percentages from the top-left corner, while element offsets are fractions measured
 * from the centre.
 */
using System.Windows;
using SelneTro.BusinessControls.ClipContentViews.LayoutConverter;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.TemplateModulePT.Models;
using Xunit;

namespace SelneTro.TemplateModulePT.Tests
{
    /// <summary>
    /// The rules the template editor's canvas and trim dialog rest on.
    /// </summary>
    public class TemplateEditingTests
    {
        #region Canvas layout
        [Fact]
        public void TextMovedOnOneCanvasKeepsItsPlaceOnACanvasOfAnotherSize()
        {
            var converter = new TextEditConverter();
            var bigCanvas = new Size(1600, 900);
            var textSize = new Size(400, 100);

            var percent = converter.ConverterToOffsetPercent(bigCanvas, textSize, new Point(200, 300));
            var basicSize = converter.ConverterToBasicSize(bigCanvas, textSize);
            var shown = converter.ConverterToDisplay(new Size(800, 450), basicSize, percent);

            // The offset is 200/1600 = 12.5% across and 300/900 = 33.33% down. The basic size
            // halves the 400x100 text to 200x50.
            Assert.Equal(new Point(12.5, 33.3333), percent);
            Assert.Equal(new Size(200, 50), basicSize);
            // On 800x450 the same percentages give 12.5% of 800 = 100 and 33.33% of 450 = 150, and
            // the basic size is shown unchanged.
            Assert.Equal(100, shown.Left, 3);
            Assert.Equal(150, shown.Top, 3);
            Assert.Equal(200, shown.Width, 3);
            Assert.Equal(50, shown.Height, 3);
        }

        [Fact]
        public void ElementOffsetIsFromTheCanvasCentreAndScalesWithTheCanvasWidth()
        {
            var converter = new ElementEditConverter();

            var centred = converter.ConverterToOffsetPercent(new Size(800, 450), new Size(200, 100), new Point(300, 175));
            var moved = converter.ConverterToOffsetPercent(new Size(800, 450), new Size(200, 100), new Point(500, 175));
            var shown = converter.ConverterToDisplay(new Size(1600, 900), new Size(200, 100), moved);

            // A 200x100 element at (300,175) has its centre at (400,225), the canvas centre, so
            // its offset is zero. Moved to x = 500, its centre is 200 to the right, and 200/800 =
            // 0.25.
            Assert.Equal(new Point(0, 0), centred);
            Assert.Equal(new Point(0.25, 0), moved);
            // On 1600x900 the offset becomes 0.25 x 1600 = 400 and the size doubles to 400x200.
            // The centre at (1200,450) then gives a top-left corner of (1000,350).
            Assert.Equal(new Rect(1000, 350, 400, 200), shown);
        }

        [Theory]
        [InlineData(1080, 1920, 253, 450)]
        [InlineData(1920, 1080, 800, 450)]
        public void MediaFitsThePreviewByHeightWhenPortraitElseByWidth(double width, double height, double fitWidth, double fitHeight)
        {
            // Portrait 1080x1920 fits the 450 height, which makes the width 1080 x 450 / 1920 =
            // 253.125, expected as the whole pixel 253. Landscape 1920x1080 fills 800x450 exactly.
            new MediaEditConverter().CalcBasicWidthHeight(new Size(800, 450), new Size(width, height), out Size elementSize);

            Assert.Equal(new Size(fitWidth, fitHeight), elementSize);
        }
        #endregion

        #region Trim
        [Fact]
        public void TrimDialogTakesTheClipsSourceRangeAndKeepsTheSlotDuration()
        {
            var clip = CreateClip("20", "119");

            var model = ClipContentModel.From(clip);

            Assert.Equal("clip1", model.Id);
            Assert.Equal("track1", model.TrackId);
            Assert.Equal(20, model.In);
            Assert.Equal(119, model.Out);
            // Ends are inclusive: the slot 100 to 199 and the source range 20 to 119 both span 100
            // frames.
            Assert.Equal(100, model.Duration);
            Assert.Equal(500, model.FpsLength);
            Assert.Same(clip.RawModel, model.RawModel);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Builds a clip with a fixed slot of 100 to 199 and a 500-frame source, leaving only the
        /// source range to vary.
        /// </summary>
        private static AddClipContent CreateClip(string inFrame, string outFrame)
        {
            return new AddClipContent
            {
                ID = "clip1",
                TrackID = "track1",
                BeginTime = 100,
                EndTime = 199,
                In = inFrame,
                Out = outFrame,
                RawModel = new MaterialModel { SourceFileAddress = "clip.mp4", FpsLength = 500 }
            };
        }
        #endregion
    }
}
