/*
 * Edits the custom-animation keyframes of an image clip, each key carrying a frame index plus
 * Left, Top, Width and Height. InitializeData loads the clip's stored keyframe entities into
 * KeyFrameModels and selects the earliest key. The add, delete, previous and next commands change
 * that list and move CurrentKeyFrameModel, seeking the preview to the selected key's frame. Apply
 * and reset go through SaveEditProperties, which rebuilds the entity list from KeyFrameModels and
 * passes old and new values to the image service. Each command property returns a new RelayCommand
 * on every read.
 */
using System;
using SelneTro.Common.Base;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Base;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.KeyFrameModel;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.MVVM;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
using SelneTro.Translation;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    public class ImageCustomAnimationEditVm : PropertyEditBaseVm<AddClipContent, ClipCustomAnimationKeyFramePropertyModel>
    {
        /// <summary>
        /// The selected key. AddKeyFrameIndexCmdHandler writes this field directly rather than
        /// through the property, so its change notice is raised by hand.
        /// </summary>
        private ImageCustomAnimationKeyFrameModel _currentKeyFrameModel;
        private ObservableCollection<ImageCustomAnimationKeyFrameModel> _keyFrameModels;

        public ImageCustomAnimationEditVm(ILog logger, AddClipContent editClip) : base(logger, editClip)
        {
            TitleKey = "PropertyEdit_Custom_Animation";
            // Must exist before InitializeData runs, because InitializeData clears and refills it
            // rather than creating it.
            KeyFrameModels = new ObservableCollection<ImageCustomAnimationKeyFrameModel>();
            InitializeData(editClip);
        }

        public override object EditContainer
        {
            get
            {
                // A new view is built on every read, bound to this view model.
                return new ImageCustomAnimationEditView() { DataContext = this };
            }
        }

        public ObservableCollection<ImageCustomAnimationKeyFrameModel> KeyFrameModels
        {
            get { return _keyFrameModels; }
            set { SetProperty(ref _keyFrameModels, value); }
        }
        
        public ImageCustomAnimationKeyFrameModel CurrentKeyFrameModel
        {
            get { return _currentKeyFrameModel; }
            set { SetProperty(ref _currentKeyFrameModel, value); }
        }

        public ICommand ApplyCmd
        {
            get
            {
                return new RelayCommand(ApplyCmdHandler, CanApplyCmdHandler);
            }
        }

        public ICommand AddKeyFrameIndexCmd
        {
            get
            {
                return new RelayCommand(AddKeyFrameIndexCmdHandler, CanAddKeyFrameIndexCmdHandler);
            }
        }

        public ICommand DeleteKeyFrameIndexCmd
        {
            get
            {
                return new RelayCommand(DeleteKeyFrameIndexCmdHandler, CanDeleteKeyFrameIndexCmdHandler);
            }
        }

        public ICommand PreviousKeyFrameIndexCmd
        {
            get
            {
                return new RelayCommand(PreviousKeyFrameIndexCmdHandler, CanPreviousKeyFrameIndexCmdHandler);
            }
        }

        public ICommand NextKeyFrameIndexCmd
        {
            get
            {
                return new RelayCommand(NextKeyFrameIndexCmdHandler, CanNextKeyFrameIndexCmdHandler);
            }
        }

        private bool CanAddKeyFrameIndexCmdHandler()
        {
            var frameIndex = SingletonBase<ServiceFactory>.Instance.PreviewService.GetCurrentFrameIndex();

            // The preview frame must lie within the clip, both ends inclusive; for a clip spanning
            // 100 to 200, frame 250 disables adding.
            var canAddKeyFrameIndex = EditClipContent.BeginTime <= frameIndex && EditClipContent.EndTime >= frameIndex;

            if (!canAddKeyFrameIndex)
            {
                return false;
            }

            // Adding is also refused when any key's KeyFrameIndex equals the current frame, so no
            // frame gets two keys; an empty list passes.
            return KeyFrameModels.All(s => Math.Abs(s.KeyFrameIndex - frameIndex) > 0d);
        }

        private bool CanDeleteKeyFrameIndexCmdHandler()
        {
            return CurrentKeyFrameModel != null;
        }

        private bool CanPreviousKeyFrameIndexCmdHandler()
        {
            // False with no selection, because the null check sits inside the lambda, and also
            // false on an empty list.
            return KeyFrameModels.Any(s => CurrentKeyFrameModel != null && s.KeyFrameIndex < CurrentKeyFrameModel.KeyFrameIndex);
        }

        private bool CanNextKeyFrameIndexCmdHandler()
        {
            return KeyFrameModels.Any(s => CurrentKeyFrameModel != null && s.KeyFrameIndex > CurrentKeyFrameModel.KeyFrameIndex);
        }

        private void PreviousKeyFrameIndexCmdHandler()
        {
            // Sorting ascending and taking the last key below the current one gives the nearest
            // earlier key; with keys 10, 30 and 50 and 30 selected, 10 is chosen. The lambda reads
            // the old selection before the new value is assigned.
            CurrentKeyFrameModel =
                KeyFrameModels.OrderBy(s => s.KeyFrameIndex).LastOrDefault(s =>
                    s.KeyFrameIndex < CurrentKeyFrameModel.KeyFrameIndex);
            if (CurrentKeyFrameModel != null)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(CurrentKeyFrameModel.KeyFrameIndex);
            }
        }

        private void NextKeyFrameIndexCmdHandler()
        {
            // Picks the nearest later key; with keys 10, 30 and 50 and 30 selected, 50 is chosen.
            CurrentKeyFrameModel =
                KeyFrameModels.OrderBy(s => s.KeyFrameIndex).FirstOrDefault(s =>
                    s.KeyFrameIndex > CurrentKeyFrameModel.KeyFrameIndex);

            if (CurrentKeyFrameModel != null)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(CurrentKeyFrameModel.KeyFrameIndex);
            }
        }

        private void DeleteKeyFrameIndexCmdHandler()
        {
            if (CurrentKeyFrameModel == null)
            {
                return;
            }

            // Kept before removal so the neighbours of the deleted key can still be found.
            var frameIndex = CurrentKeyFrameModel.KeyFrameIndex;
            KeyFrameModels.Remove(CurrentKeyFrameModel);

            // Selection moves to the next later key, else to the nearest earlier one; with keys
            // 10, 30 and 50, deleting 50 selects 30. Deleting the only key leaves no selection and
            // no seek.
            var nextCurrentIndex = KeyFrameModels.OrderBy(s => s.KeyFrameIndex)
                .FirstOrDefault(s => s.KeyFrameIndex > frameIndex);

            if (nextCurrentIndex == null)
            {
                nextCurrentIndex = KeyFrameModels.OrderBy(s => s.KeyFrameIndex)
                    .LastOrDefault(s => s.KeyFrameIndex < frameIndex);
            }

            CurrentKeyFrameModel = nextCurrentIndex;

            if (CurrentKeyFrameModel != null)
            {
                SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(CurrentKeyFrameModel.KeyFrameIndex);
            }
        }

        private void AddKeyFrameIndexCmdHandler()
        {
            var frameIndex = SingletonBase<ServiceFactory>.Instance.PreviewService.GetCurrentFrameIndex();

            // A new key copies the geometry of the nearest earlier key; with no earlier key it
            // starts at Left 0, Top 0, size 100 by 100.
            var previousKeyFrameModel = KeyFrameModels.OrderBy(s => s.KeyFrameIndex).LastOrDefault(s => s.KeyFrameIndex < frameIndex);

            if (previousKeyFrameModel != null)
            {
                _currentKeyFrameModel = new ImageCustomAnimationKeyFrameModel()
                {
                    KeyFrameIndex = frameIndex,
                    Left = previousKeyFrameModel.Left,
                    Top = previousKeyFrameModel.Top,
                    Height = previousKeyFrameModel.Height,
                    Width = previousKeyFrameModel.Width
                };
            }
            else
            {
                _currentKeyFrameModel = new ImageCustomAnimationKeyFrameModel()
                {
                    KeyFrameIndex = frameIndex,
                    Left = 0,
                    Top = 0,
                    Height = 100,
                    Width = 100
                };
            }

            KeyFrameModels.Add(CurrentKeyFrameModel);
            // Announced once the key is in the list, so a list bound to the selection finds it there.
            OnPropertyChanged(nameof(CurrentKeyFrameModel));
        }

        private bool CanApplyCmdHandler()
        {
            // Apply needs at least one key.
            return KeyFrameModels.Any();
        }

        private void ApplyCmdHandler()
        {
            SaveEditProperties();
        }

        public override void UpdatePropertyValue(object editClip)
        {
            // A null argument or one that is not an AddClipContent is ignored, leaving the current
            // list as it is.
            var imageClipContent = editClip as AddClipContent;
            if (imageClipContent != null)
            {
                InitializeData(imageClipContent);
            }
        }

        private void InitializeData(AddClipContent clipContent)
        {
            // This snapshot of the clip's properties is later handed to the image service as the
            // old value.
            OldPropertyValue = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(clipContent);

            // Stored keyframes are turned into models relative to the clip's BeginTime; the list
            // is cleared first, so a refresh after an edit holds the clip's keys once.
            KeyFrameModels.Clear();
            foreach (var oldCustomAnimationKeyFrameEntity in OldPropertyValue.CustomAnimationKeyFrameEntities)
            {
                var keyFrameModel = ImageCustomAnimationKeyFrameModel.CreateAnimationKeyFrameModel(
                    clipContent.BeginTime, oldCustomAnimationKeyFrameEntity);

                KeyFrameModels.Add(keyFrameModel);
            }

            // The earliest key is selected, or null when the clip has no keys.
            CurrentKeyFrameModel = KeyFrameModels.OrderBy(s => s.KeyFrameIndex).FirstOrDefault();
        }

        protected override void SaveEditProperties()
        {
            // The new value starts from the clip's current property model, then its keyframe
            // entities are replaced. Keys are converted against BeginTime in list order, not
            // sorted by frame.
            NewPropertyValue = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(
                    EditClipContent);

            NewPropertyValue.CustomAnimationKeyFrameEntities.Clear();

            foreach (var keyFrameModel in KeyFrameModels)
            {
                var customAnimationKeyFrameEntity =
                    keyFrameModel.ConvertToCustomAnimationKeyFrameEntity(EditClipContent.BeginTime);

                NewPropertyValue.CustomAnimationKeyFrameEntities.Add(customAnimationKeyFrameEntity);
            }

            // The clip, the snapshot taken at load and the rebuilt value go to the image service
            // together.
            SingletonBase<ServiceFactory>.Instance.ImageService.SetCustomAnimationKeyFrameProperties(
                EditClipContent, OldPropertyValue, NewPropertyValue);
        }

        protected override bool CanResetCmdHandler()
        {
            // Reset is offered only while keys exist.
            return KeyFrameModels.Any();
        }

        protected override void ResetCmdHandler()
        {
            // Clearing the list and then saving writes an empty keyframe set to the clip.
            KeyFrameModels.Clear();
            SaveEditProperties();
        }
    }
}
