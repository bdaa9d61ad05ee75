/*
 * Lists the given online materials and downloads them with per-item progress. LoadData keeps the
 * MaterialModel list and builds one DonwloadMaterialItemVM row per entry. DoDownLoad, bound to
 * CmdDownload, checks connectivity and hands that same list to
 * ApiClient.DownloadLostOnlineResources. Its progress callback updates the row matching each
 * reported ID, and its completion callback asks the view to close. One CancellationTokenSource
 * from the constructor is passed to the download; CancelDownload triggers it and Dispose releases
 * it, while the view supplies CloseWindow and calls CancelDownload when it closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.Ext;
using SelneTro.ProfessionalTrack.Models;
using SelneTro.Translation;
using SelneTro.UICommon;
using SelneTro.UICommon.Dialog;

namespace SelneTro.ProfessionalTrack.ViewModels
{
    internal class ResourcesCheckWindowVM : TranslationViewModel
    {
        /// <summary>
        /// Created once and never replaced, so after CancelDownload every token it hands out is
        /// already cancelled.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private IDialogService _DialogService;

        private bool _isDownloading;
        private bool _isDownloadVisibility;

        public ResourcesCheckWindowVM()
        {
            DataSources = new ObservableCollection<DonwloadMaterialItemVM>();

            CmdDownload = new CommandBase(DoDownLoad);

            CmdCancel = new CommandBase(DoCancel);

            _tokenSource = new CancellationTokenSource();
            _DialogService = Application.Current.GetService<IDialogService>();
        }

        /// <summary>
        /// Command for download
        /// </summary>
        public ICommand CmdDownload { get; private set; }
        /// <summary>
        /// Command for cancel
        /// </summary>
        public ICommand CmdCancel { get; private set; }

        /// <summary>
        /// Close action
        /// </summary>
        public Action CloseWindow { get; set; }

        [Translation("Common_Tips")]
        public string Window_Title_Name { get; private set; }

        [Translation("ResourcesCheckWindow_Missing_Media_Message")]
        public string Missing_Media_Message_Name { get; private set; }

        [Translation("Common_Name")]
        public string Name_Header_Name { get; private set; }

        [Translation("ResourcesCheckWindow_Type_Header")]
        public string Type_Header_Name { get; private set; }

        [Translation("Common_Loading")]
        public string Loading_Name { get; private set; }

        [Translation("ResourcesCheckWindow_Download")]
        public string Download_Name { get; private set; }

        [Translation("Common_Cancel")]
        public string Cancel_Name { get; private set; }

        public ObservableCollection<DonwloadMaterialItemVM> DataSources { get; private set; }

        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }

        public bool IsDownloadVisibility
        {
            get => _isDownloadVisibility;
            set => SetProperty(ref _isDownloadVisibility, value);
        }

        /// <summary>
        /// 丢失素材列表
        /// </summary>
        public List<MaterialModel> LostOnlineMaterials { get; private set; }

        public void LoadData(List<MaterialModel> materialModels)
        {
            // The list is stored by reference, not copied, and DoDownLoad later passes this same
            // list to the download call. A null list throws at the foreach after this assignment.
            LostOnlineMaterials = materialModels;
            DataSources.Clear();
            foreach (MaterialModel item in materialModels)
            {
                var typeName = GetTypeName(item._Type);
                // Each row starts at progress 0, in list order, keyed by the material ID that
                // progress callbacks match on.
                DataSources.Add(new DonwloadMaterialItemVM(item.ID, item.DisplayName, typeName, 0));
            }
        }

        private string GetTypeName(MaterialType materialType)
        {
            // Name() is the fallback for any MaterialType not in the switch. The eight listed
            // types get resource key strings instead.
            var typeName = materialType.Name();
            switch (materialType)
            {
                case MaterialType.Audio:
                    typeName = "MaterialModule_Audio_Header";
                    break;
                case MaterialType.Caption:
                    typeName = "MaterialModule_Text_Header";
                    break;
                case MaterialType.Effect:
                    typeName = "MaterialModule_Effects_Header";
                    break;
                case MaterialType.Filter:
                    typeName = "MaterialModule_Filters_Header";
                    break;
                case MaterialType.StickerMeterial:
                    typeName = "MaterialModule_Elements_Header";
                    break;
                case MaterialType.Material:
                    typeName = "MaterialModule_Media_Header";
                    break;
                case MaterialType.Motion:
                    typeName = "MaterialModule_Motion_Header";
                    break;
                case MaterialType.Transition:
                    typeName = "MaterialModule_Transitions_Header";
                    break;
            }

            return typeName;
        }

        private void DoDownLoad(object obj)
        {
            // Without a connection only an OK dialog is shown; the download is not started and
            // IsDownloadVisibility stays unchanged.
            if (!InternetUtil.IsConnectInternet())
            {
                _DialogService?.ShowMessageDialog(new DialogOptions() { Buttons = ButtonType.OK, DialogMessage = LanguageExtend._T("ResourcesCheckWindowVM_Check_Internet_Connection_Message") });
                return;
            }

            // 开始下载
            IsDownloadVisibility = true;
            // The first callback is empty; the second reports progress per ID and the third
            // signals that everything finished.
            ApiClient.DownloadLostOnlineResources(LostOnlineMaterials, () =>
            {
            }, (ID, isDownload, totalSize, progress) =>
               {
                   // Reports for an ID with no row are dropped.
                   var item = DataSources.FirstOrDefault(d => d.Id == ID);
                   if (item == null)
                       return;

                   item.ProgressValue = progress;
                   // F0 formats with no decimal places, so the text is a whole number followed by
                   // a percent sign.
                   item.ProgressText = item.ProgressValue.ToString("F0") + "%";
               }, () =>
               {
                   // 全部下载完成
                   CloseWindow?.Invoke();
               }, _tokenSource.Token);
        }

        private void DoCancel(object obj)
        {
            // Cancel only closes the window. The view's Closed handler then calls CancelDownload,
            // which is how a running download gets cancelled.
            CloseWindow?.Invoke();
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        public void CancelDownload()
        {
            // Returning when cancellation was already requested makes repeated calls, such as a
            // second close, do nothing.
            if (_tokenSource == null || _tokenSource.IsCancellationRequested)
                return;
            _tokenSource.Cancel();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Disposed after base.Dispose(). CancelDownload must not run after this, since Cancel
            // on a disposed CancellationTokenSource throws ObjectDisposedException.
            _tokenSource.Dispose();
        }
    }
}
