/*
 * Fills the property panel when there is no single clip to edit, showing a translated message
 * chosen by the EmptyType given at construction. ContentText gives MultipleSelected and Notfound
 * their own keys and uses the no-material message for every other value. No clip is passed to the
 * base, nothing here saves, and UpdatePropertyValue has nothing to reload.
 */
using SelneTro.LogFactory.ITF;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.Translation;

using System.Windows;

namespace SelneTro.PropertyEditModulePT.ViewModels
{
    public class EmptyPropertyEditVM : PropertyEditBase
    {
        private readonly EmptyType _emptyType;

        public override object EditContainer
        {
            get { return new EmptyPropertyEditView { DataContext = this }; }
        }

        [Translation]
        public string ContentText
        {
            get
            {
                var contentTextKey = "PropertyEdit_No_Material_Selected";

                if (_emptyType == EmptyType.MultipleSelected)
                    contentTextKey = "PropertyEdit_Choose_One_Clip";
                else if (_emptyType == EmptyType.Notfound)
                    contentTextKey = "PropertyEdit_Clips_Lost";

                return LanguageExtend._T(contentTextKey);
            }
        }

        public EmptyPropertyEditVM(EmptyType emptyType, ILog logger) : base(logger, null)
        {
            _emptyType = emptyType;
        }

        public override void UpdatePropertyValue(object editClip)
        {
        }
    }
}
