using System.Runtime.InteropServices;
using System.Text;

namespace Sybevo.EVLADEX.GenericReader.PlatformDetection
{
    /// <summary>
    /// Tells the kind of Windows Mobile device from its platform type: a Pocket PC has a touch
    /// screen, a Smartphone has not.
    /// </summary>
    public class PlatformDetection
    {
        private const uint SPI_GETPLATFORMTYPE = 257;

        [DllImport("coredll.dll")]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

        public static bool IsTouchScreen()
        {
            StringBuilder platform = new StringBuilder(200);
            SystemParametersInfo(SPI_GETPLATFORMTYPE, (uint)platform.Capacity, platform, 0);
            return platform.ToString().Equals("PocketPC");
        }
    }
}
