/*
 * View model for one tab of a material browser, holding the tab's categories and the items of the
 * selected category. Selecting a category asks the template service to load that category's items.
 * The protected RefreshMaterialCategory and RefreshMaterialItems methods rebuild the collections
 * from entities, start thumbnail loading asynchronously and put an import tile first. Left click
 * toggles an item's selection; right click selects only the clicked item unless it is already
 * selected. Professional timeline track events arrive through the messenger and go to an
 * overridable handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MVVMLight.Messaging;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Template;
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.Service;

namespace SelneTro.TemplateModulePT.Models.Materials
{
    public class MaterialTabModel : ViewModelBase
    {
        /// <summary>
        /// Plain field without change notification; it is passed to the template service whenever a
        /// category's items are loaded.
        /// </summary>
        private MaterialCategoryType _categoryType;

        public MaterialCategoryType CategoryType
        {
            get => _categoryType;
            set => _categoryType = value;
        }

        #region props

        private string _tabHeader;
        private string _tabIcon;
        private FrameworkElement _content;
        /// <summary>
        /// Refreshes clear and refill these instances in place, so existing bindings keep working.
        /// </summary>
        private ObservableCollection<MaterialCategoryModel> _categorys = new ObservableCollection<MaterialCategoryModel>();

        private ObservableCollection<MaterialItemModel> _materials = new ObservableCollection<MaterialItemModel>();

        private bool _isSelected;
        private MaterialCategoryModel _selectedCategory;
        private Visibility _importButtonVisibility = Visibility.Collapsed;

        public string TabHeader
        {
            get { return _tabHeader; }
            set { SetProperty(ref _tabHeader, value); }
        }

        public string TabIcon
        {
            get { return _tabIcon; }
            set { SetProperty(ref _tabIcon, value); }
        }

        public FrameworkElement Content
        {
            get { return _content; }
            set { SetProperty(ref _content, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public ObservableCollection<MaterialCategoryModel> Categorys
        {
            get { return _categorys; }
            set { SetProperty(ref _categorys, value); }
        }

        public MaterialCategoryModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // OnSelectedCategoryChange runs after every assignment, whatever SetProperty
                // decided. Assigning the same category again therefore reloads its items.
                SetProperty(ref _selectedCategory, value);

                OnSelectedCategoryChange(_selectedCategory);
            }
        }

        public ObservableCollection<MaterialItemModel> Materials
        {
            get { return _materials; }
            set { SetProperty(ref _materials, value); }
        }

        public Visibility ImportButtonVisibility
        {
            get { return _importButtonVisibility; }
            set { SetProperty(ref _importButtonVisibility, value); }
        }
        
        /// <summary>
        /// Becomes true on the first category refresh and is never reset in this class.
        /// </summary>
        private bool _isLoaded = false;
        public bool IsLoaded
        {
            get { return _isLoaded; }
            private set { _isLoaded = value; }
        }

        #endregion
        
        public ICommand CmdPreviewMouseLeftButtonDown { get; private set; }

        public ICommand CmdPreviewMouseRightButtonDown { get; private set; }
        public ICommand CmdImportMouseLeftButtonDown { get; private set; }


        public MaterialTabModel()
        {
            Messenger.Default.Register<ProfessionalTrackEventEntity>(this, TemplateTrackMessageTokenType.专业剪辑模式时间轴事件,OnTemplateTrackEvent);
            // Stored as a delegate so that BeginInvoke can run thumbnail conversion asynchronously
            // on a thread-pool thread, which is .NET Framework asynchronous delegate invocation.
            _funcImageSource = ConvertImageSource;

            CmdPreviewMouseLeftButtonDown = new CommandBase(this.DoCmdPreviewMouseLeftButtonDown);
            CmdPreviewMouseRightButtonDown = new CommandBase(this.DoCmdPreviewMouseRightButtonDown);
            CmdImportMouseLeftButtonDown = new CommandBase(this.DoCmdImportMouseLeftButtonDown);
        }

        protected virtual void DoCmdPreviewMouseLeftButtonDown(object obj)
        {
            var item = obj as MaterialItemModel;

            if (item != null)
            {
                item.IsSelected = !item.IsSelected;
            }
        }

        protected virtual void DoCmdPreviewMouseRightButtonDown(object obj)
        {
            var item = obj as MaterialItemModel;

            if (item != null)
            {
                // An already-selected item returns early, which keeps an existing multi-selection
                // intact.
                if (item.IsSelected)
                {
                    return;
                }

                foreach (var i in Materials)
                {
                    i.IsSelected = false;
                }

                item.IsSelected = true;
            }
        }

        protected virtual void DoCmdImportMouseLeftButtonDown(object obj)
        {
        }

        protected virtual void OnTemplateTrackEvent(ProfessionalTrackEventEntity trackEvent)
        {
        }

        protected virtual void RefreshMaterialCategory(List<MaterialCategoryEntity> categorys)
        {
            IsLoaded = true;
            // New category models are created each time. A previously selected category keeps its
            // old object, which is not among the rebuilt ones.
            Categorys.Clear();

            foreach (var c in categorys)
            {
                var category = new MaterialCategoryModel()
                {
                    CategoryName = c.Title,
                    Count = c.Count
                };
                Categorys.Add(category);
            }

            // Only when nothing is selected does the first category become selected, which
            // triggers loading of its items.
            if (_selectedCategory == null)
            {
                SelectedCategory = Categorys.FirstOrDefault();
            }
        }

        protected virtual void RefreshMaterialItems(MaterialCategoryItemEntity materialItem)
        {
            // Items are dropped unless their category name matches a loaded category; the match
            // need not be the selected category.
            var item = _categorys.FirstOrDefault(t => t.CategoryName == materialItem.CategoryName);

            if (item == null)
            {
                return;
            }

            this.Materials.Clear();

            foreach (var m in materialItem.Materials)
            {
                var material = new MaterialItemModel(m);

                // The item is added at once. Its ImageSource is filled in whenever the
                // asynchronous conversion finishes.
                _funcImageSource.BeginInvoke(material,null,null);
                this.Materials.Add(material);
            }
            
            // The import tile is inserted after the items, at index 0, so it always appears first.
            AppendImport();
        }
        
        protected virtual void OnSelectedCategoryChange(MaterialCategoryModel selectedCategory)
        {
            if (selectedCategory == null)
            {
                return;
            }

            SingletonBase<ServiceFactory>.Instance.TemplateService.LoadTemplateMaterialCategoryItems(CategoryType,
                selectedCategory.CategoryName);
        }
        
        /// <summary>
        /// Errors are written to the console and never reach the caller, which matters because this
        /// runs asynchronously. ImageSource is set only if the final file exists.
        /// </summary>
        private void ConvertImageSource(MaterialItemModel item)
        {
            var filePath = item.Material.ThumImagePath;

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                var tempFile = filePath;

                // Items of type MaterialType.素材 have their path passed through
                // ImageSourceUtil.GetThumbImageOfMaterialView together with the item Id.
                if (item.Material._Type == MaterialType.素材)
                {
                    tempFile = ImageSourceUtil.GetThumbImageOfMaterialView(tempFile, item.Id);
                }

                if (System.IO.File.Exists(tempFile))
                {
                    filePath = tempFile;

                    item.ImageSource = ImageSourceUtil.GetImageSource(filePath);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("load image source [get thumb image]: "+e.Message+" -- file : "+filePath);
            }
        }

        private Action<MaterialItemModel> _funcImageSource;


        #region 导入

        private void ShowImportButton()
        {
            // The button is hidden first, then shown only for a selected category whose Count is
            // zero. For example, Count 0 makes it Visible, and Count 5 leaves it Collapsed.
            if (ImportButtonVisibility != Visibility.Collapsed)
            {
                ImportButtonVisibility = Visibility.Collapsed;
            }

            if (SelectedCategory != null
                && SelectedCategory.Count == 0)
            {
                ImportButtonVisibility = Visibility.Visible;
            }
        }
        
        private void AppendImport()
        {
            ShowImportButton();

            // A placeholder material pointing at a fixed image under the application folder.
            var importTempModel = new SelneTro.Models.MaterialModel()
            {
                Category = "None",
                DisplayName = "Import Media Files",
                ThumImagePath = System.IO.Path.Combine(PathUtils.AppPath, "images/defult/lmport_big_nor.png")
            };

            var importItem = new MaterialItemModel(importTempModel);
            // The ImportButton flag tells this tile apart from real materials.
            importItem.ImportButton = true;

            Materials.Insert(0, importItem);
        }

        #endregion
    }
}
