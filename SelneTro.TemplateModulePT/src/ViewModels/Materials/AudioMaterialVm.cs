/*
 * Background-music tab of the material panel. It fixes its category to BackgroundMusic and binds
 * its view to itself. It answers template track events by refreshing the inherited category list
 * or item list, but only when the event's payload carries the BackgroundMusic type.
 */
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.TemplateModulePT.Models.Materials;
using System.Windows;

namespace SelneTro.TemplateModulePT.ViewModels.Materials
{
    /// <summary>
    /// 背景音乐
    /// </summary>
    public class AudioMaterialVm : MaterialTabModel
    {
        public AudioMaterialVm(string header, FrameworkElement content, string icon)
        {
            CategoryType = MaterialCategoryType.BackgroundMusic;
            TabHeader = header;
            Content = content;
            TabIcon = icon;
            // Makes this tab model the view's DataContext so its bindings resolve here; a null
            // content throws at this line.
            content.DataContext = this;
        }
        /// <summary>
        /// Null events, other event types and payloads of the wrong class are ignored. Checking the
        /// payload's Type means this tab and MediaMaterialVm each react only to their own category.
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
                    if (categoryRoot.Type == MaterialCategoryType.BackgroundMusic)
                    {
                        RefreshMaterialCategory(categoryRoot.Categories);
                    }
                }
            }
            else if (trackEvent.EventType == ProfessionalTrackEventType.ResetTrackMediaCategoryItem)
            {
                if (trackEvent.EventData is MaterialCategoryItemEntity categoryItem)
                {
                    if (categoryItem.Type == MaterialCategoryType.BackgroundMusic)
                    {
                        RefreshMaterialItems(categoryItem);
                    }
                }
            }
        }
    }
}
