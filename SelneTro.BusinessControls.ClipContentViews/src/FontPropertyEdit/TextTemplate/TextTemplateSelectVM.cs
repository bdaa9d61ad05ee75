/*
 * Loads the caption text templates from the application's Configs/Templates/Text/Caption folder
 * once, at construction. It exposes them in ascending SortIndex order, together with a selected
 * index that notifies bindings.
 */
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.MVVM;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit.TextTemplate
{
    public class TextTemplateSelectVM : ViewModelBase
    {
        /// <summary>
        /// 素材集合
        /// </summary>
        private List<MaterialModel> itemsInfoList;
        /// <summary>
        /// The setter raises no change notification; the list is filled in the constructor, before
        /// any binding reads it.
        /// </summary>
        public List<MaterialModel> ItemsInfoList
        {
            get => itemsInfoList;
            set => itemsInfoList = value;
        }

        /// <summary>
        /// 选中的素材Index
        /// </summary>
        private int selectedIndex;
        public int SelectedIndex
        { 
            get => selectedIndex; 
            // Goes through SetProperty so bindings are notified of a new selection.
            set => SetProperty(ref this.selectedIndex, value, nameof(this.SelectedIndex)); 
        }

        private ILog m_logger;
        private IFileOpration m_fileOpration;
        public TextTemplateSelectVM(ILog in_logger, IFileOpration in_fileOpration)
        {
            this.m_logger = in_logger;
            this.m_fileOpration = in_fileOpration;
            InitData();
        }
        private void InitData()
        {
            this.itemsInfoList = new List<MaterialModel>();
            TextLoader textLoader = new TextLoader(this.m_logger,this.m_fileOpration);
            var path = System.IO.Path.Combine(PathUtils.AppPath, "Configs", "Templates", "Text", "Caption");
            List<MaterialModel> materialInfos = textLoader.LoadMultipleMaterial(path).ToList();
            // OrderBy is stable, so templates sharing a SortIndex keep the order the loader
            // returned.
            var infos = from each in materialInfos orderby each.SortIndex select each;
            foreach (var each in infos)
            {
                this.ItemsInfoList.Add(each);
            }
        }
    }
}
