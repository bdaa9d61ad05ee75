using System.Collections.Generic;

namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Elements the preview edit shows at a frame.
    /// </summary>
    public class PreviewEditEntity
    {
        public List<PreviewEditItemEntity> EditItems { get; set; } = new List<PreviewEditItemEntity>();
        public int Frame { get; set; }
        public List<PreviewEditItemEntity> SelectionItemList { get; set; } = new List<PreviewEditItemEntity>();
        public bool ReloadEdit { get; set; }
        public bool Screenshot { get; set; }
        public bool ShowEditView { get; set; }
    }
}
