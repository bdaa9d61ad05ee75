/*
 * Creates the Media and Text tabs once, at construction, and exposes them through TabList for the
 * view. Setting CurrentTab clears IsSelected on every listed tab and then marks the chosen one.
 * LoadTemplateSegments pulls the template's segments from the template service and hands each tab
 * its own filtered list. RefreshEdit and CurrentItemModel pass straight through to the text tab.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.Models.PropertyEdit;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.Views.PropertyEdit;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Common.Base;

namespace SelneTro.TemplateModulePT.ViewModels.PropertyEdit
{
    /// <summary>
    /// Holds the Media and Text property tabs and splits template segments between them.
    /// </summary>
    public class PropertyMainVm : ViewModelBase
    {
        private ObservableCollection<PropertyEditTabModel> _tabList;
        public ObservableCollection<PropertyEditTabModel> TabList
        {
            get => _tabList;
            set => SetProperty(ref _tabList, value);
        }

        private PropertyEditTabModel _currentTab;
        public PropertyEditTabModel CurrentTab
        {
            get => _currentTab;
            set
            {
                SetProperty(ref _currentTab, value);
                // This runs on every set, not only when the value changes, so assigning the same
                // tab again reapplies the flags and assigning null leaves no tab selected.
                OnSelectedTabChange(_currentTab);
            }
        }

        /// <summary>
        /// Throws if called before InitTable has created the text tab.
        /// </summary>
        public TextItemModel CurrentItemModel => _textTabPage.CurrentItemModel;

        private VideoTabPageVm _videoTabPage;
        private TextTabPageVm _textTabPage;

        private PropertyMainView _propertyMainView;
        public PropertyMainVm(PropertyMainView propertyMainView)
        {
            _propertyMainView = propertyMainView;
            // Done in the constructor so both tab fields and TabList exist before any other member
            // is used; RefreshEdit and CurrentItemModel read _textTabPage without a null check.
            InitTable();
        }

        private void InitTable()
        {
            _videoTabPage = new VideoTabPageVm("Media", new VideoTabPageView(), "MediaGeometry");
            // Only the text tab's view receives the main view; the media tab's view is built
            // without it.
            _textTabPage = new TextTabPageVm("Text", new TextTabPageView(_propertyMainView), "TextGeometry");
            TabList = new ObservableCollection<PropertyEditTabModel>
            {
                _videoTabPage,
                _textTabPage
            };
        }

        public void RefreshEdit()
        {
            _textTabPage.RefreshEdit();
        }

        private void OnSelectedTabChange(PropertyEditTabModel propertyEditTab)
        {
            // Clearing every tab first keeps at most one tab marked as selected.
            foreach (PropertyEditTabModel tableTab in TabList)
            {
                tableTab.IsSelected = false;
            }
            if (propertyEditTab != null)
            {
                propertyEditTab.IsSelected = true;
            }
        }

        /// <summary>
        /// Segments are split by material type; pictures go to the media tab and text to the text
        /// tab. Other types are not shown in either tab.
        /// </summary>
        public void LoadTemplateSegments()
        {
            var segments = SingletonBase<ServiceFactory>.Instance.TemplateService.LoadTemplateMediaTextSegments();

            // For example, segments of types Picture, Text, Picture give the media tab two
            // segments and the text tab one.
            var mediaSegments = segments.Where(t => t.RawModel._Type == MaterialType.Picture).ToList();
            _videoTabPage?.SetSegments(mediaSegments);
            var textSegments = segments.Where(t => t.RawModel._Type == MaterialType.Text).ToList();
            _textTabPage?.SetSegments(textSegments);
        }
    }
}
