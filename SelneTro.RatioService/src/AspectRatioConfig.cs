using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.RatioService
{
    /// <summary>
    /// The offered project ratios.
    /// </summary>
    internal class AspectRatioConfig : IAspectRatioConfig
    {
        #region Fields
        private static readonly int[][] _ratios = { new[] { 16, 9 }, new[] { 9, 16 }, new[] { 4, 3 }, new[] { 3, 4 }, new[] { 1, 1 }, new[] { 21, 9 } };
        private readonly ILog _logger;
        #endregion

        #region Constructor
        public AspectRatioConfig(ILog logger)
        {
            _logger = logger;
        }
        #endregion

        #region IAspectRatioConfig
        public IList<AspectRatioModel> GetAspectRatio()
        {
            return _ratios.Select(r => Create(r[0], r[1])).ToList();
        }

        public AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            if (ratioSize.IsEmpty)
            {
                return Create(_ratios[0][0], _ratios[0][1]);
            }
            var x = (int)Math.Round(ratioSize.Width);
            var y = (int)Math.Round(ratioSize.Height);
            if (x <= 0 || y <= 0)
            {
                _logger?.Log(LogType.Warn, $"GetAspectRatioModel: invalid size {ratioSize}");
                return null;
            }
            var known = _ratios.FirstOrDefault(r => (long)r[0] * y == (long)r[1] * x);
            if (known != null)
            {
                return Create(known[0], known[1]);
            }
            var gcd = Gcd(x, y);
            return Create(x / gcd, y / gcd);
        }
        #endregion

        /// <summary>
        /// The ratio with its output resolution, the ratio fitted into <see cref="ResolutionConverter.OutputArea"/>.
        /// </summary>
        private static AspectRatioModel Create(int x, int y)
        {
            var resolution = new ResolutionConverter().ConvertResolution(ResolutionConverter.OutputArea, new Size(x, y));
            return new AspectRatioModel { RatioX = x, RatioY = y, Name = $"{x}:{y}", ResolutionWidth = (int)resolution.Width, ResolutionHeight = (int)resolution.Height };
        }

        private static int Gcd(int a, int b)
        {
            return b == 0 ? a : Gcd(b, a % b);
        }
    }
}
