// Stand-in for the Compact Framework's SystemSettings: the screen's rotation, read from the shape
// of this machine's primary screen. A phone turned on its side to landscape reports Angle270.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0 = 0,
        Angle90 = 90,
        Angle180 = 180,
        Angle270 = 270
    }

    public class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation
        {
            get
            {
                Rectangle bounds = Screen.PrimaryScreen.Bounds;
                return bounds.Width > bounds.Height ? ScreenOrientation.Angle270 : ScreenOrientation.Angle0;
            }
        }
    }
}
