/*
 * Declares an empty internal class with no fields or methods.
 */
namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class MedisFullTrimCommand
    {
    }
}
