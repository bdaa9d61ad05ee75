/*
 * Holds one download row for binding: id, name, type, and progress value and text. The progress
 * properties raise change notification through SetProperty. The display type name is translated
 * from the raw type name on each read.
 */
using SelneTro.Translation;

namespace SelneTro.ProfessionalTrack.Models
{
    public class DonwloadMaterialItemVM : TranslationViewModel
    {
        private float _progressValue;
        private string _progressText = string.Empty;
        public string Id { get; set; }

        public string Name { get; set; }

        public string TypeName { get; set; }

        /// <summary>
        /// This is read-only and computed on every get from TypeName. A change to TypeName alone
        /// raises no notification for it.
        /// </summary>
        [Translation(null)]
        public string DisplayTypeName => LanguageExtend._T(TypeName);

        public float ProgressValue
        {
            get
            {
                return _progressValue;
            }

            set
            {
                SetProperty(ref _progressValue, value);
            }
        }
        public string ProgressText
        {
            get
            {
                return _progressText;
            }

            set
            {
                SetProperty(ref _progressText, value);
            }
        }

        /// <summary>
        /// ProgressValue goes through its setter here, so it notifies. ProgressText is not set and
        /// stays empty until assigned.
        /// </summary>
        public DonwloadMaterialItemVM(string mId, string name, string typeName,
           float progressValue)
        {
            Name = name;
            TypeName = typeName;
            ProgressValue = progressValue;
            Id = mId;
        }
    }
}
