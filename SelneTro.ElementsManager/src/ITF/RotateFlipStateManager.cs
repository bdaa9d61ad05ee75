namespace SelneTro.ElementsManager.ITF
{
    /// <summary>
    /// Rotate/flip state of the edited element; registered by the back end.
    /// </summary>
    public interface IRotateFlipStateManager
    {
    }

    /// <summary>
    /// Rotate/flip state of the edited element.
    /// </summary>
    public class RotateFlipStateManager : IRotateFlipStateManager
    {
    }
}
