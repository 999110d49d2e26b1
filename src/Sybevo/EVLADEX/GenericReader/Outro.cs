/*
 * Paints a closing screen with two text lines, one or two logo images and the Outro-URL app
 * property, then quits the application. The constructor picks the images and loadHeight from the
 * canvas size and starts a timer. draw lays everything out from those fields. timerExpired or
 * doPause calls quit, and key and pointer input do nothing.
 */
using System;
using Sybevo.EVLADEX.Burro;

using System.Drawing;
using Image = Sybevo.EVLADEX.Burro.Image;
using Graphics = Sybevo.EVLADEX.Burro.Graphics;
namespace Sybevo.EVLADEX.GenericReader
{
    public class Outro : Screen
    {
        private String OutroUrl;
        private Image SYBEVO0 = null;
        private Image SYBEVO1 = null;
        private System.Drawing.Font OutroFont;
        private int loadHeight;
        /// <summary>
        /// Each image is checked before disposal because both stay null after a failed load; the
        /// font always exists once the constructor has finished.
        /// </summary>
        public override void Dispose()
        {
            if (SYBEVO0 != null)
                SYBEVO0.Dispose();
            if (SYBEVO1 != null)
                SYBEVO1.Dispose();
            OutroFont.Dispose();
        }
        public Outro(GenericReaderCanvas canvas)
            : base(canvas)
        {
            // When Outro-URL is missing, quit is called but construction still continues; draw
            // then paints nothing because it tests OutroUrl first.
            OutroUrl = getMidlet().getAppProperty("Outro-URL");
            if (OutroUrl == null)
            {
                getMidlet().quit();
            }

            try
            {
                // Width above 450 takes the huge pair with loadHeight 30, and 176 to 450 the big
                // pair with 10. Narrower canvases take the small pair with 7, except that a height
                // under 100 swaps in the tiny first image.
                if (getCanvasWidth() > 450)
                {
                    this.loadHeight = 30;
                    SYBEVO0 = Image.createImage("sybevo0_huge");
                    SYBEVO1 = Image.createImage("sybevo1_huge");
                }
                else if (getCanvasWidth() >= 176)
                {
                    this.loadHeight = 10;
                    SYBEVO0 = Image.createImage("sybevo0_big");
                    SYBEVO1 = Image.createImage("sybevo1_big");
                }
                else
                {
                    this.loadHeight = 7;
                    if (getCanvasHeight() < 100)
                        SYBEVO0 = Image.createImage("sybevo0_tiny");
                    else
                        SYBEVO0 = Image.createImage("sybevo0_small");
                    SYBEVO1 = Image.createImage("sybevo1_small");
                }
            }
            catch (Exception)
            {
                // A failed image load drops both images so draw shows only the text, since it
                // checks SYBEVO0 before drawing any logo.
                if (SYBEVO0 != null)
                {
                    SYBEVO0.Dispose();
                    SYBEVO0 = null;
                }
                if (SYBEVO1 != null)
                {
                    SYBEVO1.Dispose();
                    SYBEVO1 = null;
                }
                GC.Collect();
            }
            
            OutroFont = new Font("Arial", 12f, FontStyle.Regular);
            startTimer(3000);
            getMidlet().resumeThread(0);
            _canvas.resetMenuLabels(null, null);
        }
        public override void exit()
        {
        }

        public override void draw(Graphics g)
        {
            if (OutroUrl != null)
            {
                int y = 2;
                g.setColor(0);
                g.fillRect(0, 0, base.getCanvasWidth(), base.getCanvasHeight());
                g.setColor(16777215);
                g.setFont(OutroFont);
                // The anchor centers the text horizontally at the top edge of the given point.
                g.drawString("(c) 2008 Sample", base.getCanvasWidth() >> 1, y, Graphics.TOP | Graphics.HCENTER);
                y += g.getFontHeight() + 1;
                g.drawString("Studios Ltd.", base.getCanvasWidth() >> 1, y, Graphics.TOP | Graphics.HCENTER);
                y += g.getFontHeight() + 1;
                // middleHeight is the band between the second text line and the URL line. Example:
                // height 320 and font height 14 give y = 2 + 15 + 15 = 32 and middleHeight = 320 -
                // 32 - 14 - 3 = 271.
                int middleHeight = base.getCanvasHeight() - y - g.getFontHeight() - 3;
                if (SYBEVO0 != null)
                {
                    // If the band is shorter than both image heights less loadHeight, only the
                    // first image is drawn, right under the text. With heights 100 and 40 and
                    // loadHeight 10 the limit is 130, so a band of 271 uses the stacked layout.
                    if (middleHeight < SYBEVO0.getHeight() + SYBEVO1.getHeight() - this.loadHeight)
                    {
                        g.drawImage(SYBEVO0, base.getCanvasWidth() >> 1, y, Graphics.TOP | Graphics.HCENTER);
                    }
                    else
                    {
                        // The pair is centered on the band's middle, and the second image starts
                        // where the first ends. With y 32, band 271 and heights 100 and 40, the
                        // tops are 167 - 70 = 97 and 97 + 100 = 197.
                        g.drawImage(SYBEVO0, base.getCanvasWidth() >> 1,
                            y + (middleHeight >> 1) - ((SYBEVO0.getHeight() >> 1) + (SYBEVO1.getHeight() >> 1)),
                            Graphics.TOP | Graphics.HCENTER);

                        // The clip shows only the top h1 - loadHeight rows of the second image (30
                        // rows from 197 in the example). It is then reset to the whole canvas so
                        // the URL is not cut.
                        g.setClip(0, y + (middleHeight >> 1) + (SYBEVO0.getHeight() >> 1) - (SYBEVO1.getHeight() >> 1),
                                getCanvasWidth(), SYBEVO1.getHeight() - this.loadHeight);

                        g.drawImage(SYBEVO1, base.getCanvasWidth() >> 1,
                                y + (middleHeight >> 1) + (SYBEVO0.getHeight() >> 1) - (SYBEVO1.getHeight() >> 1),
                                Graphics.TOP | Graphics.HCENTER);

                        g.setClip(0, 0, getCanvasWidth(), getCanvasHeight());

                    }
                }
                // The anchor centers the URL horizontally with its bottom on the given y, 2 pixels
                // above the canvas bottom.
                g.drawString(OutroUrl, base.getCanvasWidth() >> 1, base.getCanvasHeight() - 2, Graphics.BOTTOM | Graphics.HCENTER);
            }
        }

        public override void keyPressed(int keyCode, int gameAction)
        {
        }

        public override void pointerPressed(int x, int y)
        {
        }

        public override void timerExpired()
        {
            getMidlet().quit();
        }

        protected override void doPause()
        {
            getMidlet().quit();
        }

        protected override void doResume()
        {
        }

        public void tick()
        {
        }
    }
}

namespace Sybevo.EVLADEX.GenericReader
{
    /// <summary>
    /// A stateless Component whose keyPressed always returns null.
    /// </summary>
    class DummyClass : Component
    {
        public DummyClass() { }

        public override Request  keyPressed(int gameAction, int key)
        {
            return null;
        }
    }
}
