/*
 * Returns the system's horizontal DPI as a multiple of 96; for example, 144 DPI gives 1.5.
 */
namespace SelneTro.TemplateModulePT.Helper
{
    using SelneTro.Common.Utls;

    internal class DPIHelper
    {
        public static double GetDPIRatio()
        {
            ScreenUtil.GetSystemDPI(out var dpix, out var dpiy);

            return dpix / 96d;
        }
    }
}
