/*
 * Base class for screens drawn on a GenericReaderCanvas. Subclasses supply drawing, input, pause
 * and resume handling. The base owns one countdown timer and reaches canvas and midlet services
 * through protected helpers. startTimer runs a MyTimer on its own thread, which waits out the
 * timeout, clears the timer with stopTimer and then calls timerExpired on that thread. pause folds
 * the elapsed time into remainTime and stops the timer; resume calls doResume and, if time is
 * left, starts a fresh timer for it.
 */
using System;
using System.Threading;
using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
	public abstract class Screen : IDisposable
	{
		protected GenericReaderCanvas _canvas;
		
		public Screen(GenericReaderCanvas canvas)
		{
			_canvas = canvas;
		}
		
		public abstract void Dispose();
		public abstract void exit();
		public abstract void draw(Graphics g);
		public abstract void keyPressed(int keyCode, int gameAction);
		public abstract void pointerPressed(int xPos, int yPos);
		public virtual void pointerDragged(int xPos, int yPos)
		{
		}
		public virtual void pointerReleased(int xPos, int yPos)
		{
		}
		public virtual void sizeChanged()
		{
		}

		public abstract void timerExpired();
		
		private MyTimer timer;
		
		public class MyTimer
		{
			public void start()
			{
				_myThread = new System.Threading.Thread(new System.Threading.ThreadStart(run));
				_myThread.Start();
			}
			
			public MyTimer(Screen callback, int timeout)
			{
				screen = callback;
				this.timeout = timeout;
				_deactivated = false;
			}
			
			public void deactivate()
			{
				_deactivated = true;
			}
			
			public void run()
			{
				try
				{
					// Sleeps in slices of at most 3000 ms and checks deactivation only between
					// slices. A timeout of 7000 sleeps 3000, 3000, then 1000. A timer deactivated
					// mid-slice still sleeps to the end of that slice but never fires.
					while (timeout > 0 && !_deactivated)
					{
						// Timeouts don't need to be precise and this avoids oodles of wakeups.
						int toSleep = ((timeout > 3000)?3000:timeout);
						
						System.Threading.Thread.Sleep(toSleep);
						timeout -= toSleep;
					}
					
					// If thead wasn't died before end of timer
					if (!_deactivated)
					{
						// A timer that ran out is over: a pause and resume must not start it again.
						screen.stopTimer();
						screen.timerExpired();
					}
				}
				catch (System.Threading.ThreadStateException)
				{
				}
			}
			
			private bool _deactivated;
			private Screen screen;
			private int timeout;
			private System.Threading.Thread _myThread;
		}
		
		private long timerStart = 0;
		private int remainTime = 0;
		
		protected abstract void doPause();
		public void  pause()
		{
			if (timer != null)
			{
				// Example: startTimer(5000) at tick 1000 and pause at tick 4800 leave 1200 ms.
				// Pausing after the full time has passed gives zero or less, which is raised to
				// 500 so that resume still fires the timer.
				remainTime -= (int) ( Environment.TickCount - timerStart );
				if (remainTime < 500)
				{
					remainTime = 500;
				}
				// stopTimer zeroes remainTime, so the value is kept in a local and written back.
				// Without this, resume would never restart the timer.
				int remain = remainTime;
				stopTimer();
				remainTime = remain;
			}
			
			doPause();
		}
		
		protected abstract void doResume();
		public void  resume()
		{
			doResume();
			
			if (remainTime > 0)
			{
				timerStart = Environment.TickCount;
				startTimer(remainTime);
				getMidlet().startPrefetch();
			}
		}
		
		protected void startTimer(int time)
		{
			// A time of zero or less does nothing and leaves any running timer in place.
			if (time > 0)
			{
				remainTime = time;
				timer = new MyTimer(this, time);
				timer.start();
				
				timerStart = Environment.TickCount;
			}
		}

		protected void stopTimer()
		{
			if (timer != null)
			{
				timer.deactivate();
				timer = null;
			}
			// A stopped timer is not started again by resume.
			remainTime = 0;
		}
		
		//---------------------
		// HELPERS
		//---------------------
		
		protected int getCanvasHeight()
		{
			return _canvas.getHeight();
		}
		
		protected int getCanvasWidth()
		{
			return _canvas.getWidth();
		}
		
		protected GenericReader getMidlet()
		{
			return _canvas.ppMIDlet;
		}
		
		protected int getLSK()
		{
			return _canvas.getLSK();
		}
		
		protected int getRSK()
		{
			return _canvas.getRSK();
		}
		
		protected int getBackKey()
		{
			return 0;
		}

		protected int getClearKey()
		{
			return _canvas.getClearKey();
		}
		
		protected bool hasLSK()
		{
			return _canvas.hasLeftSoftkey();
		}
		
		protected bool backOnLeft()
		{
			return _canvas.backOnLeft();
		}
		
		protected void greyoutScreen(Graphics g)
		{
			_canvas.greyOutScreen(g);
		}
		
	}
}
