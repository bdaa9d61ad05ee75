/*
 * Lists the operations a licence limit check can be asked about. Members take implicit values from
 * 0 in the order they are declared, so inserting or reordering one changes the number of every
 * member after it.
 */
namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Operations a licence limit checks.
    /// </summary>
    public enum LimitUpgradeAction
    {
        Trim,
        Move,
        EnterLicense,
        None,
        Execute,
        Relational,
        TimePositionAndContent,
        Media,
        Split,
        ResetSeekTime,
        MoveEffect,
        AudioMove,
        TrimEnd,
        TrackMotionMove,
        TrackMotionTrim,
        AudioSpeed,
        AudioTrim,
        OP_Move,
        OP_Edit,
        OperText,
        OperTextRight,
        RestoreProject,
    }
}
