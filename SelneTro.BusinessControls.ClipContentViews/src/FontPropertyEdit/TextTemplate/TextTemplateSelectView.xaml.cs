/*
 * Code-behind that resolves the logger and file service from the application's services and hands
 * them to a new TextTemplateSelectVM set as DataContext, which loads the templates at once.
 */
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using System.Windows.Controls;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit.TextTemplate
{
    /// <summary>
    /// TextTemplateSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class TextTemplateSelectView : UserControl
    {
        private ILog m_logger;
        private IFileOpration m_fileOpration;
        public TextTemplateSelectView()
        {
            InitializeComponent();
            m_logger = DependencyInjection.ApplicationServiceExtensions.GetService<ILog>(System.Windows.Application.Current);
            m_fileOpration = DependencyInjection.ApplicationServiceExtensions.GetService<IFileOpration>((System.Windows.Threading.DispatcherObject)System.Windows.Application.Current);
            // Set after InitializeComponent; the view model's constructor loads the template list
            // synchronously here.
            this.DataContext = new TextTemplateSelectVM(m_logger, m_fileOpration);
        }
    }
}
