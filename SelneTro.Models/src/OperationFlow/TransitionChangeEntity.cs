using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// A transition that changed, and its thumbnail.
    /// </summary>
    public class TransitionChangeEntity
    {
        public TransitionContent TransitionContent { get; set; }
        public string ThumbImage { get; set; }
    }
}
