using System;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.MVVM;

namespace SelneTro.MaterialModule
{
    /// <summary>
    /// The material library panel of the main window.
    /// </summary>
    public partial class MaterialMainView : View
    {
        protected override Type VMType => typeof(MaterialVM);

        public MaterialMainView()
        {
            InitializeComponent();
        }
    }
}
