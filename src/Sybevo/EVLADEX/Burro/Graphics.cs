using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Sybevo.EVLADEX.Burro {
/// <summary>
/// MIDP-style drawing over a System.Drawing.Graphics: colours are 0xRRGGBB, strings and images
/// are placed by an anchor, and the clip is kept so it can be read back. Magenta marks the
/// transparent pixels of images (see Image.convertTransparencyToMagenta).
/// </summary>
public class Graphics {

    // Anchors
    public const int HCENTER  = 1;
    public const int VCENTER  = 2;
    public const int LEFT     = 4;
    public const int RIGHT    = 8;
    public const int TOP      = 16;
    public const int BOTTOM   = 32;
    public const int BASELINE = 64;

    private static readonly ImageAttributes transparent = new ImageAttributes();

    static Graphics() {
        transparent.SetColorKey(Color.Magenta, Color.Magenta);
    }

    private System.Drawing.Graphics g;
    private int rgb;
    private Color color = Color.Black;
    private System.Drawing.Font font = SystemFonts.DefaultFont;
    private Rectangle clip;

    public Graphics(System.Drawing.Graphics g, int height) {
        this.g = g;
        setClip(0, 0, (int)g.VisibleClipBounds.Width, height);
    }

    public void setColor(int rgb) {
        this.rgb = rgb & 0xFFFFFF;
        color = Color.FromArgb(255, (this.rgb >> 16) & 0xFF, (this.rgb >> 8) & 0xFF, this.rgb & 0xFF);
    }

    public int getColor() {
        return rgb;
    }

    public void setFont(System.Drawing.Font font) {
        this.font = font;
    }

    public int getFontHeight() {
        return (int)g.MeasureString("W", font).Height;
    }

    public void drawString(string str, int x, int y, int anchor) {
        SizeF size = g.MeasureString(str, font);
        using (Brush b = new SolidBrush(color))
            g.DrawString(str, font, b, alignX(x, (int)size.Width, anchor), alignY(y, (int)size.Height, anchor));
    }

    public void drawImage(Image img, int x, int y, int anchor) {
        Bitmap bmp = img.getImage();
        int w = bmp.Width, h = bmp.Height;
        g.DrawImage(bmp, new Rectangle(alignX(x, w, anchor), alignY(y, h, anchor), w, h),
                    0, 0, w, h, GraphicsUnit.Pixel, transparent);
    }

    public void drawLine(int x1, int y1, int x2, int y2) {
        using (Pen p = new Pen(color))
            g.DrawLine(p, x1, y1, x2, y2);
    }

    public void drawRect(int x, int y, int width, int height) {
        using (Pen p = new Pen(color))
            g.DrawRectangle(p, x, y, width, height);
    }

    public void fillRect(int x, int y, int width, int height) {
        using (Brush b = new SolidBrush(color))
            g.FillRectangle(b, x, y, width, height);
    }

    public void drawRoundRect(int x, int y, int width, int height, int arcWidth, int arcHeight) {
        int aw = Math.Max(1, Math.Min(arcWidth, width)), ah = Math.Max(1, Math.Min(arcHeight, height));
        using (GraphicsPath path = new GraphicsPath())
        using (Pen p = new Pen(color)) {
            path.AddArc(x, y, aw, ah, 180, 90);
            path.AddArc(x + width - aw, y, aw, ah, 270, 90);
            path.AddArc(x + width - aw, y + height - ah, aw, ah, 0, 90);
            path.AddArc(x, y + height - ah, aw, ah, 90, 90);
            path.CloseFigure();
            g.DrawPath(p, path);
        }
    }

    /// <summary>
    /// Angles are in degrees, counter-clockwise from three o'clock.
    /// </summary>
    public void fillArc(int x, int y, int width, int height, int startAngle, int arcAngle) {
        using (Brush b = new SolidBrush(color))
            g.FillPie(b, x, y, width, height, -startAngle, -arcAngle);
    }

    public void setClip(int x, int y, int width, int height) {
        clip = new Rectangle(x, y, width, height);
        g.SetClip(clip);
    }

    /// <summary>
    /// Narrows the clip to its intersection with the given rectangle.
    /// </summary>
    public void clipRect(int x, int y, int width, int height) {
        clip = Rectangle.Intersect(clip, new Rectangle(x, y, width, height));
        g.SetClip(clip);
    }

    public int getClipX() {
        return clip.X;
    }

    public int getClipY() {
        return clip.Y;
    }

    public int getClipWidth() {
        return clip.Width;
    }

    public int getClipHeight() {
        return clip.Height;
    }

    private static int alignX(int x, int width, int anchor) {
        if ((anchor & HCENTER) != 0) return x - width / 2;
        if ((anchor & RIGHT) != 0) return x - width;
        return x;
    }

    private static int alignY(int y, int height, int anchor) {
        if ((anchor & VCENTER) != 0) return y - height / 2;
        if ((anchor & (BOTTOM | BASELINE)) != 0) return y - height;
        return y;
    }
}
}
