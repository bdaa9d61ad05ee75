/*
 * Checks that TemplateMaterialController turns a template's materials into the data for one
 * material tab of the template editor. The controller gets a callback for each event it raises,
 * and the test keeps the latest one. SetMaterial must supply the template before LoadCategory
 * builds the tab from it.
 */
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.OperationFlow.ProfessionalTrack.Template;
using Xunit;

namespace SelneTro.OperationFlow.Tests
{
    /// <summary>
    /// The template's materials reach the template editor's material tabs under the names they handle.
    /// </summary>
    public class TemplateMaterialTests
    {
        [Fact]
        public void TheMediaTabGetsTheCategoriesOfTheTemplatesImportedVideosAndPictures()
        {
            // Holds the last event the controller raised. If LoadCategory raises nothing it stays
            // null, and the asserts below fail.
            ProfessionalTrackEventEntity raised = null;
            var controller = new TemplateMaterialController(e => { raised = e; return Task.CompletedTask; });
            var template = new TemplateModel();
            template.VideoImageAudioMaterial.Add(new MaterialModel { _Type = MaterialType.Local, Category = MediaType.Videos });
            template.VideoImageAudioMaterial.Add(new MaterialModel { _Type = MaterialType.Local, Category = MediaType.Pictures });
            template.VideoImageAudioMaterial.Add(new MaterialModel { _Type = MaterialType.Music, Category = MediaType.Music });
            controller.SetMaterial(template);

            controller.LoadCategory(MaterialCategoryType.VideoAndImage);

            Assert.Equal(ProfessionalTrackEventType.ResetTrackMediaCategory, raised.EventType);
            var root = Assert.IsType<MaterialRootEntity>(raised.EventData);
            Assert.Equal(MaterialCategoryType.VideoAndImage, root.Type);
            // Of the three materials, only the two local ones, a video and a picture, add up to 2,
            // so the music item is expected to stay out of this tab's counts.
            Assert.Equal(new[] { 2, 1, 1 }, root.Categories.Select(c => c.Count));
        }
    }
}
