/*
 * The code-behind resolves the logger and file service from the application's services after
 * InitializeComponent and sets a new TextTemplateSelectVM as the DataContext. The view model loads
 * its templates in its constructor, so the list is ready as soon as the view is created.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit.TextTemplate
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
            m_logger = Application.Current.GetService<ILog>();
            m_fileOpration = Application.Current.GetService<IFileOpration>();
            this.DataContext = new TextTemplateSelectVM(m_logger,m_fileOpration);
        }
    }
}
