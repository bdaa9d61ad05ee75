/*
 * Holds one material category for binding: its name and its item count, each assigned through
 * SetProperty.
 */
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Models.Materials
{
    /// <summary>
    /// 分类项
    /// </summary>
    public class MaterialCategoryModel: ViewModelBase
    {
        private string _categoryName;
        public string CategoryName
        {
            get { return _categoryName; }
            set { SetProperty(ref _categoryName, value); }
        }

        private int _count;
        public int Count
        {
            get { return _count; }
            set { SetProperty(ref _count, value); }
        }
    }
}
