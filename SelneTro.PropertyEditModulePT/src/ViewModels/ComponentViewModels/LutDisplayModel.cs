/*
 * Describes one LUT choice: Label identifies it and Value holds its path. Title shows the
 * translated TitleKey text when a key is set, and otherwise the Label.
 */
using SelneTro.Translation;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    public class LutDisplayModel : TranslationViewModel
    {
        public string Label { get; set; }
        public string Value { get; set; }
        public string TitleKey { get; set; }

        [Translation(null)]
        public string Title
        {
            get
            {
                return !string.IsNullOrEmpty(TitleKey) ? LanguageExtend._T(TitleKey) : Label;
            }
        }
    }
}
