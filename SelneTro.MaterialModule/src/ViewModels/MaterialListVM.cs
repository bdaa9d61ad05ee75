using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MVVMLight.Messaging;
using SelneTro.ElementsManager.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using SelneTro.UICommon.Dialog;

namespace SelneTro.MaterialModule.ViewModels
{
    /// <summary>
    /// The list of one material kind: its categories and items come from the back-end controller of
    /// <see cref="CategoryType"/>; adding an item sends it to the timeline with <see cref="AddToken"/>.
    /// </summary>
    public class MaterialListVM : MaterialListBoxViewModelBase
    {
        #region fields
        private readonly string _applySelectedToken;
        private readonly string _applyToAllToken;
        #endregion

        #region Constructors
        public MaterialListVM(ILog in_logger, IUserOperateData in_userOperateData, IElementsService in_elementsService,
            IDialogService in_dialogService, MaterialCategoryType categoryType, ResourceTypes resourceType, string addToken,
            string applySelectedToken = null, string applyToAllToken = null)
            : base(in_logger, in_userOperateData, in_elementsService, in_dialogService)
        {
            CategoryType = categoryType;
            ResourceType = resourceType;
            AddToken = addToken;
            _applySelectedToken = applySelectedToken;
            _applyToAllToken = applyToAllToken;
            SupportImport = categoryType == MaterialCategoryType.MediaCategory;
            SupportDelete = SupportImport;
            SupportApplyToAll = applyToAllToken != null;
            CmdApplySelected = new CommandBase(p => Apply(p, _applySelectedToken));
            CmdApplyToAll = new CommandBase(p => Apply(p, _applyToAllToken));
        }
        #endregion

        #region Properties
        public MaterialCategoryType CategoryType { get; }

        public ResourceTypes ResourceType { get; }

        /// <summary>
        /// The message the timeline adds this kind with (PrepareMediaAdd, PrepareTextAdd, ...).
        /// </summary>
        public string AddToken { get; }

        /// <summary>
        /// Only the media list imports files from the PC.
        /// </summary>
        public bool SupportImport { get; }

        public ICommand CmdApplySelected { get; }

        public ICommand CmdApplyToAll { get; }
        #endregion

        #region Methods
        public override void LoadData()
        {
            ApiClient.LoadCategory(CategoryType);
        }

        /// <summary>
        /// Takes the categories or the items the back end sent for this kind.
        /// </summary>
        public void OnMaterialEvent(MaterialEventEntity args)
        {
            if (args.Status == MaterialEventType.LoadCategory && args.Categories != null)
            {
                var selectedName = CurrentSelected?.CategoryName;
                Categories.Clear();
                args.Categories.ForEach(Categories.Add);
                var selected = Categories.FirstOrDefault(c => c.CategoryName == selectedName)
                    ?? Categories.FirstOrDefault(c => c.Default) ?? Categories.FirstOrDefault();
                if (selected == CurrentSelected)
                    Filter();
                else
                    CurrentSelected = selected;
            }
            else if (args.Status == MaterialEventType.LoadCategoryItems && args.CategoryName == CurrentSelected?.CategoryName)
            {
                ItemsInfo.Clear();
                foreach (var material in args.Materials ?? new List<MaterialModel>())
                {
                    ItemsInfo.Add(new MaterialModelProxy(material)
                    {
                        IsDownload = material.IsDownload || (SupportImport && !material.IsSystem),
                        IsNotFound = material.IsNotFound,
                        IsFilter = true
                    });
                }
                ((CommandBase)CmdDownloadAll).OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Shows the download progress of an item of this kind; Download all is asked again whether
        /// any item is left to download.
        /// </summary>
        public void OnDownLoadProgressUpdate(DownloadEventHandleModel args)
        {
            var item = ItemsInfo.OfType<MaterialModelProxy>().FirstOrDefault(t => t.RealData == args.MaterialModel);
            if (item != null)
                item.DnldProgress = args.ProgressValue;
            ((CommandBase)CmdDownloadAll).OnCanExecuteChanged();
        }

        /// <summary>
        /// Asks the back end for the items of the current category.
        /// </summary>
        public override void Filter()
        {
            if (CurrentSelected != null)
                ApiClient.LoadCategoryItems(CategoryType, CurrentSelected.CategoryName);
        }

        /// <summary>
        /// A downloaded item goes to the timeline; any other is downloaded first.
        /// </summary>
        public override void DoCmdAdd(object obj)
        {
            base.DoCmdAdd(obj);
            if (!(obj is MaterialModelProxy item))
                return;
            if (item.IsDownload)
                Messenger.Default.Send(new List<MaterialModel> { item.RealData }, AddToken);
            else
                DoDownload(item);
        }

        public override void DoDownload(object obj)
        {
            if (obj is MaterialModelProxy item && !item.IsDownload && !item.IsDownloading)
                ApiClient.Download(ResourceType, new List<MaterialModelProxy> { item });
        }

        public override void DoDoubleClickDnld(object obj)
        {
            DoDownload(obj);
        }

        public override void DoDownloadAll(object obj)
        {
            ApiClient.Download(ResourceType, ItemsInfo.OfType<MaterialModelProxy>().Where(t => !t.IsDownload && !t.IsDownloading).ToList());
        }

        public override void DoImport(object obj)
        {
            Messenger.Default.Send(string.Empty, MessageTokenType.ImportFromPCFram);
        }

        /// <summary>
        /// Removes the selected imported items from the media library.
        /// </summary>
        public override void DoDelete(object obj)
        {
            var materials = ItemsInfo.OfType<MaterialModelProxy>().Where(t => t.IsSelected && !t.IsSystem).Select(t => t.RealData).ToList();
            if (!SupportDelete || materials.Count == 0)
                return;
            ApiClient.DeleteMaterial(materials);
            LoadData();
        }

        public override void DoSelectAll(object obj)
        {
            ItemsInfo.ToList().ForEach(t => t.IsSelected = t.IsDownload);
        }

        /// <summary>
        /// Applies a downloaded filter or transition to the selected clips or to all clips.
        /// </summary>
        private void Apply(object obj, string token)
        {
            if (token != null && obj is MaterialModelProxy item && item.IsDownload)
                Messenger.Default.Send(new List<MaterialModel> { item.RealData }, token);
        }
        #endregion
    }
}
