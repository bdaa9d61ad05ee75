using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    /// <summary>
    /// Clip helpers of the html editor.
    /// </summary>
    internal static class ContentBaseExtensions
    {
        /// <summary>
        /// Level of the clip's track ("Track3" is 3); the editor stacks objects by it.
        /// </summary>
        public static int GetTrackID(this ContentBase content)
        {
            return content.TrackID.GetTrackID();
        }
    }
}
