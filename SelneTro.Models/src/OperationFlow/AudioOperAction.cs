/*
 * Names the audio edits, such as trim, delete and move, that an audio operation can carry.
 */
namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Audio operations.
    /// </summary>
    public enum AudioOperAction
    {
        Trim,
        Delete,
        Arch,
        Shrink,
        DeleteMedia,
        TrimMedia,
        Move,
    }
}
