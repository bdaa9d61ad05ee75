/*
 * Top-level model of the material panel. Its constructor creates the media and audio tab models,
 * each with a new view and with header and icon strings, and lists them in TabList with media
 * first. CurrentTab holds the chosen tab.
 */
using System.Collections.ObjectModel;
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.Models.Materials;

namespace SelneTro.TemplateModulePT.ViewModels.Materials
{
    public class MaterialMainVm: ViewModelBase
    {
        private ObservableCollection<MaterialTabModel> _tabList;

        public ObservableCollection<MaterialTabModel> TabList
        {
            get { return _tabList; }
            set { SetProperty(ref _tabList, value); }
        }

        private MaterialTabModel _currentTab;
        /// <summary>
        /// Starts null. Each assignment is stored and then handed to OnSelectedTabChange.
        /// </summary>
        public MaterialTabModel CurrentTab
        {
            get { return _currentTab; }
            set
            {
                SetProperty(ref _currentTab, value);
                OnSelectedTabChange(_currentTab);
            }
        }

        private MediaMaterialVm _mediaMaterialVm;

        private AudioMaterialVm _audioMaterialVm;

        public MaterialMainVm()
        {
            InitTable();
        }

        /// <summary>
        /// Assigns the backing field directly, so building the list raises no TabList change. The
        /// two tab references are also kept in their own fields.
        /// </summary>
        private void InitTable()
        {
            _mediaMaterialVm = new MediaMaterialVm("Media", new Views.Materials.MediaMaterialView(), "MediaGeometry");
            _audioMaterialVm = new AudioMaterialVm("Audio", new Views.Materials.AudioMaterialView(), "NavAudioGeometry");
            _tabList = new ObservableCollection<MaterialTabModel>()
            {
                _mediaMaterialVm,
                _audioMaterialVm
            };
        }

        private void OnSelectedTabChange(MaterialTabModel materialTab)
        {
        }
    }
}
