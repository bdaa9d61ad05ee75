/*
 * Drives TextHtmlService and StickerHtmlService over one fixed two-box html. Each test parses it,
 * edits or converts it, then parses the written html back and checks which values survived. Text
 * boxes go through ParseHtmlMultiple and UpdateHtmlContent. Bubbles are written with
 * ConvertToStickerHtml, read with ParseHtml and turned back into text with
 * ConvertStickerToTextHtml. Two tests switch the thread culture to German, which uses decimal
 * commas, and restore it in a finally block so later code on the same thread keeps its culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.PropertyEditModulePT.Service;
using Xunit;

namespace SelneTro.PropertyEditModulePT.Tests
{
    /// <summary>
    /// The text html of a clip read into the editor's models and written back after an edit in the
    /// html editor (move, new text, text to bubble and back), as EditContainer saves it.
    /// </summary>
    public class TextHtmlEditTests
    {
        /// <summary>
        /// Two absolutely placed text boxes. The first is at left 10%, top 20%, unrotated, red
        /// Arial 40px, saying Hello. The second is at 50%, 70%, rotated 15deg, 30px, saying World.
        /// Every test starts from this string, so changing it shifts the indexes and expected
        /// values below.
        /// </summary>
        private const string TwoSegments =
            "<html><head></head><body>" +
            "<div class='textBox' style='position: absolute; width: 400px; height: 80px; left: 10%; top: 20%; transform: rotate(0deg); opacity: 1'>" +
            "<div class='text' style='font-family: Arial; font-size: 40px; color: red; text-align: center'><div><span>Hello</span></div></div></div>" +
            "<div class='textBox' style='position: absolute; width: 300px; height: 60px; left: 50%; top: 70%; transform: rotate(15deg); opacity: 1'>" +
            "<div class='text' style='font-size: 30px'><div><span>World</span></div></div></div>" +
            "</body></html>";

        [Fact]
        public void TextEdit_ChangesOnlyTheEditedSegment()
        {
            var service = new TextHtmlService();
            var segments = service.ParseHtmlMultiple(TwoSegments, "clip1");

            Assert.Equal(new[] { "clip1_0", "clip1_1" }, segments.Select(t => t.Id));
            Assert.All(segments, t => Assert.Equal("clip1", t.MainId));
            // Rotation is read from the box's transform, so rotate(15deg) gives 15 for the second
            // box and the first box's rotate(0deg) gives 0.
            Assert.Equal(15, segments[1].Rotation);
            Assert.Equal(new[] { "Hello" }, segments[0].TextLayers[0].TextLines);
            Assert.Equal("red", segments[0].TextLayers[0].Color);

            // The page moved the second segment and typed two lines into it.
            var edited = segments[1];
            edited.LeftPercent = 35.5;
            edited.TopPercent = 60;
            edited.TextLayers[0].TextLines = new List<string> { "New", "text" };
            // UpdateHtmlContent gets the untouched source html and only the one edited segment.
            // The reparse below then checks that the second box moved and got two lines, while the
            // first box kept its left of 10% and its Hello.
            var html = service.UpdateHtmlContent(TwoSegments, edited);

            var saved = service.ParseHtmlMultiple(html, "clip1");
            Assert.Equal(35.5, saved[1].LeftPercent);
            Assert.Equal(60, saved[1].TopPercent);
            Assert.Equal(new[] { "New", "text" }, saved[1].TextLayers[0].TextLines);
            Assert.Equal(10, saved[0].LeftPercent);
            Assert.Equal(new[] { "Hello" }, saved[0].TextLayers[0].TextLines);
            // TwoSegments has no css/fonts.css reference, so its presence shows the update writes
            // one into the html.
            Assert.Contains("css/fonts.css", html);
        }

        [Fact]
        public void TextToBubbleAndBack_KeepsTheBubbleGeometryOnlyWhileABubble()
        {
            // Bubble geometry (original size 400 x 200, a content rectangle, scale 0.5 and
            // transforms 0.25 and -0.1) that ParseHtml is expected to give back after the bubble
            // html is written.
            var sticker = new StickerObjectDataModel
            {
                Id = "clip1",
                MainId = "clip1",
                SegmentIndex = 0,
                TextContent = "Hello",
                TextAlign = "center",
                Color = "#FFF",
                BubbleOriginalSize = new BubbleSizeModel { Width = 400, Height = 200 },
                BubbleContentRec = new BubbleContentRecModel { Left = 10, Top = 20, Width = 300, Height = 100 },
                ScaleX = 0.5,
                ScaleY = 0.5,
                TransformX = 0.25,
                TransformY = -0.1
            };
            var bubbleHtml = new StickerHtmlService().ConvertToStickerHtml(TwoSegments, sticker);

            var read = new StickerHtmlService().ParseHtml(bubbleHtml, "clip1");
            Assert.Equal(400, read.BubbleOriginalSize.Width);
            Assert.Equal(100, read.BubbleContentRec.Height);
            Assert.Equal(0.5, read.ScaleX);
            // The transforms are compared to 6 decimal places, so small rounding differences in
            // later digits of the written html still pass.
            Assert.Equal(0.25, read.TransformX, 6);
            Assert.Equal(-0.1, read.TransformY, 6);
            // With TransformX 0.25, the written bubble html must carry data-center-x 0.75.
            Assert.Contains("data-center-x=\"0.75\"", bubbleHtml);

            var service = new TextHtmlService();
            var text = service.ParseHtmlMultiple(bubbleHtml, "clip1")[0];
            // Reading the bubble html as a text segment and converting it back to text must drop
            // the bubble. No original size is read back, and no transform_x is left in the html.
            var textHtml = service.ConvertStickerToTextHtml(bubbleHtml, text);
            Assert.Null(new StickerHtmlService().ParseHtml(textHtml, "clip1").BubbleOriginalSize);
            Assert.DoesNotContain("transform_x", textHtml);
        }

        [Fact]
        public void StickerConversion_KeepsItalicOnEveryLine()
        {
            var sticker = new StickerObjectDataModel
            {
                Id = "clip1",
                MainId = "clip1",
                SegmentIndex = 0,
                TextContent = "Hello\nWorld",
                TextAlign = "center",
                FontStyle = "italic"
            };
            // The sticker has two lines and FontStyle italic. Any line written with font-style :
            // normal would lose the italic, which the first assert rules out.
            var bubbleHtml = new StickerHtmlService().ConvertToStickerHtml(TwoSegments, sticker);

            Assert.DoesNotContain("font-style : normal", bubbleHtml);
            Assert.Equal("italic", new StickerHtmlService().ParseHtml(bubbleHtml, "clip1").FontStyle);
        }

        [Fact]
        public void CommaDecimalCulture_WritesPointDecimalsAndReadsThemBack()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE a default double format writes 35,5, so these asserts pass only if the
            // services write and read numbers with a point whatever the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var service = new TextHtmlService();
                var edited = service.ParseHtmlMultiple(TwoSegments, "clip1")[1];
                edited.LeftPercent = 35.5;
                edited.Rotation = 12.5;
                var html = service.UpdateHtmlContent(TwoSegments, edited);
                Assert.Contains("35.5%", html);
                Assert.Contains("rotate(12.5deg)", html);
                var saved = service.ParseHtmlMultiple(html, "clip1")[1];
                Assert.Equal(35.5, saved.LeftPercent);
                Assert.Equal(12.5, saved.Rotation);

                var sticker = new StickerObjectDataModel
                {
                    Id = "clip1",
                    MainId = "clip1",
                    SegmentIndex = 0,
                    TextContent = "Hello",
                    BubbleOriginalSize = new BubbleSizeModel { Width = 400.5, Height = 200 }
                };
                var bubbleHtml = new StickerHtmlService().ConvertToStickerHtml(TwoSegments, sticker);
                Assert.Equal(400.5, new StickerHtmlService().ParseHtml(bubbleHtml, "clip1").BubbleOriginalSize.Width);
            }
            finally
            {
                // Restores the saved culture even when an assert above throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CommaDecimalCulture_KeepsScalesAndOffsets()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var service = new TextHtmlService();
                var edited = service.ParseHtmlMultiple(TwoSegments, "clip1")[1];
                edited.TextLayers[0].ScaleX = 1.5;
                edited.TextLayers[0].ScaleY = 1.5;
                // HasShadow is set together with ShadowDist, and the written html is then expected
                // to hold the shadow distance.
                edited.TextLayers[0].HasShadow = true;
                edited.TextLayers[0].ShadowDist = 2.5;
                var html = service.UpdateHtmlContent(TwoSegments, edited);
                // Scales are expected with four decimals and the shadow distance with two, both
                // with points: 1.5 becomes 1.5000 and 2.5 becomes 2.50.
                Assert.Contains("scale(1.5000, 1.5000)", html);
                Assert.Contains("--shadow-dist : 2.50", html);
                var saved = service.ParseHtmlMultiple(html, "clip1")[1].TextLayers[0];
                Assert.Equal(1.5, saved.ScaleY);
                Assert.Equal(2.5, saved.ShadowDist);

                var sticker = new StickerObjectDataModel
                {
                    Id = "clip1",
                    MainId = "clip1",
                    SegmentIndex = 0,
                    TextContent = "Hello",
                    ScaleX = 0.5,
                    TextScaleX = 0.5,
                    TextScaleY = 0.5,
                    TransformX = 0.25
                };
                // The sticker is written and read back in one step. Its scales and TransformX must
                // survive the German culture just as the text box values did.
                var read = new StickerHtmlService().ParseHtml(new StickerHtmlService().ConvertToStickerHtml(TwoSegments, sticker), "clip1");
                Assert.Equal(0.5, read.ScaleX);
                Assert.Equal(0.5, read.TextScaleY);
                Assert.Equal(0.25, read.TransformX, 6);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
