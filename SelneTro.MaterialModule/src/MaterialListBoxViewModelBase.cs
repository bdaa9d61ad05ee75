/*
 * Abstract view-model base for a material list box that holds the displayed items and categories
 * and exposes the commands a view binds to. The constructor wires each command to a virtual
 * handler, several of which are empty or only write to the console, so subclasses supply the real
 * work. The click handlers keep three per-item flags consistent across ItemsInfo: IsSelected,
 * LastTimeSelectionStatus and IsLastClickItem. Setting CurrentSelected runs the virtual Filter and
 * then re-raises the dependent CanShowImport. Can-execute predicates enable dragging, double-click
 * download and download-all according to each item's download state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelneTro.Common;
using SelneTro.Common.WebService;
using SelneTro.ElementsManager.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.MVVM;
using SelneTro.UICommon.Dialog;

namespace SelneTro.MaterialModule
{
    /// <summary>
    /// 自定义列表框控件的viewModel基类
    /// </summary>
    public abstract class MaterialListBoxViewModelBase : ViewModelBase, ICustomerListBoxData
    {
        #region fields

        /// <summary>
        /// Changing the current category reruns Filter and re-raises CanShowImport, because both
        /// depend on it.
        /// </summary>
        private ICategory _currentSelected;
        /// <summary>
        /// Backing field for IsTimeLineSelected; this class only stores it and raises change
        /// notification.
        /// </summary>
        private bool _isTimeLineSelected;
        /// <summary>
        /// Protected so subclasses can make web calls; the constructor creates it with the same
        /// logger the instance uses.
        /// </summary>
        protected IWebService webService;

        protected ILog m_logger;
        protected IUserOperateData m_userOperateData;
        protected IElementsService m_elementsService;
        protected IDialogService m_dialogService;
        /// <summary>
        /// Starts true, so IsVideoMedia reads true until someone sets it.
        /// </summary>
        private bool _isVideoMedia = true;
        /// <summary>
        /// Defaults to false and is set only through the protected setter, which raises no
        /// PropertyChanged.
        /// </summary>
        private bool _SupportDelete;

        private bool _SupportApplyToAll;
        /// <summary>
        /// Private and only initialised here, so CanDoMouseMove in practice depends only on the
        /// item passed in.
        /// </summary>
        private bool canMove = true;

        #endregion

        #region Constructors

        /// <summary>
        /// The collections are created before the commands, so no handler or can-execute predicate
        /// can read a null ItemsInfo.
        /// </summary>
        public MaterialListBoxViewModelBase(ILog in_logger, IUserOperateData in_userOperateData,
            IElementsService in_elementsService, IDialogService in_dialogService)
        {
            m_logger = in_logger;
            m_userOperateData = in_userOperateData;
            m_elementsService = in_elementsService;
            m_dialogService = in_dialogService;
            ItemsInfo = new AsyncObservableCollection<IListBoxItemData>();
            Categories = new AsyncObservableCollection<ICategory>();
            CmdPreviewMouseLeftButtonDown = new CommandBase(DoCmdPreviewMouseLeftButtonDown);
            CmdPreviewMouseLeftButtonUp = new CommandBase(DoCmdPreviewMouseLeftButtonUp);
            // Dragging is allowed only for items that are already downloaded. Double-click
            // download is allowed only for items not yet downloaded and not downloading.
            CmdMouseMove = new CommandBase(DoMouseMove, CanDoMouseMove);
            CmdAdd = new CommandBase(DoCmdAdd);
            CmdImport = new CommandBase(DoImport);
            CmdDownload = new CommandBase(DoDownload);
            CmdDelete = new CommandBase(DoDelete);
            CmdSelectAll = new CommandBase(DoSelectAll);
            CmdDoubleClickDnld = new CommandBase(DoDoubleClickDnld, CanDoubleClickDnld);
            CmdDownloadAll = new CommandBase(DoDownloadAll, CanDownloadAll);
            CmdYoutubeDownload = new CommandBase(DoYoutubeDownload);
            // Created after the commands and with the injected logger, so the logger must be
            // assigned first.
            webService = new HttpWebService(m_logger);
            CmdPreviewMouseRightButtonDown = new CommandBase(DoCmdPreviewMouseRightButtonDown);
        }

        #endregion

        #region Properties

        /// <summary>
        /// view展示的数据
        /// </summary>
        public AsyncObservableCollection<IListBoxItemData> ItemsInfo { get; private set; }

        /// <summary>
        /// Typed as IList although it holds an AsyncObservableCollection, so callers see only list
        /// operations.
        /// </summary>
        public IList<ICategory> Categories { get; private set; }

        public ICommand CmdAdd { get; private set; }

        public ICommand CmdPreviewMouseLeftButtonDown { get; private set; }
        public ICommand CmdPreviewMouseLeftButtonUp { get; private set; }

        public ICommand CmdImport { get; private set; }

        public ICommand CmdDownload { get; private set; }

        public ICommand CmdMouseMove { get; private set; }

        public ICommand CmdDelete { get; private set; }
        public ICommand CmdSelectAll { get; private set; }

        public ICommand CmdDoubleClickDnld { get; private set; }
        public ICommand CmdDownloadAll { get; private set; }
        public ICommand CmdYoutubeDownload { get; private set; }

        /// <summary>
        /// 按分类筛选数据
        /// </summary>
        public ICategory CurrentSelected
        {
            get => _currentSelected;
            set
            {
                // Reference comparison on the interface, so assigning the same category again
                // skips Filter and both notifications.
                if (value == _currentSelected) return;
                _currentSelected = value;
                Filter();
                OnPropertyChanged(() => CurrentSelected);
                // CanShowImport is computed, so nothing notifies the view unless it is raised here
                // after the field changes.
                OnPropertyChanged(() => CanShowImport);
            }
        }

        /// <summary>
        /// 控制自定义导入按钮是否能展示，背景分类的时候不展示
        /// </summary>
        public bool CanShowImport => _currentSelected == null || !(_currentSelected.Count > 0);

        public bool IsVideoMedia
        {
            get => _isVideoMedia;
            set
            {
                if (value == _isVideoMedia) return;
                _isVideoMedia = value;
                OnPropertyChanged(() => IsVideoMedia);
            }
        }


        /// <summary>
        /// Only stored and notified here; nothing in this class reads it.
        /// </summary>
        public bool IsTimeLineSelected
        {
            get => _isTimeLineSelected;
            set
            {
                if (value == _isTimeLineSelected) return;
                _isTimeLineSelected = value;
                OnPropertyChanged(() => IsTimeLineSelected);
            }
        }

        /// <summary>
        /// Read-only to bindings; subclasses decide whether delete is offered.
        /// </summary>
        public bool SupportDelete
        {
            get => _SupportDelete;
            protected set => _SupportDelete = value;
        }

        public bool SupportApplyToAll
        {
            get => _SupportApplyToAll;
            protected set => _SupportApplyToAll = value;
        }

        /// <summary>
        /// Assigned last in the constructor, like the other commands.
        /// </summary>
        public ICommand CmdPreviewMouseRightButtonDown { get; private set; }

        #endregion


        #region public functions

        /// <summary>
        /// A right-click on an item that is already selected keeps a multi-selection intact.
        /// Otherwise the clicked item becomes the only selected and last-clicked item, and every
        /// other item's LastTimeSelectionStatus is reset to false. Import and not-found
        /// placeholders are ignored.
        /// </summary>
        protected void DoCmdPreviewMouseRightButtonDown(object obj)
        {
            var tmpItemData = obj as IListBoxItemData;
            if (tmpItemData == null) return;

            if (tmpItemData.IsImport || tmpItemData.IsNotFound) return;


            if (tmpItemData.IsSelected) return;

            // ToList takes a snapshot, so changes to the collection during the loop do not break
            // the enumeration.
            ItemsInfo.ToList().ForEach(t =>
            {
                if (t != tmpItemData)
                {
                    // Clearing IsSelected first means the next line always stores false, for
                    // example a previously selected item ends with both flags false.
                    if (t.IsSelected) t.IsSelected = false;

                    t.IsLastClickItem = false;
                    t.LastTimeSelectionStatus = t.IsSelected;
                }
            });
            // The target is set only after the loop, which skips it, so its flags are not
            // overwritten.
            tmpItemData.IsSelected = true;
            tmpItemData.LastTimeSelectionStatus = true;
            tmpItemData.IsLastClickItem = true;
        }

        /// <summary>
        /// Base does nothing; CanDownloadAll still gates the command for overrides.
        /// </summary>
        public virtual void DoDownloadAll(object obj)
        {
        }

        /// <summary>
        /// Enabled while any item visible under the current filter is neither downloaded nor
        /// downloading.
        /// </summary>
        private bool CanDownloadAll(object obj)
        {
            //当前分类内的数据是否有为下载的
            return ItemsInfo.Any(it => !it.IsDownload && !it.IsDownloading && it.IsFilter);
        }

        public virtual void DoDoubleClickDnld(object obj)
        {
            Console.WriteLine(@">>base DoDoubleClickDnld");
        }

        private bool CanDoubleClickDnld(object obj)
        {
            // Requires the concrete MaterialModelProxy, so any other IListBoxItemData or null
            // disables double-click download.
            if (obj != null && obj is MaterialModelProxy item)
            {
                return !item.IsDownload && !item.IsDownloading;
            }
            else
            {
                return false;
            }
        }

        public virtual void DoYoutubeDownload(object obj)
        {
        }

        public virtual void DoCmdPreviewMouseLeftButtonUp(object obj)
        {
            Console.WriteLine(@">>base DoCmdPreviewMouseLeftButtonUp");
        }

        public virtual void DoSelectAll(object obj)
        {
            Console.WriteLine(@">>base DoSelectAll");
        }

        public virtual void DoDelete(object obj)
        {
            Console.WriteLine(@">>base DoDelete");
        }

        public virtual void DoImport(object obj)
        {
            Console.WriteLine(@">> base DoImport");
        }

        /// <summary>
        /// Null writes nothing; anything else is printed through ToString.
        /// </summary>
        public virtual void DoDownload(object obj)
        {
            if (obj != null)
                Console.WriteLine(obj.ToString());
        }

        /// <summary>
        /// An override that does not call base skips BeforeAdd's selection reset.
        /// </summary>
        public virtual void DoCmdAdd(object obj)
        {
            BeforeAdd(obj);
        }

        private bool CanDoMouseMove(object obj)
        {
            // A non-MaterialModelProxy argument fails the pattern and disables dragging.
            return canMove && obj is MaterialModelProxy item && item.IsDownload;
        }

        public virtual void DoMouseMove(object obj)
        {
        }

        /// <summary>
        /// A left click clears every other selection first, but it only selects items that are
        /// downloaded and not import placeholders. Clicking any other item just deselects
        /// everything.
        /// </summary>
        public virtual void DoCmdPreviewMouseLeftButtonDown(object obj)
        {
            var tmpItemData = obj as IListBoxItemData;
            if (tmpItemData == null) return;
            // Returning before the loop keeps an existing multi-selection when one of its items is
            // clicked.
            if (tmpItemData.IsSelected) return;
            ItemsInfo.ToList().ForEach(t =>
            {
                // Only selected items are reset, so unselected items keep IsLastClickItem and
                // LastTimeSelectionStatus, unlike the right-click path.
                if (t.IsSelected)
                {
                    t.IsSelected = false;
                    t.IsLastClickItem = false;
                    t.LastTimeSelectionStatus = false;
                }
            });

            // For an import placeholder or an undownloaded item, the click leaves nothing
            // selected.
            if (!tmpItemData.IsImport && tmpItemData.IsDownload)
            {
                tmpItemData.IsSelected = true;
                tmpItemData.LastTimeSelectionStatus = true;
                tmpItemData.IsLastClickItem = true;
            }
        }

        /// <summary>
        /// 实时过滤
        /// </summary>
        public virtual void Filter()
        {
        }

        /// <summary>
        /// Add之前的操作
        /// </summary>
        /// <param name="obj"></param>
        private void BeforeAdd(object obj)
        {
            // A null argument leaves the current selection untouched.
            if (obj == null)
            {
                return;
            }

            // Only IsSelected is cleared; LastTimeSelectionStatus and IsLastClickItem keep their
            // values.
            foreach (IListBoxItemData data in ItemsInfo)
            {
                data.IsSelected = false;
            }

            // An argument that is not an IListBoxItemData still clears every selection but selects
            // nothing.
            var item = obj as IListBoxItemData;
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Nothing in this class calls it; each subclass provides and triggers its own loading.
        /// </summary>
        public abstract void LoadData();

        /// <summary>
        /// Like BeforeAdd, this clears only IsSelected and leaves the last-click flags, unlike the
        /// mouse handlers.
        /// </summary>
        public void UnSelectedAll()
        {
            ItemsInfo.ToList().ForEach(t =>
            {
                t.IsSelected = false;
            });
        }


        #endregion published method
    }
}
