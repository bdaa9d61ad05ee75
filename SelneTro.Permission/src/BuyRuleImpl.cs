namespace SelneTro.Permission
{
    /// <summary>
    /// The free edition exports and edits timelines of up to five minutes (at 25 frames a second).
    /// </summary>
    public class BuyRuleImpl : IBuyRule
    {
        /// <summary>Longest free timeline in frames.</summary>
        private const long FreeTotalFrame = 5 * 60 * 25;

        public bool LimitTotalTimeRule(long totalFrame)
        {
            return totalFrame > FreeTotalFrame;
        }
    }
}
