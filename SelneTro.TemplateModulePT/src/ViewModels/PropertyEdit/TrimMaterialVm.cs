/*
 * View model for the trim dialog of a single clip. It holds the dialog window, the clip and the
 * preview port, and exposes OK and Close commands. PreviewMaterial sends the clip's raw model to
 * the preview service for the port, named by its enum text, and then sets that port's total frame
 * to 0. OK sets DialogResult to true before closing, so the caller can tell it apart from Close;
 * both commands close and then dispose the view.
 */
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.Communication;
using SelneTro.LogFactory.ITF;
using SelneTro.MVVM;
using SelneTro.Models.Base;
using SelneTro.Models.Model.EnumType;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.TemplateModulePT.Models;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.Views.PropertyEdit;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.TemplateModulePT.Models.PropertyEdit;

namespace SelneTro.TemplateModulePT.ViewModels.PropertyEdit
{
    public class TrimMaterialVm : ViewModelBase
    {
        private TrimMaterialView _view;
        private EPort _ePort;
        private ClipContentModel _clipContent;
        private ICommand _closeButtonCommand;
        public ICommand CloseButtonCommand
        {
            get => _closeButtonCommand;
            set => SetProperty(ref _closeButtonCommand, value);
        }
        private ICommand _okButtonCommand;
        public ICommand OkButtonCommand
        {
            get => _okButtonCommand;
            set => SetProperty(ref _okButtonCommand, value);
        }

        public ClipContentModel ClipContent => _clipContent;

        public TrimMaterialVm(TrimMaterialView view, ClipContentModel clipContent, EPort ePort)
        {
            _view = view;
            _clipContent = clipContent;
            _ePort = ePort;
            InitCommand();
        }

        private void InitCommand()
        {
            CloseButtonCommand = new CommandBase(DoCloseButtonCommand);
            OkButtonCommand = new CommandBase(DoOkButtonCommand);
        }

        public void PreviewMaterial()
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.PreviewMaterial(_ePort.ToString(), _clipContent.RawModel);
            SingletonBase<ServiceFactory>.Instance.PreviewService.UpdateTotalFrame(_ePort.ToString(), 0);
        }

        private void DoOkButtonCommand(object obj)
        {
            if (_view != null)
            {
                // Set before Close so the value is in place when the dialog returns to its caller.
                _view.DialogResult = true;
            }

            _view?.Close();
            _view?.Dispose();
        }

        private void DoCloseButtonCommand(object obj)
        {
            // DialogResult is not set here.
            _view?.Close();
            _view?.Dispose();
        }
    }
}
