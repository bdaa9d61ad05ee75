/*
 * Edits a clip's custom animation as a list of key frames, each with a frame index, left, top,
 * width and height. The list is rebuilt from the clip's property model when the view model is
 * built and on UpdatePropertyValue. Commands add a key at the preview's current frame, delete the
 * selected key, or move the selection to a neighbouring key and seek the preview there. Apply and
 * Reset turn the list back into a property model and pass the old and new values to the video
 * service. Both directions of conversion receive the clip's BeginTime.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    public class VideoCustomAnimationEditVm :
        PropertyEditBaseVm<AddClipContent, ClipCustomAnimationKeyFramePropertyModel>
    {
        /// <summary>
        /// Selected key. It is null when the list is empty or when stepping finds no neighbour.
        /// </summary>
        private VideoCustomAnimationKeyFrameModel _currentKeyFrameModel;
        private ObservableCollection<VideoCustomAnimationKeyFrameModel> _keyFrameModels;

        public VideoCustomAnimationEditVm(ILog logger, AddClipContent editClip)
            : base(logger, editClip)
        {
            TitleKey = "PropertyEdit_Custom_Animation";
            KeyFrameModels = new ObservableCollection<VideoCustomAnimationKeyFrameModel>();
            InitializeData(editClip);
        }

        /// <summary>
        /// Each read creates a new view bound to this view model.
        /// </summary>
        public override object EditContainer => new VideoCustomAnimationEditView {DataContext = this};

        public ObservableCollection<VideoCustomAnimationKeyFrameModel> KeyFrameModels
        {
            get => _keyFrameModels;
            set => SetProperty(ref _keyFrameModels, value);
        }

        public VideoCustomAnimationKeyFrameModel CurrentKeyFrameModel
        {
            get => _currentKeyFrameModel;
            set => SetProperty(ref _currentKeyFrameModel, value);
        }

        /// <summary>
        /// Each read returns a new command object wired to the handlers below.
        /// </summary>
        public ICommand ApplyCmd =>
            new RelayCommand(ApplyCmdHandler, CanApplyCmdHandler);

        public ICommand AddKeyFrameIndexCmd =>
            new RelayCommand(AddKeyFrameIndexCmdHandler, CanAddKeyFrameIndexCmdHandler);

        public ICommand DeleteKeyFrameIndexCmd =>
            new RelayCommand(DeleteKeyFrameIndexCmdHandler, CanDeleteKeyFrameIndexCmdHandler);

        public ICommand PreviousKeyFrameIndexCmd =>
            new RelayCommand(PreviousKeyFrameIndexCmdHandler, CanPreviousKeyFrameIndexCmdHandler);

        public ICommand NextKeyFrameIndexCmd =>
            new RelayCommand(NextKeyFrameIndexCmdHandler, CanNextKeyFrameIndexCmdHandler);

        private bool CanAddKeyFrameIndexCmdHandler()
        {
            var frameIndex = SingletonBase<ServiceFactory>.Instance.PreviewService.GetCurrentFrameIndex();
            // The frame must lie inclusively within the clip. For example, with BeginTime 100 and
            // EndTime 200, frames 100 through 200 pass.
            var canAdd = EditClipContent.BeginTime <= frameIndex && EditClipContent.EndTime >= frameIndex;
            if (!canAdd) return false;
            // The absolute difference is greater than zero only when the indexes differ, so a
            // frame that already holds a key cannot get a second one.
            return KeyFrameModels.All(s => Math.Abs(s.KeyFrameIndex - frameIndex) > 0);
        }

        private bool CanDeleteKeyFrameIndexCmdHandler()
        {
            return CurrentKeyFrameModel != null;
        }

        private bool CanPreviousKeyFrameIndexCmdHandler()
        {
            // Returns false when nothing is selected, even if keys exist.
            return KeyFrameModels.Any(s => CurrentKeyFrameModel != null && s.KeyFrameIndex < CurrentKeyFrameModel.KeyFrameIndex);
        }

        private bool CanNextKeyFrameIndexCmdHandler()
        {
            return KeyFrameModels.Any(s => CurrentKeyFrameModel != null && s.KeyFrameIndex > CurrentKeyFrameModel.KeyFrameIndex);
        }

        private void PreviousKeyFrameIndexCmdHandler()
        {
            // The right side is fully evaluated before the setter runs, so the lambda still
            // compares against the old selection. Example: with keys 10, 20 and 40, and 40
            // selected, the sorted LastOrDefault picks 20.
            CurrentKeyFrameModel =
                KeyFrameModels.OrderBy(s => s.KeyFrameIndex).LastOrDefault(s => s.KeyFrameIndex < CurrentKeyFrameModel.KeyFrameIndex);
            // When no earlier key exists, the selection becomes null and the preview is not moved.
            if (CurrentKeyFrameModel != null)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(CurrentKeyFrameModel.KeyFrameIndex);
            }
        }

        private void NextKeyFrameIndexCmdHandler()
        {
            CurrentKeyFrameModel =
                KeyFrameModels.OrderBy(s => s.KeyFrameIndex).FirstOrDefault(s => s.KeyFrameIndex > CurrentKeyFrameModel.KeyFrameIndex);
            if (CurrentKeyFrameModel != null)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(CurrentKeyFrameModel.KeyFrameIndex);
            }
        }

        private void DeleteKeyFrameIndexCmdHandler()
        {
            if (CurrentKeyFrameModel == null) return;
            // The index is kept before removal, because the neighbour search below runs on the
            // list without the removed key.
            var frameIndex = CurrentKeyFrameModel.KeyFrameIndex;
            KeyFrameModels.Remove(CurrentKeyFrameModel);
            // Prefers the next later key and falls back to the nearest earlier one. For example,
            // deleting 20 from 10, 20 and 40 selects 40, while deleting 40 selects 20. Deleting
            // the only key leaves the selection null.
            CurrentKeyFrameModel =
                KeyFrameModels.OrderBy(s => s.KeyFrameIndex).FirstOrDefault(s => s.KeyFrameIndex > frameIndex) ??
                KeyFrameModels.OrderBy(s => s.KeyFrameIndex).LastOrDefault(s => s.KeyFrameIndex < frameIndex);
            if (CurrentKeyFrameModel != null)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(CurrentKeyFrameModel.KeyFrameIndex);
            }
        }

        private void AddKeyFrameIndexCmdHandler()
        {
            var frameIndex = SingletonBase<ServiceFactory>.Instance.PreviewService.GetCurrentFrameIndex();
            // A new key copies the position and size of the nearest earlier key. With no earlier
            // key it starts at 0,0 with size 100 by 100.
            var previousFrameModel = KeyFrameModels.OrderBy(s => s.KeyFrameIndex).LastOrDefault(s => s.KeyFrameIndex < frameIndex);
            if (previousFrameModel != null)
            {
                // The field is set directly, so no selection change is raised before the key is in
                // the list.
                _currentKeyFrameModel = new VideoCustomAnimationKeyFrameModel()
                {
                    KeyFrameIndex = frameIndex,
                    Left = previousFrameModel.Left,
                    Top = previousFrameModel.Top,
                    Height = previousFrameModel.Height,
                    Width = previousFrameModel.Width,
                };
            }
            else
            {
                _currentKeyFrameModel = new VideoCustomAnimationKeyFrameModel()
                {
                    KeyFrameIndex = frameIndex,
                    Left = 0,
                    Top = 0,
                    Height = 100,
                    Width = 100,
                };
            }

            // The key is appended rather than inserted in order. Code that needs order sorts by
            // KeyFrameIndex itself.
            KeyFrameModels.Add(CurrentKeyFrameModel);
            // Announced once the key is in the list, so a list bound to the selection finds it there.
            OnPropertyChanged(nameof(CurrentKeyFrameModel));
        }

        private bool CanApplyCmdHandler()
        {
            // Apply needs at least one key. Saving an empty list happens only through Reset.
            return KeyFrameModels.Any();
        }

        private void ApplyCmdHandler()
        {
            SaveEditProperties();
        }

        public override void UpdatePropertyValue(object editClip)
        {
            // Any other argument type leaves the list unchanged.
            if (editClip is AddClipContent newClipContent)
            {
                InitializeData(newClipContent);
            }
        }

        private void InitializeData(AddClipContent clipContent)
        {
            // This snapshot is later passed to the video service as the old value.
            OldPropertyValue = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(clipContent);
            // Cleared first, so on UpdatePropertyValue (the panel refreshes every tab after each
            // edit, Apply included) the list holds the clip's keys once.
            KeyFrameModels.Clear();
            foreach (var entity in OldPropertyValue.CustomAnimationKeyFrameEntities)
            {
                var animationKeyFrameModel = VideoCustomAnimationKeyFrameModel.CreateAnimationKeyFrameModel(clipContent.BeginTime,entity);
                KeyFrameModels.Add(animationKeyFrameModel);
            }

            // Selects the lowest-index key, or null for a clip with no keys.
            CurrentKeyFrameModel = KeyFrameModels.OrderBy(s => s.KeyFrameIndex).FirstOrDefault();

        }

        protected override void SaveEditProperties()
        {
            NewPropertyValue =
                ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(EditClipContent);
            // The model is built from the clip, then its key list is replaced with the edited
            // keys, added in list order rather than sorted order.
            NewPropertyValue.CustomAnimationKeyFrameEntities.Clear();
            foreach (var vm in KeyFrameModels)
            {
                var customAnimationKeyFrameEntity = vm.ConvertToCustomAnimationKeyFrameEntity(EditClipContent.BeginTime);
                NewPropertyValue.CustomAnimationKeyFrameEntities.Add(customAnimationKeyFrameEntity);
            }

            // Old and new values go to the video service together. OldPropertyValue is refreshed
            // only by InitializeData.
            SingletonBase<ServiceFactory>.Instance.VideoService.SetCustomAnimationKeyFrameProperties(EditClipContent, OldPropertyValue, NewPropertyValue);
        }

        protected override bool CanResetCmdHandler()
        {
            // Reset is offered only when there are keys to remove.
            return KeyFrameModels.Any();
        }

        protected override void ResetCmdHandler()
        {
            KeyFrameModels.Clear();
            // Saves at once, so the clip is left with no custom animation keys.
            SaveEditProperties();
        }
    }
}
