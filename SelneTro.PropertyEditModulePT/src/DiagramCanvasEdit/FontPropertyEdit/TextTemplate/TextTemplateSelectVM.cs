/*
 * Builds the list of caption text templates when it is created. It loads every material from
 * Configs/Templates/Text/Caption under the application path using TextLoader, then sorts them by
 * SortIndex. SelectedIndex raises change notification; the list is filled once and its setter does
 * not.
 */
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.MVVM;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit.TextTemplate
{
    public class TextTemplateSelectVM : ViewModelBase
    {
        private List<MaterialModel> itemsInfoList;
        private int selectedIndex;
        private ILog m_logger;
        private IFileOpration m_fileOpration;

        /// <summary>
        /// Filled in the constructor before any binding reads it; its setter raises no change
        /// notification.
        /// </summary>
        public List<MaterialModel> ItemsInfoList
        {
            get { return itemsInfoList; }
            set { itemsInfoList = value; }
        }

        /// <summary>
        /// SetProperty raises the change notification, so bindings follow index changes.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { SetProperty(ref selectedIndex, value); }
        }

        public TextTemplateSelectVM(ILog in_logger,IFileOpration in_fileOpration)
        {
            m_logger = in_logger;
            m_fileOpration = in_fileOpration;
            InitData();
        }

        private void InitData()
        {
            itemsInfoList = new List<MaterialModel>();
            TextLoader loader = new TextLoader(m_logger,m_fileOpration);

            string resourceDir;
            resourceDir = Path.Combine(PathUtils.AppPath, "Configs", "Templates", "Text", "Caption");
            List<MaterialModel> materials = loader.LoadMultipleMaterial(resourceDir).ToList();
            // OrderBy is a stable sort, so templates with equal SortIndex keep the order the
            // loader returned them in.
            IOrderedEnumerable<MaterialModel> orderdMaterials = materials.OrderBy(k => k.SortIndex);
            foreach (var item in orderdMaterials)
            {
                ItemsInfoList.Add(item);
            }
        }
    }
}
