/*
 * Base model for a property-edit tab, holding its header text, icon string, hosted view element
 * and selection state. Header, icon and content go through SetProperty, so a tab can be relabeled
 * after it is created.
 */
using System.Windows;
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Models.PropertyEdit
{
    /// <summary>
    /// 属性编辑Tab页Model
    /// </summary>
    public class PropertyEditTabModel: ViewModelBase
    {
        private string _tabHeader;
        /// <summary>
        /// Tab表头
        /// </summary>
        public string TabHeader
        {
            get { return _tabHeader; }
            set
            {
                SetProperty(ref _tabHeader, value);
            }
        }

        private string _tabIcon;
        /// <summary>
        /// Tab表头ICO
        /// </summary>
        public string TabIcon
        {
            get { return _tabIcon; }
            set
            {
                SetProperty(ref _tabIcon, value);
            }
        }

        private FrameworkElement _content;
        /// <summary>
        /// Tab页面内容
        /// </summary>
        public FrameworkElement Content
        {
            get { return _content; }
            set
            {
                SetProperty(ref _content, value);
            }
        }

        /// <summary>
        /// The setter assigns the value and raises change notification on every write, whether or
        /// not the value changed.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so construction raises no property-change events.
        /// </summary>
        public PropertyEditTabModel(string header, FrameworkElement content, string icon)
        {
            _tabHeader = header;
            _tabIcon = icon;
            _content = content;
        }
    }
}
