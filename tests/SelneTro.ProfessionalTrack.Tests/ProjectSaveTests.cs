/*
 * Checks the name that MenuVM's private GenerateUntitledProjectName offers a new project in a
 * folder. Each test gets its own empty temporary folder, which the constructor makes and Dispose
 * deletes along with its contents.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using SelneTro.ProfessionalTrack.ViewModels.MenuModule;
using Xunit;

namespace SelneTro.ProfessionalTrack.Tests
{
    /// <summary>
    /// The name the menu offers a new project in its folder.
    /// </summary>
    public class ProjectSaveTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pt-tests-" + Guid.NewGuid().ToString("N"));

        public ProjectSaveTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ANewProjectIsOfferedTheFirstUntitledNameAboveTheOnesInItsFolder()
        {
            var generate = typeof(MenuVM).GetMethod("GenerateUntitledProjectName", BindingFlags.NonPublic | BindingFlags.Instance);
            // An uninitialized MenuVM skips its constructor. The method is reached by reflection
            // because it is private.
            var menu = FormatterServices.GetUninitializedObject(typeof(MenuVM));
            Assert.Equal("Untitled.mmm", generate.Invoke(menu, new object[] { _folder }));

            // Of these names only Untitled, Untitled(1) and Untitled(5) count, so the highest
            // number, 5, leads to Untitled(6). Untitled copy and Holiday do not match and are
            // ignored.
            foreach (var file in new[] { "Untitled(5).mmm", "Untitled.mmm", "Untitled(1).mmm", "Untitled copy.mmm", "Holiday.mmm" })
            {
                File.WriteAllText(Path.Combine(_folder, file), "");
            }

            Assert.Equal("Untitled(6).mmm", generate.Invoke(menu, new object[] { _folder }));
        }
    }
}
