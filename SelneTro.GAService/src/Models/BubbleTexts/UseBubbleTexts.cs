/*
 * Carries the title of a used bubble text as a fixed event payload.
 */
namespace SelneTro.GAService.Models.BubbleTexts
{
    /// <summary>Analytics event UseBubbleTexts.</summary>
    public class UseBubbleTexts
    {
        public UseBubbleTexts(string title) { Title = title; }

        public string Title { get; }
    }
}
