/*
 * Makes one-second test clips from ffmpeg's lavfi sources in a GUID-named temporary folder. Each
 * clip is imported through FileOprationImpl.GetModelByFileImport, with a ThumbManager pointed at
 * the same folder, and the tests check the MaterialModel that comes back. xUnit creates a new
 * instance for each test, so every test gets its own folder, and Dispose deletes it afterwards.
 */
using System;
using System.IO;
using SelneTro.FFmpeg.Impl;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using Xunit;

namespace SelneTro.FFmpeg.Tests
{
    /// <summary>
    /// The material a file imported into the library becomes.
    /// </summary>
    public class FileImportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly FFmpegImpl _ffmpeg = new FFmpegImpl(null, null);

        #region Import
        [Fact]
        public void VideoWithSoundHasItsSoundSoItCanBeMuted()
        {
            // Two inputs, a 64x36 test pattern and a sine tone, both cut to one second by -t 1,
            // give an mp4 with an audio stream; the test takes a non-empty BarFile as the sign
            // that this sound was found.
            var material = Import("-f lavfi -i testsrc=size=64x36:rate=25 -f lavfi -i sine -t 1 -c:v mpeg4 -c:a aac");

            Assert.Equal(MediaType.Videos, material.Category);
            Assert.False(string.IsNullOrEmpty(material.BarFile));
        }

        [Fact]
        public void ImportedFileIsOnDiskSoItsPreviewShows()
        {
            var material = Import("-f lavfi -i testsrc=size=64x36:rate=25 -t 1 -c:v mpeg4");

            Assert.True(material.IsDownload);
        }
        #endregion

        /// <summary>
        /// Makes a one-second clip by the given ffmpeg inputs and imports it as the library does.
        /// </summary>
        private MaterialModel Import(string inputs)
        {
            Directory.CreateDirectory(_folder);
            var file = Path.Combine(_folder, "clip.mp4");
            // The output path is quoted because the temporary folder may contain spaces.
            _ffmpeg.RunCommand($"{inputs} \"{file}\"", null);
            return new FileOprationImpl(null, _ffmpeg, null).GetModelByFileImport(file, new ThumbManager(null, _folder));
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                // The recursive delete removes the clip together with any other files written into
                // the folder during the import.
                Directory.Delete(_folder, true);
            }
        }
    }
}
