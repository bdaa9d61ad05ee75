using System.Collections.Generic;

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Elements the preview edit shows at a frame.
    /// </summary>
    public class PreviewEditEntity
    {
        public List<PreviewEditItemEntity> EditItems { get; set; }
        public int Frame { get; set; }
        public List<PreviewEditItemEntity> SelectionItemList { get; set; }
        public bool ReloadEdit { get; set; }
        public bool Screenshot { get; set; }
        public bool ShowEditView { get; set; }
    }
}
