// Stand-in for the Windows Mobile SDK's CameraCaptureDialog: the phone's camera. Taking a still
// picture writes a JPEG to InitialDirectory/DefaultFileName, made from the image file camera.jpg
// beside the program when there is one, else a plainly drawn picture showing the time it was taken.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    public enum CameraCaptureMode
    {
        Still
    }

    public class CameraCaptureDialog : System.ComponentModel.Component
    {
        public Control Owner { get; set; }
        public string InitialDirectory { get; set; }
        public string DefaultFileName { get; set; }
        public string Title { get; set; }
        public CameraCaptureMode Mode { get; set; }

        public DialogResult ShowDialog()
        {
            string target = Path.Combine(InitialDirectory, DefaultFileName);
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "camera.jpg");
            Bitmap picture = File.Exists(source) ? new Bitmap(source) : drawPicture();
            try
            {
                picture.Save(target, ImageFormat.Jpeg);
            }
            finally
            {
                picture.Dispose();
            }
            Console.WriteLine("Camera: picture taken to " + target);
            return DialogResult.OK;
        }

        private Bitmap drawPicture()
        {
            Bitmap picture = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(picture))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14))
            {
                g.Clear(Color.SkyBlue);
                g.FillRectangle(Brushes.ForestGreen, 0, 160, 320, 80);
                g.FillEllipse(Brushes.Gold, 240, 20, 50, 50);
                g.DrawString(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), font, Brushes.White, 10, 200);
            }
            return picture;
        }
    }
}
