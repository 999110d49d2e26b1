using System;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
	
	public class SybeVoSplash:Screen
	{
		public override void  Dispose()
		{
			if (SYBEVO0 != null)
				SYBEVO0.Dispose();
			
			if (SYBEVO1 != null)
				SYBEVO1.Dispose();
		}
		
		public SybeVoSplash(GenericReaderCanvas canvas):base(canvas)
		{
			//Create the images
			try
			{
				// Image sizes are picked by canvas width: over 450 huge, 176 to 450 big, under
				// that small, or tiny when the height is also under 100.
				if (getCanvasWidth() > 450)
				{
					loadHeight = 30;
					SYBEVO0 = Image.createImage("sybevo0_huge");
					SYBEVO1 = Image.createImage("sybevo1_huge");
				}
				else if (getCanvasWidth() >= 176)
				{
					loadHeight = 10;
					SYBEVO0 = Image.createImage("sybevo0_big");
					SYBEVO1 = Image.createImage("sybevo1_big");
				}
				else
				{
					loadHeight = 7;
					if (getCanvasHeight() < 100)
					{
						SYBEVO0 = Image.createImage("sybevo0_tiny");
					}
					else
					{
						SYBEVO0 = Image.createImage("sybevo0_small");
					}
					SYBEVO1 = Image.createImage("sybevo1_small");
				}
				sybevo0Height = SYBEVO0.getHeight();
				sybevo0Width = SYBEVO0.getWidth();
				sybevo1Height = SYBEVO1.getHeight();
				sybevo1Width = SYBEVO1.getWidth();
			}
			catch (System.Exception)
			{
				//fall back gracefull error
				sybevo0Height = 0;
				sybevo0Width = 0;
				sybevo1Height = 0;
				sybevo1Width = 0;
			}
			
			left = (getCanvasWidth() >> 1) - (sybevo0Width >> 1);
			// Centres both images stacked together vertically; for example a 320 high canvas with
			// images 100 and 40 high gives top 160 - 50 - 20 - 1 = 89.
			top = (getCanvasHeight() >> 1) - (sybevo0Height >> 1) - (sybevo1Height >> 1) - 1;
			
			//Hack, arguably, to allow unloading of image, but not clip
			wordTop = top + sybevo0Height + loadHeight + 1;
			wordLeft = (getCanvasWidth() >> 1) - (sybevo1Width >> 1);
			
			//Start the splash screen, this will eventually invoke midlet.setup()
			startTimer(500);
		}
		
		public override void  exit()
		{
			stopTimer();
			SYBEVO0 = null;
			SYBEVO1 = null;
		}
		
		public override void  draw(Graphics g)
		{
			// Recalibrate (in case of Size changed notification
			left = (getCanvasWidth() >> 1) - (sybevo0Width >> 1);
			top = (getCanvasHeight() >> 1) - (sybevo0Height >> 1) - (sybevo1Height >> 1) - 1;
			//Hack, arguably, to allow unloading of image, but not clip
			wordTop = top + sybevo0Height + loadHeight + 1;
			wordLeft = (getCanvasWidth() >> 1) - (sybevo1Width >> 1);

			g.setClip(0, 0, getCanvasWidth(), getCanvasHeight());
			
			// Clear the splash
			g.setColor(0);
			g.fillRect(0, 0, getCanvasWidth(), getCanvasHeight());
			
			// Draw current pic
			if (SYBEVO0 != null && SYBEVO1 != null)
			{
				g.drawImage(SYBEVO0, left, top, Graphics.TOP | Graphics.LEFT);
				// The clip hides the bottom loadHeight rows of the second image while the caption
				// is off, which makes the loading text blink.
				g.setClip(0, wordTop, getCanvasWidth(), (showLoadingText)?SYBEVO1.getHeight():(SYBEVO1.getHeight() - loadHeight));
				g.drawImage(SYBEVO1, wordLeft, wordTop, Graphics.TOP | Graphics.LEFT);
			}
		}
		
		public override void  keyPressed(int keycode, int gameAction)
		{
		}
		
		public override void  pointerPressed(int x, int y)
		{
		}
		
		public override void  timerExpired()
		{
			//Restart the timer
			startTimer(1000);
			showLoadingText = !showLoadingText;
			getMidlet().setup();
		}
		
		protected override void  doPause()
		{
			Console.WriteLine("DoPause()");
		}
		
		protected override void  doResume()
		{
			Console.WriteLine("DoResume()");
			//In case we were told to pause when setup() was not completed
			//Or we were interrupted while setup() was in progress
			getMidlet().setup();
		}
		
		private int left;
		private int top;
		
		private int wordTop;
		private int wordLeft;
		
		private bool showLoadingText = false;

		private int loadHeight;
 
		private Image SYBEVO0;
		private int sybevo0Height;
		private int sybevo0Width;
		private Image SYBEVO1;
		private int sybevo1Height;
		private int sybevo1Width;
	}
}
