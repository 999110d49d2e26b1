using System;
using System.Windows.Forms;

namespace com.sybevo.browsercommons
{
    /// <summary>
    /// A form that does not take the whole screen: it keeps its own size and, unless centered is
    /// turned off, centres itself on the screen whenever it is shown or resized.
    /// </summary>
    public class NonFullscreenForm : Form
    {
        protected bool centered = true;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            center();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            center();
        }

        private void center()
        {
            if (centered)
            {
                System.Drawing.Rectangle area = Screen.PrimaryScreen.WorkingArea;
                Location = new System.Drawing.Point((area.Width - Width) / 2, (area.Height - Height) / 2);
            }
        }
    }
}
