/*
 * Tests that an opened project is upgraded and repaired correctly. An old audio gain written as
 * "0.5" must read as 0.5 under a culture that uses a decimal comma. A clip with no RawModel must
 * pass through SystemResourceRepair without an exception. A project file whose $type names a type
 * the program does not write must fail to deserialize. An old color filter must become a Filter
 * effect on its clip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json;
using SelneTro.Common.Factory;
using SelneTro.Common.Model;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.PropertyEffects;
using SelneTro.StorageService.Services.ResourceRepair.SystemResource;
using SelneTro.StorageService.Services.VersionUpgrade;
using Xunit;

namespace SelneTro.StorageService.Services.Tests
{
    /// <summary>
    /// An opened project is upgraded from older versions and its resources repaired before use.
    /// </summary>
    public class OpenProjectTests
    {
        [Fact]
        public void AnOldAudioGainKeepsItsLevelUnderACommaCulture()
        {
            // Fades and gain are kept as strings here: In and Out as "0" and "100", and the volume
            // gain as "0.5".
            var audio = new AudioClipContent { ClipData = new AddClipContent { In = "0", Out = "100" } };
            audio.Effects.Add(new AddFilterContent { Title = "volume", Property = new Dictionary<object, object> { { "gain", "0.5" } } });
            // After Invoke, reflection writes the values of out or ref parameters back into this
            // array, so the gain can be read from slot 3.
            var args = new object[] { audio, null, null, null };

            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so parsing "0.5" with the thread
            // culture would not give 0.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The upgrade reads fades and gain here before it rebuilds the audio effects.
                typeof(MainTrackUpgrade).GetMethod("GetAudioEffectData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            }
            finally
            {
                // This runs in finally, so the German culture does not stay on the thread for
                // later tests even if the invoke throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // The gain string must become 0.5, not 5 and not a parse error.
            Assert.Equal(0.5, (double)args[3]);
        }

        [Fact]
        public void AClipWithoutRawModelIsSkippedByTheRepair()
        {
            // This clip has only an ID, so its RawModel is null.
            var clips = new List<AddClipContent> { new AddClipContent { ID = "clip1" } };

            // The constructor only looks up the logger of the running application.
            var repair = (SystemResourceRepair)FormatterServices.GetUninitializedObject(typeof(SystemResourceRepair));
            // Record.Exception returns whatever Repair throws, or null, so an assert on null shows
            // the clip was passed over without failing.
            var error = Record.Exception(() => repair.Repair(clips, new List<AddFilterContent>(), new List<TransitionContent>()));

            Assert.Null(error);
        }

        [Fact]
        public void AProjectFileNamingATypeTheProgramDoesNotWriteIsNotRead()
        {
            // A saved project whose clip keeps its LUT list as a StringBuilder instead of a List<object>.
            var projectFile = Path.GetTempFileName();
            // Everything is plain JSON except the nested LUTS value, which names StringBuilder
            // through $type.
            File.WriteAllText(projectFile, "{\"ProfessionalTrack\":{\"Tracks\":[{\"Segments\":[{\"Content\":{\"$type\":\"SelneTro.Models.JsonModels.AddClipContent, SelneTro.Models\","
                + "\"AttributeInfo\":{\"LUTS\":{\"$type\":\"System.Text.StringBuilder, mscorlib\"}}}}]}]}}");

            // The project archive's file is read with the serializer that ProjectPersist.DeSerializeProject takes.
            var serializer = SerializerFactory.GetSerilizer(SerializerProviderType.BinaryFormatter, null);
            var error = Record.Exception(() => serializer.DeSerialize<ProjectManagementModel>(projectFile));
            // Record.Exception has already caught any throw, so the temp file is always deleted.
            File.Delete(projectFile);

            // IsType needs exactly JsonSerializationException; a null result or a derived
            // exception type fails the test.
            Assert.IsType<JsonSerializationException>(error);
        }

        [Fact]
        public void AnOldColorFilterIsAddedToTheClipAsAFilter()
        {
            // The color filter sits only in AttributeInfo.FilterBsc, not in EffectIds.
            var clip = new AddClipContent { ID = "clip1", RawModel = new MaterialModel { _Type = MaterialType.Video }, AttributeInfo = new EffectAttributeModel { FilterBsc = new AddFilterContent { ID = "bsc1" } } };
            var track = new TrackContent(TrackType.Main, "Track1", false);
            track.Segments.Add(new Segment { Type = MaterialType.Video, Content = clip });
            var project = new ProjectManagementModel(null) { ProfessionalTrack = new ProfessionalTrackModel() };
            project.ProfessionalTrack.Tracks.Add(track);

            new FilterOrderUpgrade().Upgrade(project);

            // Single fails unless the upgrade added exactly one effect with ID "bsc1", and that
            // effect's RawModel must be typed Filter.
            Assert.Equal(MaterialType.Filter, clip.EffectIds.Single(t => t.ID == "bsc1").RawModel._Type);
        }
    }
}
