/*
 * Round-trips TemplateModel objects through TemplateServiceImpl.SaveTemplate and OpenTemplate
 * inside a fresh temporary folder. CreateTemplate builds one video track holding a video clip and
 * a text clip, and one audio track holding a music clip. WriteFile stores each file's own relative
 * name as its content, so a test can read a file's contents to tell which source file came back.
 * After opening, the tests check that tracks, clips, effects and copied resource files survived
 * the round trip, including same-named files taken from different folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.TemplateService.Impl;
using Xunit;

namespace SelneTro.TemplateService.Tests
{
    public class TemplateServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the Guid gives each one its own folder.
        /// </summary>
        private readonly string _workDir = Path.Combine(Path.GetTempPath(), "TemplateServiceTests", Guid.NewGuid().ToString("N"));
        private readonly NoLog _log = new NoLog();

        public TemplateServiceTests()
        {
            Directory.CreateDirectory(_workDir);
        }

        public void Dispose()
        {
            // The delete is recursive, so template files and any resources unpacked beside them go
            // with the folder.
            Directory.Delete(_workDir, true);
        }

        [Fact]
        public void SavedTemplateOpensWithItsTracksClipsAndBundledResources()
        {
            var template = CreateTemplate(WriteFile("clip.mp4"), WriteFile("song.mp3"), WriteFile("title.html"));
            var templateFile = Path.Combine(_workDir, "demo.tpl");
            var service = new TemplateServiceImpl(_log);

            Assert.True(service.SaveTemplate(templateFile, template));
            var opened = service.OpenTemplate(templateFile);

            Assert.NotNull(opened);
            var track = Assert.Single(opened.ProjectModel.Tracks);
            Assert.Equal("Track1", track.ID);
            var video = (AddClipContent)track.Segments.Single(s => s.Type == MaterialType.Video).Content;
            Assert.Equal("video1", video.ID);
            // EndTime was set to 24 in CreateTemplate.
            Assert.Equal(24, video.EndTime);
            Assert.Equal("clip.mp4", Path.GetFileName(video.RawModel.SourceFileAddress));
            // Opening must leave a real file at SourceFileAddress.
            Assert.True(File.Exists(video.RawModel.SourceFileAddress));
            // Per StartsWith(expected, actual), the directory of Resource begins with the
            // directory of SourceFileAddress, so the resource lies in or under the folder of the
            // opened source file.
            Assert.StartsWith(Path.GetDirectoryName(video.RawModel.SourceFileAddress), Path.GetDirectoryName(video.Resource));
            // The single "blur" effect set in CreateTemplate must survive the round trip.
            Assert.Equal("blur", Assert.Single(video.EffectIds).Title);
            var text = (AddClipContent)track.Segments.Single(s => s.Type == MaterialType.Text).Content;
            Assert.EndsWith("title.html", text.Resource);
            var music = (AddClipContent)Assert.Single(opened.ProjectModel.AudioTracks).Segments.Single().Content;
            Assert.True(File.Exists(music.RawModel.SourceFileAddress));
            // The text clip is not listed here, and video1 comes before music1.
            Assert.Equal(new[] { "video1", "music1" }, opened.VideoImageAudioMaterial.Select(m => m.ID).ToArray());
        }

        [Fact]
        public void TemplateWhoseTwoTextsShareOneHtmlFileSaves()
        {
            var htmlFile = WriteFile("title.html");
            var template = CreateTemplate(WriteFile("clip.mp4"), WriteFile("song.mp3"), htmlFile);
            // text2 points at the same HTML file as text1.
            var text = new AddClipContent
            {
                ID = "text2",
                TrackID = "Track1",
                Resource = htmlFile,
                RawModel = new MaterialModel { ID = "text2", _Type = MaterialType.Text }
            };
            template.ProjectModel.Tracks[0].Segments.Add(new Segment { Type = MaterialType.Text, Content = text });

            // Saving must return true even though two clips reference one HTML file.
            Assert.True(new TemplateServiceImpl(_log).SaveTemplate(Path.Combine(_workDir, "demo.tpl"), template));
        }

        [Fact]
        public void TemplateKeepsTwoMediaOrAudioFilesOfTheSameNameApart()
        {
            // The subfolders "a" and "b" each receive a clip.mp4 and a song.mp3, so file names
            // collide across them.
            Directory.CreateDirectory(Path.Combine(_workDir, "a"));
            Directory.CreateDirectory(Path.Combine(_workDir, "b"));
            var template = CreateTemplate(WriteFile("a/clip.mp4"), WriteFile("a/song.mp3"), WriteFile("title.html"));
            var otherFile = WriteFile("b/clip.mp4");
            var other = new AddClipContent
            {
                ID = "video2",
                TrackID = "Track1",
                Resource = otherFile,
                RawModel = new MaterialModel { ID = "video2", _Type = MaterialType.Video, SourceFileAddress = otherFile },
                EffectIds = new List<AddFilterContent>()
            };
            template.ProjectModel.Tracks[0].Segments.Add(new Segment { Type = MaterialType.Video, Content = other });
            var otherSong = WriteFile("b/song.mp3");
            template.ProjectModel.AudioTracks[0].Segments.Add(new Segment
            {
                Type = MaterialType.Audio,
                Content = new AddClipContent
                {
                    ID = "music2",
                    TrackID = "Track0",
                    Resource = otherSong,
                    RawModel = new MaterialModel { ID = "music2", _Type = MaterialType.AudioResource, SourceFileAddress = otherSong }
                }
            });
            var templateFile = Path.Combine(_workDir, "demo.tpl");
            var service = new TemplateServiceImpl(_log);

            Assert.True(service.SaveTemplate(templateFile, template));
            var project = service.OpenTemplate(templateFile).ProjectModel;
            var videos = project.Tracks[0].Segments.Where(s => s.Type == MaterialType.Video).Select(s => (AddClipContent)s.Content).ToList();
            var music = project.AudioTracks[0].Segments.Select(s => (AddClipContent)s.Content).ToList();

            // Each file's content is its relative name, so reading it back shows that neither
            // same-named file replaced the other.
            Assert.Equal(new[] { "a/clip.mp4", "b/clip.mp4" }, videos.Select(v => File.ReadAllText(v.RawModel.SourceFileAddress)).ToArray());
            Assert.Equal(new[] { "a/clip.mp4", "b/clip.mp4" }, videos.Select(v => File.ReadAllText(v.Resource)).ToArray());
            // other is the object that was handed to SaveTemplate, and its SourceFileAddress still
            // holds the original path after saving.
            Assert.Equal(otherFile, other.RawModel.SourceFileAddress);
            Assert.Equal(new[] { "a/song.mp3", "b/song.mp3" }, music.Select(m => File.ReadAllText(m.RawModel.SourceFileAddress)).ToArray());
            Assert.Equal(new[] { "a/song.mp3", "b/song.mp3" }, music.Select(m => File.ReadAllText(m.Resource)).ToArray());
        }

        /// <summary>
        /// Writes the relative name as the file's content and returns the full path; any subfolder
        /// in the name must already exist.
        /// </summary>
        private string WriteFile(string name)
        {
            var path = Path.Combine(_workDir, name);
            File.WriteAllText(path, name);
            return path;
        }

        /// <summary>
        /// Returns a video track "Track1" with a 0–24 video clip carrying a blur effect and a text
        /// clip, plus an audio track "Track0" with one music clip.
        /// </summary>
        private static TemplateModel CreateTemplate(string videoFile, string musicFile, string htmlFile)
        {
            var video = new AddClipContent
            {
                ID = "video1",
                TrackID = "Track1",
                BeginTime = 0,
                EndTime = 24,
                Resource = videoFile,
                RawModel = new MaterialModel { ID = "video1", _Type = MaterialType.Video, SourceFileAddress = videoFile },
                EffectIds = new List<AddFilterContent> { new AddFilterContent { ID = "f1", Title = "blur", Property = new Dictionary<object, object> { { "mlt_service", "blur" } } } }
            };
            var text = new AddClipContent
            {
                ID = "text1",
                TrackID = "Track1",
                Resource = htmlFile,
                RawModel = new MaterialModel { ID = "text1", _Type = MaterialType.Text }
            };
            var music = new AddClipContent
            {
                ID = "music1",
                TrackID = "Track0",
                Resource = musicFile,
                RawModel = new MaterialModel { ID = "music1", _Type = MaterialType.AudioResource, SourceFileAddress = musicFile }
            };
            var track = new TrackContent(TrackType.Video, "Track1", false);
            track.Segments.Add(new Segment { Type = MaterialType.Video, Content = video });
            track.Segments.Add(new Segment { Type = MaterialType.Text, Content = text });
            var audioTrack = new TrackContent(TrackType.Audio, "Track0", false);
            // Audio as the project holds it: imported as AudioResource, put on its track as Audio.
            audioTrack.Segments.Add(new Segment { Type = MaterialType.Audio, Content = music });
            var project = new ProfessionalTrackModel();
            project.Tracks.Add(track);
            project.AudioTracks.Add(audioTrack);
            return new TemplateModel { ProjectModel = project };
        }

        /// <summary>
        /// An ILog that discards every message.
        /// </summary>
        private class NoLog : ILog
        {
            public void Log(LogType type, string message, Exception ex = null)
            {
            }
        }
    }
}
