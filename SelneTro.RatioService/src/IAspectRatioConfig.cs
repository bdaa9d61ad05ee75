using SelneTro.Models.Model.RatioModel;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.RatioService
{
    /// <summary>
    /// The aspect ratios a project can have.
    /// </summary>
    public interface IAspectRatioConfig
    {
        /// <summary>
        /// All offered ratios, 16:9 first.
        /// </summary>
        IList<AspectRatioModel> GetAspectRatio();

        /// <summary>
        /// The ratio of a size (1920x1080 gives 16:9); an empty size gives the default one, 16:9.
        /// </summary>
        AspectRatioModel GetAspectRatioModel(Size ratioSize);
    }
}
