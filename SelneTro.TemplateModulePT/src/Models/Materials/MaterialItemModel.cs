/*
 * Wraps one MaterialModel for a material list. Name, ID and duration are read straight from the
 * model, while the thumbnail, selection and import-button flags are bindable values that the view
 * can change.
 */
using System.Windows.Media;
using SelneTro.Models;
using SelneTro.MVVM;

namespace SelneTro.TemplateModulePT.Models.Materials
{
    /// <summary>
    /// 素材Item
    /// </summary>
    public class MaterialItemModel: ViewModelBase
    {
        public MaterialModel Material { get; private set; }

        /// <summary>
        /// Name, Id and Duration read the wrapped model on each get and give null while it is null.
        /// </summary>
        public string Name => Material?.DisplayName;

        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                SetProperty(ref _imageSource, value);
            }
        }

        /// <summary>
        /// True for both background-music and effect-music types. IsVideo is narrower: it needs a
        /// local material whose category is Videos.
        /// </summary>
        public bool IsAudio => Material._Type == MaterialType.BgMusic || Material._Type == MaterialType.EffectMusic;

        public bool IsVideo => Material._Type == MaterialType.Local && Material.Category == MediaType.Videos; 

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        private bool _importButton;
        /// <summary>
        /// 导入按钮
        /// </summary>
        public bool ImportButton
        {
            get { return _importButton; }
            set
            {
                SetProperty(ref _importButton, value);
            }
        }

        public string Id => Material?.ID;

        public string Duration => Material?.Duration;

        public MaterialItemModel(MaterialModel material)
        {
            Material = material;
        }
    }
}
