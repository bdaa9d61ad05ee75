/*
 * Supplies two translated strings for the preview player view: a not-found title and a speed help
 * text.
 */
using SelneTro.Translation;

namespace SelneTro.PlayerModulePT.ViewModels
{
    public class PreviewPlayerVM : TranslationViewModel
    {
        [Translation("PreviewPlayer_Not_Found_Title")]
        public string NotFoundTitle { get; private set; }
        [Translation("PreviewPlayer_Speed_Help_Text")]
        public string SpeedHelpText { get; private set; }
    }
}
