/*
 * Exposes the about window's bindable text: five string properties tagged with Translation keys,
 * two of them sharing Common_About. Their setters are private and nothing in this class calls
 * them.
 */
using SelneTro.Translation;

namespace SelneTro.ProfessionalTrack.ViewModels
{
    public class AboutWindowVM : TranslationViewModel
    {
        [Translation("Common_About")]
        public string Window_Title_Name { get; private set; }

        [Translation("Common_About")]
        public string Title_Text_Name { get; private set; }

        [Translation("AboutWindow_Latest_Product_Info")]
        public string Latest_Product_Info_Name { get; private set; }

        [Translation("AboutWindow_Additional_Copyrights")]
        public string Additional_Copyrights_Name { get; private set; }

        [Translation("Common_OK")]
        public string OK_Name { get; private set; }
    }
}
