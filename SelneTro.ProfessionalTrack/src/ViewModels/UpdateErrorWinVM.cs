/*
 * Holds the bindable text for the update error window: seven string properties tagged with
 * Translation keys, with private setters that nothing in this class calls. UpdateErrorWin creates
 * this view model and sets it as its DataContext.
 */
using SelneTro.Translation;

namespace SelneTro.ProfessionalTrack.ViewModels
{
    public class UpdateErrorWinVM: TranslationViewModel
    {
        [Translation("Common_Error")]
        public string Window_Title_Name { get; private set; }

        [Translation("UpdateErrorWinPT_Download_Failed_Title")]
        public string Download_Failed_Title_Name { get; private set; }

        [Translation("Common_Check_Connection")]
        public string Check_Connection_Message_Name { get; private set; }

        [Translation("UpdateErrorWinPT_If_Problem_Persits_Prefix")]
        public string If_Problem_Persits_Prefix_Name { get; private set; }

        [Translation("Common_Our_Website")]
        public string Our_Website_Link_Name { get; private set; }

        [Translation("Common_To_Get_Latest_Version")]
        public string To_Get_Latest_Version_Name { get; private set; }

        [Translation("Common_Retry")]
        public string  Retry_Name { get; private set; }
    }
}
