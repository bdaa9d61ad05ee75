namespace SelneTro.Models.Model.PropertyEditModel.ClipAnimation
{
    /// <summary>
    /// Animation properties of a clip.
    /// </summary>
    public class ClipAnimationPropertiesModel
    {

    }
}
