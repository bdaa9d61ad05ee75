/*
 * Code-behind for the main material view; it declares MaterialMainVm as its view model type
 * through the VMType override.
 */
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.ViewModels.Materials;
using System;

namespace SelneTro.TemplateModulePT.Views.Materials
{
    public partial class MaterialMainView : View
    {
        protected override Type VMType => typeof(MaterialMainVm);

        public MaterialMainView()
        {
            InitializeComponent();
        }
    }
}
