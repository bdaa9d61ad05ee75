/*
 * Video-and-image tab of the material panel, mirroring AudioMaterialVm but filtering on
 * VideoAndImage. A category-reset event refreshes the inherited category list, and a category-item
 * event refreshes the item list, only for payloads of that type.
 */
using System.Windows;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.TemplateModulePT.Models.Materials;

namespace SelneTro.TemplateModulePT.ViewModels.Materials
{
    /// <summary>
    /// 媒体素材
    /// </summary>
    public class MediaMaterialVm: MaterialTabModel
    {
        public MediaMaterialVm(string header, FrameworkElement content, string icon)
        {
            CategoryType = MaterialCategoryType.VideoAndImage;
            TabHeader = header;
            Content = content;
            TabIcon = icon;
            // Binds the view to this tab model, so content must not be null.
            content.DataContext = this;
        }

        /// <summary>
        /// Checks run in order: null event, event type, payload class, then category type. Any
        /// mismatch returns without changes; for example, a ResetTrackMediaCategory carrying a
        /// BackgroundMusic root is left to the audio tab.
        /// </summary>
        protected override void OnTemplateTrackEvent(ProfessionalTrackEventEntity trackEvent)
        {
            if (trackEvent == null)
            {
                return;
            }

            if (trackEvent.EventType == ProfessionalTrackEventType.ResetTrackMediaCategory)
            {
                if (trackEvent.EventData is MaterialRootEntity categoryRoot)
                {
                    if (categoryRoot.Type == MaterialCategoryType.VideoAndImage)
                    {
                        RefreshMaterialCategory(categoryRoot.Categories);
                    }
                }
            }
            else if (trackEvent.EventType == ProfessionalTrackEventType.ResetTrackMediaCategoryItem)
            {
                if (trackEvent.EventData is MaterialCategoryItemEntity categoryItem)
                {
                    if (categoryItem.Type == MaterialCategoryType.VideoAndImage)
                    {
                        RefreshMaterialItems(categoryItem);
                    }
                }
            }
        }
    }
}
