/*
 * Builds the material library's eight tabs, each pairing a MaterialListVM with a new
 * MaterialListView. It also wires the back-end callbacks to them. Category and item events are
 * routed by category type to the matching tab. Download progress is registered per tab by resource
 * type. Selecting a tab for the first time asks it to load its categories. Messenger registrations
 * drive file import from the PC dialog and from shared-item ingest. Imported files are read into
 * materials, sent to the back end, and then the media tab at index 0 is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MVVMLight.Messaging;
using SelneTro.Common.Utls;
using SelneTro.ElementsManager.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.MaterialModule.Views;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;

namespace SelneTro.MaterialModule.ViewModels
{
    /// <summary>
    /// The material library: one tab per material kind the timeline adds, and the import of files
    /// from the PC or dropped from Explorer into the media library.
    /// </summary>
    public class MaterialVM : ViewModelBase
    {
        #region fields
        private readonly ILog _logger;
        private readonly IFileOpration _fileOpration;
        private MaterialItem _currentMaterialItem;
        #endregion

        #region Constructors
        public MaterialVM(ILog logger, IUserOperateData userOperateData, IElementsService elementsService,
            UICommon.Dialog.IDialogService dialogService, IFileOpration fileOpration)
        {
            _logger = logger;
            _fileOpration = fileOpration;
            // Each tab gets its own list view model and view; the MaterialItem constructor makes
            // the view model the view's DataContext.
            MaterialItem Tab(string header, MaterialCategoryType categoryType, ResourceTypes resourceType, string addToken,
                string applySelectedToken = null, string applyToAllToken = null) =>
                new MaterialItem(header, new MaterialListVM(logger, userOperateData, elementsService, dialogService,
                    categoryType, resourceType, addToken, applySelectedToken, applyToAllToken), new MaterialListView());

            // The media tab must stay first: ImportFromPC and ImportFiles address it as index 0.
            MaterialItems = new List<MaterialItem>
            {
                Tab("Media", MaterialCategoryType.MediaCategory, ResourceTypes.Media, MessageTokenType.PrepareMediaAdd),
                Tab("Audio", MaterialCategoryType.Effect, ResourceTypes.Audio, MessageTokenType.PrepareMediaAdd),
                Tab("Text", MaterialCategoryType.Title, ResourceTypes.Title, MessageTokenType.PrepareTextAdd),
                Tab("Elements", MaterialCategoryType.AnimationCategory, ResourceTypes.Animation, MessageTokenType.PrepareElementAdd),
                Tab("Filters", MaterialCategoryType.Filter, ResourceTypes.Element, MessageTokenType.PrepareFilterAdd,
                    MessageTokenType.FilterApplySelected, MessageTokenType.FilterApplyToAll),
                Tab("Effects", MaterialCategoryType.EffectCategory, ResourceTypes.Effect, MessageTokenType.PrepareEffectAdd),
                Tab("Motion", MaterialCategoryType.Motion, ResourceTypes.Motion, MessageTokenType.PrepareMotionAdd),
                Tab("Transitions", MaterialCategoryType.Transition, ResourceTypes.Transition, MessageTokenType.PrepareTransitionAdd,
                    MessageTokenType.TransitionApplySelected, MessageTokenType.TransitionApplyToAll),
            };
            // The guide's filter step (006 MainView) looks for the filters' list as a ListView named listView.
            ((MaterialListView)MaterialItems.First(t => t.ListVM.CategoryType == MaterialCategoryType.Filter).MaterialContent).listBox.Name = "listView";
            // An event whose Type matches no tab's CategoryType is dropped.
            ApiClient.SetMaterialEvent(OnMaterialEvent);
            // Both callbacks are registered before the first tab is selected, because that
            // selection sends the first LoadCategory request, whose reply arrives through them.
            MaterialItems.ForEach(t => ApiClient.SetDownLoadProgressUp(t.ListVM.ResourceType, t.ListVM.OnDownLoadProgressUpdate));
            // _currentMaterialItem is still null here, so SetProperty succeeds and the media tab
            // loads its categories at once.
            CurrentMaterialItem = MaterialItems[0];

            // The string payload is ignored; the message only opens the file dialog.
            Messenger.Default.Register<string>(this, MessageTokenType.ImportFromPCFram, s => ImportFromPC());
            // The tuple holds file paths and a callback; the callback receives the materials read,
            // empty when none could be read. With a null callback the files are still imported.
            Messenger.Default.Register<Tuple<List<string>, Action<List<MaterialModel>>>>(this,
                MessageTokenType.IngestMaterialSharedItemFinish, t => t.Item2?.Invoke(ImportFiles(t.Item1)));
            // The clip-drop tuple is forwarded unchanged under a different token.
            Messenger.Default.Register<Tuple<List<MaterialModel>, DragEventArgs>>(this,
                MessageTokenType.IngestTimelineClipFinish, t => Messenger.Default.Send(t, MessageTokenType.MaterialDragTrack));
            Messenger.Default.Register<string>(this, MessageTokenType.SaveMediaData_Token, s => ApiClient.SaveMaterial());
        }
        #endregion

        #region Properties
        public List<MaterialItem> MaterialItems { get; }

        /// <summary>
        /// The shown tab; its categories are loaded the first time it is shown.
        /// </summary>
        public MaterialItem CurrentMaterialItem
        {
            get => _currentMaterialItem;
            set
            {
                // Reselecting the same tab, selecting null, or selecting a tab already loaded does
                // nothing more. Through this setter each tab loads its categories at most once;
                // later refreshes come from LoadData calls such as the one after import.
                if (!SetProperty(ref _currentMaterialItem, value) || value == null || value.IsLoaded)
                    return;
                value.IsLoaded = true;
                value.ListVM.LoadData();
            }
        }
        #endregion

        #region Methods
        private void OnMaterialEvent(MaterialEventEntity args)
        {
            MaterialItems.FirstOrDefault(t => t.ListVM.CategoryType == args.Type)?.ListVM.OnMaterialEvent(args);
        }

        /// <summary>
        /// Lets the user choose media files and imports them into the media tab, which is then shown.
        /// </summary>
        private void ImportFromPC()
        {
            // Each extension is prefixed with * and joined with semicolons: ".mp4" and ".png" give
            // "(file)|*.mp4;*.png".
            var extensions = _fileOpration.VideoTypeList.Concat(_fileOpration.ImageTypeList).Concat(_fileOpration.AudioTypeList);
            var files = _fileOpration.GetFilesByCommDialog("(file)|" + string.Join(";", extensions.Select(e => "*" + e)), true);
            if (files == null || files.Count == 0)
                return;
            // The media tab is shown so the imported files are visible.
            CurrentMaterialItem = MaterialItems[0];
            ImportFiles(files);
        }

        /// <summary>
        /// Reads each file into a material and adds it to the media library; a file already there is
        /// not added twice but is still returned. Files that can't be read are left out.
        /// </summary>
        private List<MaterialModel> ImportFiles(List<string> files)
        {
            var materials = new List<MaterialModel>();
            // One thumbnail manager serves every file of this call.
            var thumbManager = new ThumbManager(_logger, PathUtils.ThumbCachePath);
            // A null list is treated as empty and yields an empty result.
            foreach (var file in files ?? new List<string>())
            {
                try
                {
                    var material = _fileOpration.GetModelByFileImport(file, thumbManager);
                    if (material == null)
                        continue;
                    // The boolean reply is not checked, so a file already in the library is still
                    // returned.
                    ApiClient.ImportMaterial(material);
                    materials.Add(material);
                }
                catch (Exception ex)
                {
                    // A failing file is logged and skipped, and the remaining files are still
                    // imported.
                    _logger?.Log(LogType.Error, "Import material fail:" + file, ex);
                }
            }
            // The media tab is reloaded only when something was read. The reply reselects the
            // current category or refreshes its items.
            if (materials.Count > 0)
                MaterialItems[0].ListVM.LoadData();
            return materials;
        }
        #endregion
    }
}
