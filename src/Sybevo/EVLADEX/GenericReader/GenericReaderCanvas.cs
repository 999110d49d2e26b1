/*
 * Hosts a borderless Windows Forms canvas that renders the current screen into an off-screen
 * bitmap and copies it to the window, while sending keys, pointer input and soft-key menu clicks
 * to the topmost popup or to the current screen. A background thread ticks every 100 ms:
 * calculate() advances a page slide or ticks the shown page, then a repaint is queued on the UI
 * thread, where OnPaint calls draw(). Pages arrive through firstPassComplete() as the waiting page
 * and are promoted by showPage(), either at once or after a slide, with a back stack of requests
 * for history. An embedded media player and web browser can be laid over the canvas, and a visible
 * player changes how activation and keys are handled. Callers on other threads go through Invoke
 * or BeginInvoke wrappers before touching controls.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using Sybevo.EVLADEX.GenericReader.PlatformDetection;
using Sybevo.EVLADEX.Burro;
using com.sybevo.protocol;
using System.ComponentModel;


namespace Sybevo.EVLADEX.GenericReader
{
    public class GenericReaderCanvas : System.Windows.Forms.Form
    {

        //-----screen key codes
        public const int UNKNOWN_KEY = 0;
        /// <summary>
        /// Direction and fire keys are small abstract codes. Number keys, star and pound use their
        /// character codes (48–57, '*' and '#'), so a printed character coming from OnKeyPress maps
        /// onto the same constants.
        /// </summary>
        public const int UP = 1;
        public const int DOWN = 6;
        public const int LEFT = 2;
        public const int RIGHT = 5;
        public const int FIRE = 8;
        public const int KEY_NUM0 = 48;
        public const int KEY_NUM1 = 49;
        public const int KEY_NUM2 = 50;
        public const int KEY_NUM3 = 51;
        public const int KEY_NUM4 = 52;
        public const int KEY_NUM5 = 53;
        public const int KEY_NUM6 = 54;
        public const int KEY_NUM7 = 55;
        public const int KEY_NUM8 = 56;
        public const int KEY_NUM9 = 57;
        public const int KEY_STAR = 42;
        public const int KEY_POUND = 35;
        public const int KEY_LEFT_SOFT = -6;
        public const int KEY_RIGHT_SOFT = -7;
        public const int KEY_CLEAR = 15;
        /// <summary>
        /// The wheel codes sit above every character code, so they cannot be mistaken for a typed
        /// character passed to keyPressed.
        /// </summary>
        public const int WHEEL_UP = 1000;
        public const int WHEEL_DOWN = 1001;

        private const int OPTIMAL_FPS = 10;

        /* screens and overlays */
        private const int PP_GLOBAL = 0;
        public const int PP_SCREEN_SYBEVO= 1;
        public const int PP_SCREEN_HOME = 2;
        public const int PP_SCREEN_OUTRO = 5;
        
        public const int PP_OVERLAY_RESUMING_POPUP = 7;
        public const int PP_OVERLAY_LOADING = 3;
        public const int PP_OVERLAY_POPUP = 6;

        public const int PP_MENU = 4;
        /// <summary>
        /// This is both the period of the draw loop in run() and the step by which the scroll-bar
        /// timer grows on each tick.
        /// </summary>
        public const int MILLIS_PER_TICK = 100;
        public const sbyte RESUMING_POPUP_ERROR = 3;

        public const sbyte POPUP_CONFIRM = 0;
        public const sbyte POPUP_MESSAGE = 1;
        public const sbyte POPUP_ERROR = 2;
        public const sbyte POPUP_DELTA = 15;

        /// <summary>
        /// At 100 ms a tick, the scroll bar stays up for ten ticks after the last scroll or drag.
        /// </summary>
        private const int SCROLLBAR_HIDE_IN_MSECONDS = 1000;

        private System.Collections.ArrayList imageBuffer = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList());
        private bool _firstStart = true;
        private System.ComponentModel.IContainer components;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
       

        //---- general
        public bool visible;
        public bool exiting;
        /// <summary>
        /// Counts player errors since the last "Playing" status. The third error, and each one
        /// after it until playback resumes, shows the exit dialog.
        /// </summary>
        private byte mediaErrorCount;

        /// <summary>
        /// Holds the last key that OnKeyDown translated. The trackwheel key borrows its direction
        /// from this value.
        /// </summary>
        private int lastKeyPressed;
        /// <summary>
        /// One-shot modifiers for the first device-specific keyboard layout. A modifier key toggles
        /// its flag, and the flag is cleared once a key has used it.
        /// </summary>
        private bool shiftKey;
        private bool altKey;

        /// <summary>
        /// Tracks progress through the star/pound sequence that keyPressed watches for while the
        /// right soft key reads CLOSE.
        /// </summary>
        private int state;

        /// <summary>
        /// Holds the position of the last press, or -1 after a release. The drag slop test in
        /// pointerDragged measures from this point.
        /// </summary>
        private int pointerX;
        private int pointerY;

        public GenericReader ppMIDlet;
        
        /// <summary>
        /// Size of the drawing area. After construction the height is the client height below the
        /// menu bar, not the form height.
        /// </summary>
        public int pp_canvas_width;
        public int pp_canvas_height;
        
     
        /// <summary>
        /// The screen that is drawn and that receives input. ppSetScreen replaces it under
        /// PAINT_LOCK; while it is null, drawing and input go nowhere.
        /// </summary>
        private Screen   currScreen;
        /// <summary>
        /// Overlays drawn over the screen. resumingPopup takes input before popUpMessage, and
        /// either one blocks pointer input to the screen.
        /// </summary>
        private Popup    popUpMessage;
        private Popup    resumingPopup;
        private int       ppScreen;
        
        /// <summary>
        /// Tile used by greyOutScreen. It stays null if the image failed to load, and then nothing
        /// is greyed.
        /// </summary>
        private Sybevo.EVLADEX.Burro.Image GREYOUT;

        //-----paging
        private System.Collections.Stack backStack;
        /// <summary>
        /// showing is the page on screen. waiting is a parsed page that is ready but not yet shown.
        /// underlayPage is the previous page, kept beneath a page narrower than the canvas.
        /// </summary>
        public Page showing;
        private Page waiting;
        private Page underlayPage;
        
        /// <summary>
        /// The offset a slide still has to cover. calculate() moves it toward zero, and the slide
        /// ends when both axes reach zero.
        /// </summary>
        private int transitionShiftX;
        private int transitionShiftY;
        /// <summary>
        /// The transition value read from a page. doTransition and calculate act on -128 and 64,
        /// and 0 means no slide.
        /// </summary>
        private sbyte transitionType;
        private bool goingBack;
        private bool inTransition;
        /// <summary>
        /// Guards drawing and replacement of currScreen, and the start and stop of the draw thread.
        /// </summary>
        public object PAINT_LOCK = new Object();
        /// <summary>
        /// Serialises calculate(), so page shifts and the promotion of a page on the draw thread do
        /// not overlap.
        /// </summary>
        private object calculateLock = new object();
        /// <summary>
        /// Keeps two soft-key menu clicks from running keyPressed at the same time.
        /// </summary>
        private object _menuKeyPressLock = new object();
        private int leftSoftKey;
        private int rightSoftKey;
        private int backKey;
        private int clearKey;
        private int _scrollBarFadeColor = 0xffffff;
        private bool _backOnLeft;
        private bool hasTransitions;
        private bool fullScreenFooled;
        private bool resumingFromNative;
        private bool canvasPaused;
        private bool isLandscape;
        public bool sizeChanging = false;
        private bool specialVidPaint;
        /// <summary>
        /// The draw-loop thread. run() keeps looping only while this field refers to the running
        /// thread.
        /// </summary>
        private System.Threading.Thread _thread;
        private object _resetMenuLock = new object();
        /// <summary>
        /// Both items are recreated by resetMenuLabels. keyPressed and showScrollBar read their
        /// Text, which carries a leading "&amp;".
        /// </summary>
        private MenuItem _nativeLeftMenuItem;
        private MenuItem _nativeRightMenuItem;
        
        //Native loading
        private bool _showingNativeLoading;
        /// <summary>
        /// _indexHeight is the y coordinate of the thumb's bottom edge and _scrollBarHeight is the
        /// thumb's height; drawScrollBar uses both.
        /// </summary>
        private int _indexHeight;
        private int _scrollBarHeight;

        /// <summary>
        /// Set once in the constructor: 10 pixels on forms larger than 400 in both dimensions,
        /// otherwise 5.
        /// </summary>
        private int SCROLLBAR_WIDTH;
        private bool _showScrollBar;

        private bool messageBoxCurrentlyShowing;
        /// <summary>
        /// Set while resetMenuLabels rebuilds the menu, so that the activation and deactivation
        /// this causes do not pause or resume the canvas.
        /// </summary>
        private bool _isResetingMenu;
        /// <summary>
        /// Grows by 100 on each tick only while below 1000, so the short never overflows.
        /// </summary>
        private short msSinceScrollBarShown;
        /// <summary>
        /// When set, the next "Ready" status from the player starts playback, and the flag is then
        /// cleared.
        /// </summary>
        private bool _needResumePlay;
        private string deviceModel;

        /// <summary>
        /// The off-screen bitmap that draw() paints into. bufferGraphics and g wrap it, and
        /// sizeChanged rebuilds all three together.
        /// </summary>
        private Bitmap buffer;
        private System.Drawing.Graphics bufferGraphics;
        private Sybevo.EVLADEX.Burro.Graphics g;

        //WebView
        private System.Windows.Forms.WebBrowser webBrowser;

        /// <summary>
        /// Sets a 240x294 borderless client area with DPI scaling. The constructor sizes the first
        /// buffer from these values before the menu bar takes its share.
        /// </summary>
        private void InitializeComponent()
        {
	    this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "GenericReaderCanvas";
            this.ResumeLayout(false);
        }

	protected override void Dispose( bool disposing )
        {
	    if( disposing && (components != null) ) {
                components.Dispose();
	    }
	    base.Dispose( disposing );
        }

	/// <summary>
	/// Returns the canvas height, which is smaller than Form.Height once the menu bar exists.
	/// </summary>
	public int getHeight() {
	    return pp_canvas_height;
	}
	public int getWidth() {
	    return pp_canvas_width;
	}

	/// <summary>
	/// Handles two cases. If a visible player's width differs from the form's, the canvas adopts
	/// the full form size and the player is stretched to it, without rebuilding the buffer.
	/// Otherwise, a width change from a known non-zero width rebuilds the canvas. A change of
	/// height alone does nothing in either case.
	/// </summary>
	protected override void OnResize(EventArgs e)
	{
		// The "invisible" uiMode marks the audio-only player that showMediaControl creates, so it
		// never covers the canvas.
		if (axWindowsMediaPlayer1 != null && !axWindowsMediaPlayer1.uiMode.Equals("invisible") && axWindowsMediaPlayer1.Width != Width)
		{
			pp_canvas_height = Height;
			pp_canvas_width = Width;
			axWindowsMediaPlayer1.Size = new Size ( Width, Height );
		}
		else
		{
			// screen sze changed.
			if (pp_canvas_width != 0 && pp_canvas_width != Width)
			{
				// Passes the form's full Width but the client height, so the menu bar is left out
				// of the height.
				sizeChanged(Width, ClientSize.Height);
			}
		}

		base.OnResize(e);
	}
	
	/// <summary>
	/// Unforced form: a call with the current width returns at once, even if the height has
	/// changed.
	/// </summary>
	public void sizeChanged(int w, int h)
	{
		sizeChanged(w, h, false);
	}	
	/// <summary>
	/// Rebuilds the buffer and both graphics wrappers at w by h. An unchanged width is skipped
	/// unless forced. Further work runs only when the orientation flips and a page is shown. For
	/// example, going from 240x294 (portrait) to 320x214 makes isLandscape change from false to
	/// true, which triggers a relayout, ends any slide, resizes the active popup and notifies the
	/// reader.
	/// </summary>
	public void sizeChanged(int w, int h, bool forced)
	{
		if (pp_canvas_width == w && !forced)
		{
		    // we dont care about height.
		    return;
		}

	    pp_canvas_width = w;
	    pp_canvas_height = h;

		buffer = new Bitmap(pp_canvas_width, pp_canvas_height);
        bufferGraphics = System.Drawing.Graphics.FromImage(buffer);
		g = new Sybevo.EVLADEX.Burro.Graphics(bufferGraphics, pp_canvas_height);

		// The orientation is compared with the previous isLandscape before that flag is
		// overwritten on the next line, so the change can be detected.
		bool orientationChanged = (isLandscape && pp_canvas_width <= pp_canvas_height) || (isLandscape == false && pp_canvas_width > pp_canvas_height);
	    isLandscape = pp_canvas_width > pp_canvas_height;
		if (orientationChanged && showing != null)
		{
			showing.resize();
			// Ends any running slide at once, so the page just laid out does not stay
			// part-shifted.
			forceEndTransition();
			if (popUpMessage != null)
			{
				popUpMessage.sizeChanged();
			}
			else if (resumingPopup != null)
			{
				resumingPopup.sizeChanged();
			}
			// Passes true when the reader reports no video.
			ppMIDlet.sendSizeChanged(!ppMIDlet.hasVideo);
		}
	}

	/// <summary>
	/// exiting and visible are cleared first, so showMediaControl ignores any call made during
	/// teardown. The reader and the form are then disposed before the base handler runs.
	/// </summary>
	protected override void OnClosing(CancelEventArgs e)
	{
		exiting = true;
		visible = false;
		ppMIDlet.Dispose();

		Dispose();

		base.OnClosing(e);
	}
	
	/// <summary>
	/// Calls cleanUp again. After the first call the player and thread are already null, so only
	/// the garbage collection repeats before the application exits.
	/// </summary>
	protected override void OnClosed(EventArgs e)
	{
		cleanUp();
		Application.Exit();
		base.OnClosed(e);
	}
	protected override void OnActivated(EventArgs e)
	{
		//this fix is for windows mobile 5
		if (_isResetingMenu) { base.OnActivated(e); return; }

		// The constructor has already started the draw thread, so the first activation skips
		// resume(). Later activations resume the paused screen and refresh the soft-key labels
		// from the topmost owner: the popup, then the resuming popup, then the page screen.
		if (_firstStart)
		{
                    _firstStart = false; 
		}
		else
		{
		    resume();
		    if (popUpMessage != null) {
			popUpMessage.resetMenuLabels();
		    } else if (resumingPopup != null) {
			resumingPopup.resetMenuLabels();
		    } else if (currScreen is PageScreen) {
			((PageScreen) currScreen).resetMenuLabels();
		    }
		}

		if (axWindowsMediaPlayer1 != null)
		{
		    axWindowsMediaPlayer1.Enabled = false;
		    // The form takes the focus, with the player disabled so it cannot hold on to it. One
		    // try is enough: nothing on this thread changes between tries.
		    Focus();

		    // On a player restore, playback restarts except on models whose name begins with one
		    // prefix. If play throws, the player is stopped instead.
		    axWindowsMediaPlayer1.Enabled = true;
                    
                    // this a hack to avoid palm to play
                    // when restoring the devices.
                    if (!ppMIDlet.getDeviceModel().StartsWith("Palm"))
                    {
                        try
                        {
                            axWindowsMediaPlayer1.Ctlcontrols.play();
                        }
                        catch (Exception)
                        {
                            axWindowsMediaPlayer1.Ctlcontrols.stop();
                        }
                    }
		    // With a visible player, the canvas is covered, so the draw thread is not restarted.
		    // The reader resumes only when it is not connected, and on touch screens the player
		    // takes focus.
		    if (!axWindowsMediaPlayer1.uiMode.Equals("invisible"))
		    {
                        if (!ppMIDlet.isJciConnected())
                        {
                            ppMIDlet.resume();
                        }

			if (PlatformDetection.PlatformDetection.IsTouchScreen())
			{
				axWindowsMediaPlayer1.Focus();
			}
		    }
		    else
		    {
				// An audio-only player leaves the canvas visible, so drawing resumes at the lowest
				// priority to leave time for playback.
				this.startDrawThread(ThreadPriority.Lowest);
		    }

		}
		else
		{
		    this.startDrawThread();
		}
		base.OnActivated(e);

	}



	/// <summary>
	/// During a menu rebuild, an audio-only player may take focus. It is disabled so the form can
	/// take focus back, and nothing is paused. Otherwise the screen is paused, which also ends any
	/// slide, the player is paused (or stopped if pausing throws), and the draw loop stops. Garbage
	/// collection runs in both cases.
	/// </summary>
	protected override void OnDeactivate(EventArgs e)
	{
		if (_isResetingMenu)
		{
			if (axWindowsMediaPlayer1 != null)
			{
				if (axWindowsMediaPlayer1.uiMode.Equals("invisible"))
				{
					if (!Focused)
					{
						axWindowsMediaPlayer1.Enabled = false;
						Focus();
					}
				}
			}
		}
		else
		{
        pause();
		if (axWindowsMediaPlayer1 != null)
		{
                                    try
                                    {
					axWindowsMediaPlayer1.Ctlcontrols.pause();
                                    }
				    catch (Exception ex)
				    {
					try
					{
				            axWindowsMediaPlayer1.Ctlcontrols.stop();
					}
					catch (System.Runtime.InteropServices.COMException ce)
					{
						// ignore
					}
				    }
		}
		stopDrawThread();
		}
		System.GC.Collect();

		base.OnDeactivate(e);
	}
	
	/// <summary>
	/// Starts the loop at normal priority; the case with no player in OnActivated uses this
	/// overload.
	/// </summary>
	public void startDrawThread()
	{
        	startDrawThread(ThreadPriority.Normal);
	}
	
	/// <summary>
	/// Any running loop is stopped first, inside PAINT_LOCK, so at most one draw loop runs.
	/// Failures while starting are swallowed and leave _thread null.
	/// </summary>
	public void startDrawThread(ThreadPriority priority)
	{
		lock ( PAINT_LOCK )
		{
			stopDrawThread();
			try
			{
			// stopDrawThread has just cleared _thread, so a new thread is created here on each
			// call.
			if ( _thread == null ) {
				_thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.run));
                		_thread.Priority = priority;
				_thread.Start();

			}
			}
			catch(Exception ex)
			{
			}
		}
	}

	/// <summary>
	/// Aborts the loop and clears the field in finally. Even if the abort is not delivered, run()
	/// sees that _thread is no longer its own thread and leaves the loop.
	/// </summary>
	public void stopDrawThread()
	{
		lock ( PAINT_LOCK )
		{
			try
			{
				if ( _thread != null) {
					_thread.Abort();
				}
			}
			catch(Exception ex)
			{
			}
			finally
			{
				_thread = null;
			}
		}
	}

	public int ppGetScreen()
	{
		return ppScreen;
	}



	/// <summary>
	/// Runs one tick every 100 ms: it advances the model, queues a repaint, updates the scroll-bar
	/// timer, then sleeps for whatever is left of the period. For example, a tick that takes 30 ms
	/// sleeps for 70 ms; one that takes 100 ms or more does not sleep.
	/// </summary>
	public void run()
	{
		try
		{
			while (_thread == System.Threading.Thread.CurrentThread)
			{
				long beginTick = Environment.TickCount;
				calculate();
				// BeginInvoke does not wait, so a slow paint on the UI thread does not hold up the
				// next tick.
				BeginInvoke(new EventHandler(delegateRepaint));
				// scrollbar auto-hiding
				if ( msSinceScrollBarShown >= SCROLLBAR_HIDE_IN_MSECONDS )
				{
					if ( _showScrollBar )
					{
						setNeedsRepaint();
						_showScrollBar = false;
					}
				}
			else
			{
					msSinceScrollBarShown += MILLIS_PER_TICK;
			}
			// Environment.TickCount counts milliseconds, so this is the time spent in the tick.
			int ms = (int) (Environment.TickCount - beginTick);
				ms = MILLIS_PER_TICK - ms;
				if (ms > 0)
				{
					Thread.Sleep(ms);
				}
			}
		}
		catch(System.Threading.ThreadAbortException e)
		{
			System.Console.WriteLine(e.StackTrace);
		}
	}

	/// <summary>
	/// Leaving this override empty stops the form from clearing to the background colour before
	/// each paint; the full buffer covers the window anyway.
	/// </summary>
	protected override void OnPaintBackground(PaintEventArgs paintg)
	{
		// kill backdraw to stop some flicker
	}
	//Main paint method. Just copies image buffer to screen.
	protected override void OnPaint(PaintEventArgs e)
	{
		int b = Environment.TickCount;
		// The frame is drawn into the buffer first, then the whole buffer is copied in one step,
		// so a half-drawn frame never reaches the screen. Both timings go to the console.
		draw(g);
		int e2 = Environment.TickCount - b;
		
		Console.WriteLine(e2);
		
		b = Environment.TickCount;
		e.Graphics.DrawImage ( buffer, 0, 0 );
		e2 = Environment.TickCount - b;
		
		Console.WriteLine(e2);
		
		base.OnPaint(e);

		System.GC.Collect();
	}
	
	/// <summary>
	/// Draws in layers: the screen, the scroll bar, the popup, then the resuming popup on top. Only
	/// the screen's drawing holds PAINT_LOCK, so ppSetScreen cannot swap the screen in the middle
	/// of a draw. Any exception is swallowed and the frame stays as it was drawn so far.
	/// </summary>
	public virtual void draw(Sybevo.EVLADEX.Burro.Graphics g)
	{
	    if (currScreen == null)
	    {
		return;
	    }
			try
			{
				int t0, td;
				lock ( PAINT_LOCK )
				{
					t0 = Environment.TickCount;
					currScreen.draw(g);
					td=Environment.TickCount - t0;
					System.Console.WriteLine(td);
				}

				// The bar is drawn only while its thumb is shorter than the canvas.
				if (_showScrollBar && _scrollBarHeight < pp_canvas_height)
				{
					drawScrollBar(g);
				}
				
				if (popUpMessage != null)
				{
					popUpMessage.draw(g);
				}
				
				if (_showingNativeLoading)
				{
					// The cursor is set again on every frame, so it follows showLoading and
					// hideLoading within one paint.
					Cursor.Current = Cursors.WaitCursor;
				}
				else 
				{
					Cursor.Current = Cursors.Default;
				}
				
				if (resumingPopup != null)
				{
				    resumingPopup.draw(g);
				}
			}
			catch(Exception e)
			{
			    e.ToString();
			}
	}
	
	/// <summary>
	/// Runs on the UI thread through BeginInvoke from run(). Invalidate leads to the next OnPaint.
	/// </summary>
	private void delegateRepaint(Object sender, EventArgs e) {Invalidate();}
	private void delegateRepaint(Object sender, EventArgs e, Rectangle rec) {Invalidate(rec);}
	private void delegateServiceRepaint(Object sender, EventArgs e) {Update();}


	protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
	{
		// Escape becomes KEY_CLEAR. Escape's code, 27, is below the printable range, so it is not
		// sent a second time below.
		int key = e.KeyChar;
		
                if (key == (int)Keys.Escape)
                {
                        // This is to deal with MotoQ.
                        e.Handled = true;
                        keyPressed(KEY_CLEAR);
                }
                // For this model prefix, keyTranslator has already produced the characters in
                // OnKeyDown, so every KeyPress is swallowed to avoid sending each key twice.
                if (deviceModel.StartsWith("T-Mobile Dash"))
                {
                        e.Handled = true;
                        return;
                }

		if (deviceModel.StartsWith("MotoQ Norman"))
		{
			// This model's keyTranslator maps digit keys to letters, so a printed digit is
			// swallowed here.
			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				e.Handled = true;
				return;
			}
		}
		// Printable ASCII goes through with its character code as the key code. For example, '5'
		// arrives as 53, which equals KEY_NUM5, and '*' arrives as KEY_STAR.
		if (key >= 0x20 && key <= 0x7f)
		{
			e.Handled = true;
			keyPressed(key);
		}

		base.OnKeyPress(e);
	}

	protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
	{
	    // A result of -1 means the key is left to OnKeyPress or ignored. Any other result is
	    // recorded for the trackwheel and passed to keyPressed.
	    int key = keyTranslator(e);
	    if (key != -1)
	    {
		lastKeyPressed = key;
		e.Handled = true;
		keyPressed(key);
	    }
	    base.OnKeyDown(e);
	}

	/// <summary>
	/// Tries two model-specific layouts first, and either one may return early. Keys the layouts do
	/// not match fall through to a list of ignored keys, then to a table that maps Windows key
	/// values to canvas codes: Enter (13) to FIRE, Backspace (8) to KEY_CLEAR, arrows (37–40) to
	/// directions, F1 and F2 (112, 113) to the soft keys, and 119 and 120 to star and pound.
	/// </summary>
	private int keyTranslator(System.Windows.Forms.KeyEventArgs e)
	{
	     // With SYM pressed, digits and a set of letters give symbols. Comma and period give
	     // themselves. Digit keys and 119/120 map to lowercase letters. Other letters arrive as
	     // uppercase key values and are lowered by adding 32 unless shift is set. For example, 'A'
	     // (65) gives 97 'a', and KEY_NUM2 gives 101 'e', or 69 'E' with shift.
	     if (deviceModel.StartsWith("T-Mobile Dash"))
		 {
				int key = -1;
				// SYM and shift each toggle their own flag and clear the other, so at most one
				// modifier is pending. The modifier key itself leaves key at -1 and falls through
				// to the generic handling.
				if (e.KeyValue == 236) //SYMbol
				{
					altKey = !altKey;
					if (shiftKey)
					{
						shiftKey = false;
					}
				} 
				else if (e.KeyValue == 238) //SIFt
				{
					shiftKey = !shiftKey;
					if (altKey)
					{
						altKey = false;
					}
				}
				else if (altKey)
				{
					if (e.KeyValue >= KEY_NUM0 && e.KeyValue <= KEY_NUM9)
					{
						key = e.KeyValue;
					}
					else if (e.KeyValue == 119) //w
					{
						key = KEY_STAR;
					} 
					else if (e.KeyValue == 120) //x
					{
						key = KEY_POUND;
					} 
					else if (e.KeyValue == 81) // q
					{
						key = 37; //%
					} 
					else if (e.KeyValue == 84) //t
					{
						key = 43; //+
					} 
					else if (e.KeyValue == 89) //y
					{
						key = 40; //(
					} 
					else if (e.KeyValue == 85) //u
					{
						key = 41; //)
					} 
					else if (e.KeyValue == 73) //i
					{
						key = 95; //_
					} 
					else if (e.KeyValue == 79) // o
					{
						key = 45; //-
					} 
					else if (e.KeyValue == 80) //p
					{
						key = 34; //"
					} 
					else if (e.KeyValue == 71) //g
					{
						key = 47; // /
					} 
					else if (e.KeyValue == 72) //h
					{
						key = 63; //?
					} 
					else if (e.KeyValue == 74) //j
					{
						key = 64; //@
					} 
					else if (e.KeyValue == 75) //k
					{
						key = 36; //$
					} 
					else if (e.KeyValue == 76) //l
					{
						key = 61; //=
					} 
					else if (e.KeyValue == 66) // b
					{
						key = 124; //|
					} 
					else if (e.KeyValue == 78) //n
					{
						key = 38; //&
					} 
					else if (e.KeyValue == 77) //m
					{
						key = 33; //!
					} 
					else if (e.KeyValue == 188) //,<
					{
						key = 59; //;
					} 
					else if (e.KeyValue == 190) //.>
					{
						key = 58; //:
					}

					//do this last to allow new symbols to the key press.
					altKey = false;
					
				}
				else if (e.KeyValue == 188) //,<
				{
					key = 44; //,
				} 
				else if (e.KeyValue == 190) //.>
				{
					key = 46; //. 

				}
				else if ((e.KeyValue >=  KEY_NUM0 && e.KeyValue <= KEY_NUM9) || e.KeyValue == 119 || e.KeyValue == 120)
				{

					if (altKey)
					{
						key = e.KeyValue;
					}
					else 
					{
						switch(e.KeyValue)
						{
							case KEY_NUM0:
								key = KEY_NUM0;
								break;
							case KEY_NUM1:
								key = 119;
								break;
							case KEY_NUM2:
								key = 101;
								break;
							case KEY_NUM3:
								key = 114;
								break;
							case KEY_NUM4:
								key = 115;
								break;
							case KEY_NUM5:
								key = 100;
								break;
							case KEY_NUM6:
								key = 102;
								break;
							case KEY_NUM7:
								key = 120;
								break;
							case KEY_NUM8:
								key = 99;
								break;
							case KEY_NUM9:
								key = 118;
								break;
							case 119: //w:
								key = 122;
								break;
							case 120: //x:
								key = 97;
								break;
						}
						// The + and 0 checks keep the shift from turning + or 0 into a control
						// code; only the letters have an uppercase.
						if (key != 43 && key != KEY_NUM0) //+
						{	
							if (shiftKey)
							{
								key -= 32;
								shiftKey = false;
							}
						}
					}
				}
				else if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
				{
					// Letter key values are uppercase codes, so shift keeps the value and the
					// unshifted case adds 32.
					if (shiftKey)
					{ 
						key = e.KeyValue;
						shiftKey = false;
					}
					else 
					{
						key = e.KeyValue + 32;
					}
				}
				if (key != -1)
				{
					return key;
				}

		}
		else if (deviceModel.StartsWith("MotoQ Norman"))
		{
			// With Ctrl held, digits pass through unchanged and 119/120 give star and pound.
			// Without Ctrl, digit keys and 119/120 map to letters, with '+' on 0, and Shift
			// uppercases every letter. For example, Shift plus KEY_NUM3 gives 116 't' minus 32,
			// which is 84 'T'. A Ctrl press on any other key stays at -1 and falls through.
			int key = -1;
			
			if (e.Control)
			{
				if ((e.KeyValue >= KEY_NUM0 && e.KeyValue <= KEY_NUM9))
				{
					key = e.KeyValue;
				}
				else if (e.KeyValue == 119) //w,
				{
					key = KEY_STAR;
				} 
				else if (e.KeyValue == 120) //x.,
				{
					key = KEY_POUND;
				} 
			}
			else if ((e.KeyValue >=  KEY_NUM0 && e.KeyValue <= KEY_NUM9) || e.KeyValue == 119 || e.KeyValue == 120)
			{
				switch(e.KeyValue)
				{
					case KEY_NUM0:
						key = 43; //+
						break;
					case KEY_NUM1:
						key = 101;
						break;
					case KEY_NUM2:
						key = 114;
						break;
					case KEY_NUM3:
						key = 116;
						break;
					case KEY_NUM4:
						key = 100;
						break;
					case KEY_NUM5:
						key = 102;
						break;
					case KEY_NUM6:
						key = 103;
						break;
					case KEY_NUM7:
						key = 120;
						break;
					case KEY_NUM8:
						key = 99;
						break;
					case KEY_NUM9:
						key = 118;
						break;
					case 119: //,:
						key = 122;
						break;
					case 120: //.:
						key = 98;
						break;
				}
				if (key != 43) //+
				{	
					if (e.Shift)
					{
						key -= 32;
					}
				}
			}
			if (key != -1)
			{
				return key;
			}
		}
		// These keys return -1, so they never reach keyPressed as key-down codes. Letters are left
		// to OnKeyPress, which delivers them with their case; call, camera, modifier and
		// wheel-click keys are dropped.
		if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
		{
			return -1;
		}
		else if (e.KeyValue == 229) /* process key*/
		{
			return -1;
		}
	 	else if (e.KeyValue == 242) /* VK_START_CALL */
        	{
            		return -1;
		}
        	else if (e.KeyValue == 241) /* VK_END_CALL */
        	{
            		return -1;
		}
		else if (e.KeyValue == 233) // camera
		{
			return -1;
		}
		else if (e.KeyValue == 20) // caps
		{
			return -1;
		}
		else if (e.KeyValue == 16) // shift (reload issue)
		{
			return -1;
		}
		else if (e.KeyValue == 17) // control (reload issue)
		{
			return -1;
		}
		else if (e.KeyValue == 18) // alt (reload issue)
		{
			return -1;
		}
		else if (e.KeyValue == 132 || e.KeyCode == Keys.MButton) /* wheel click */
		{
			return -1;
		}
		else if (e.KeyValue == 134) /* wheels click left */
		{
			return -1;
		}
		else if (e.KeyValue == 131) /* trackwheel */
		{
			// The trackwheel key does not carry a direction. It reuses the direction of the last
			// arrow or wheel key, and with no prior UP or DOWN it is dropped.
			if (lastKeyPressed == UP || lastKeyPressed == WHEEL_UP)
			{
				return WHEEL_UP;
			}
			else if (lastKeyPressed == DOWN || lastKeyPressed == WHEEL_DOWN)
			{
				return WHEEL_DOWN;
			}
			else
			{	
				return -1;
			}
		}
                else if(e.KeyValue == 236) // SYM key
                {
                    return -1;
                }
	    // Any key value not listed here returns -1, which leaves it to OnKeyPress.
	    switch(e.KeyValue)
	    {
		case 13:
		    return FIRE;
		case 8:
		    return KEY_CLEAR;
		case 39:
		    return RIGHT;
		case 38:
		    return UP;
		case 37:
		    return LEFT;
		case 40:
		    return DOWN;
		case 112:
		    return KEY_LEFT_SOFT;
		case 113:
		    return KEY_RIGHT_SOFT;
		case 119:
		    return KEY_STAR;
		case 120:
		    return KEY_POUND;
	    }
	    return -1;
	}

	/// <summary>
	/// Entry point for every key, including soft-key menu clicks. It refreshes the reader's timeout
	/// and drops keys during a slide. With a player present, wheel keys change the volume, and back
	/// or left soft with no connection and a visible player closes the player and offers to exit.
	/// The key is then routed in priority order: resuming popup, loading (swallowed), popup,
	/// current screen.
	/// </summary>
	public virtual void keyPressed(int pp_key_code)
	{
	    	ppMIDlet.setJciTimeout();
	    	if (inTransition)
	    	{
			return;
	    	}
		try
		{
		if (axWindowsMediaPlayer1 != null)
		{
			// A wheel key changes the volume and is still passed on to the screen below.
			if (pp_key_code == WHEEL_UP)
			{
				mediaVolumeUp();
			}
			else if (pp_key_code == WHEEL_DOWN)
			{
				mediaVolumeDown();
			}

			else if (pp_key_code == backKey || pp_key_code == leftSoftKey) 
	    	{
				// backKey equals KEY_CLEAR and leftSoftKey equals KEY_LEFT_SOFT, as set in the
				// constructor.
				bool connectionUp = ppMIDlet.isJciConnected();

				if (!connectionUp && ! axWindowsMediaPlayer1.uiMode.Equals("invisible"))
				{
				axWindowsMediaPlayer1.close();
				axWindowsMediaPlayer1 = null;
					// The player is closed before the modal dialog opens. The dialog blocks this
					// thread until the user answers.
					DialogResult result = MessageBox.Show ("No connection currently available. Please try again later. Press OK to exit.");

					if ( DialogResult.OK == result ) 
					{ 
						ppMIDlet.quit();
						ppMIDlet.Dispose();
						Application.Exit();
					}	
					return;
				}
			}
		}
		int key;
		try
		{
			// getGameAction returns its input for every code, so key equals pp_key_code here.
			key = getGameAction(pp_key_code);
		}
		catch(Exception e)
		{
			key = UNKNOWN_KEY;
		}
	    
	    	if (resumingPopup != null)
	    	{
	    		resumingPopup.keyPressed(pp_key_code, key);
			    setNeedsRepaint();
			return;
	    	}
	    if (_showingNativeLoading)
	    {
		return;
	    }
	    if (popUpMessage != null)
	    {
		popUpMessage.keyPressed(pp_key_code, key);
		setNeedsRepaint();
		return;
	    }
	    else if (currScreen != null)
	    {
		if (currScreen is PageScreen)
		{
		    // Only up and down on a page screen bring up the scroll bar.
		    if (pp_key_code == UP || pp_key_code == DOWN)
		    {
			this.showScrollBar();
		    }
		}
		this.setNeedsRepaint();
		    currScreen.keyPressed(pp_key_code, key);
		    
		    // resetMenuLabels prefixes the label with "&", so this matches a right soft key
		    // labelled CLOSE.
		    if (_nativeRightMenuItem.Text.Equals("&CLOSE"))
		    {
			if (pp_key_code == KEY_STAR)
			{
			    // Star and pound drive a small state machine, and any other star or pound resets
			    // it to 0; other keys leave state as it is. The sequence # * * # opens the info
			    // screen. The sequence # * * * # * # passes through states 1, 2, 3, 4, 5, 6 and
			    // opens the credit screen.
			    switch (state)
			    {
				case 1:
				    state++;
				    break;
				case 2:
				    state++;
				    break;
				case 3:
				    state++;
				    break;
				case 5:
				    state++;
				    break;
				default:
				    state = 0;
				    break;
			    }
			}
			else if (pp_key_code == KEY_POUND)
			{
			    switch (state)
			    {
				case 0:
				    state++;
				    break;
				case 3:
				    this.ppMIDlet.showInfoScreen();
				    state = 0;
				    break;
				case 4:
				    state++;
				    break;
				case 6:
				    this.ppMIDlet.showCreditScreen();
				    state = 0;
				    break;
				default:
				    state = 0;
				    break;
			    }
			}
		    }
	    }
		}
		catch (Exception ex)
		{
		    ex.ToString();
		}

	}
	
	/// <summary>
	/// Does nothing while either soft key reads CLOSE. Otherwise it shows the bar and restarts its
	/// one-second timer, so the bar stays up while scrolling continues.
	/// </summary>
	public void showScrollBar()
	{
	    if (!this._nativeLeftMenuItem.Text.Equals("&CLOSE") && !this._nativeRightMenuItem.Text.Equals("&CLOSE"))
	    {
		_showScrollBar = true;
		msSinceScrollBarShown = 0;
	    }
	}

	/// <summary>
	/// Each case returns its own code and the default returns keyCode, so the result always equals
	/// the input.
	/// </summary>
	protected int getGameAction(int keyCode)
	{
	    switch(keyCode)
	    {
		case LEFT:
		    {
			return LEFT;
		    }
		case RIGHT:
		    {
			return RIGHT;
		    }
		case UP:
		    {
			return UP;
		    }
		case DOWN:
		    {
			return DOWN;
		    }
		case FIRE:
		    {
			return FIRE;
		    }
		default:
		    {
			return keyCode;
		    }
	    }
	}
	
	protected override void OnMouseDown(MouseEventArgs e)
	{
		pointerPressed(e.X, e.Y);
		base.OnMouseDown(e);	
	}
	
	protected override void OnMouseUp(MouseEventArgs e)
	{       
		pointerReleased(e.X, e.Y);
		base.OnMouseUp(e);
	}
		
	protected override void OnMouseMove(MouseEventArgs e)
	{
		// Only a move with the button held is a drag (a mouse also moves with no button down).
		if (e.Button != MouseButtons.None)
			pointerDragged(e.X, e.Y);
		base.OnMouseMove(e);
	}
	
	protected override void OnClick(EventArgs e)
	{
		base.OnClick(e);
	}

	public virtual void pointerPressed(int pp_x_coord, int pp_y_coord) 
	{
		// The position is recorded even when the press is ignored below, so the drag slop test
		// always measures from the real press point.
		pointerX = pp_x_coord;
		pointerY = pp_y_coord;

		if (inTransition)
	    	{
	   		return;
	    	}
		if (resumingPopup != null)
		{
			return;
		}
		// Popups take taps on release, in pointerReleased, not on press.
		if (popUpMessage != null) 
		{
			return;
		}
		if (_showingNativeLoading) 
		{
			return;
		}
		if (currScreen != null)
		{
			currScreen.pointerPressed(pp_x_coord, pp_y_coord);
		}
	}
	public virtual void pointerReleased(int pp_x_coord, int pp_y_coord) 
	{
		// Resetting to -1 means a later move with the button held will almost always pass the slop
		// test.
		pointerX = -1;
		pointerY = -1;

		if (inTransition || resumingPopup != null || _showingNativeLoading)
	    	{
	    		return;
		}
		if (popUpMessage != null)
		{
			// A tap on a popup is handled when the pointer is lifted, so the page under it gets
			// neither half of the tap.
			popUpMessage.pointerPressed(pp_x_coord, pp_y_coord);
			setNeedsRepaint();
			return;
		}
		if (currScreen != null)
		{
			currScreen.pointerReleased(pp_x_coord, pp_y_coord);
		}
	}

	public virtual void pointerDragged(int pp_x_coord, int pp_y_coord) 
	{
		// Movements smaller than 15 pixels on both axes are treated as a
		// tap and not as a drag. After a release, pointerX and pointerY are -1, so nearly any move
		// passes this test.
		if (Math.Abs(pointerX - pp_x_coord) < 15 && Math.Abs(pointerY - pp_y_coord) < 15)
		{
			//slop
			return;
		}

		if (inTransition || resumingPopup != null || popUpMessage != null || _showingNativeLoading)
	    	{
	    		return;
		}
		// pointerX and pointerY are not updated while dragging, so the 15-pixel slop is measured
		// from the press point. For example, after a press at (100,100), a move to (110,112) is
		// ignored but a move to (100,120) is passed on.
		if (currScreen != null)
		{
			currScreen.pointerDragged(pp_x_coord, pp_y_coord);
			setNeedsRepaint();
			if (currScreen is PageScreen)
			{
				showScrollBar();
			}
		}
	}

	/// <summary>
	/// Has an effect only when the current screen is a PageScreen.
	/// </summary>
	public void setNeedsRepaint()
	{
		if (currScreen != null && currScreen is PageScreen)
		{
			((PageScreen)currScreen).setNeedsRepaint();
		}
	}
	
    public virtual void pointerClicked(int x, int y)
    {
    }
		
    /// <summary>
    /// Called from OnClosing. It releases the player and the draw thread before the form itself is
    /// disposed.
    /// </summary>
    public void Dispose()
    {
	cleanUp();
	base.Dispose();    
    }

	/// <summary>
	/// Closes the player and aborts the draw thread. Both fields end up null, so later calls, such
	/// as the one from OnClosed, only collect garbage.
	/// </summary>
	public virtual void cleanUp() 
	{
		try
		{
			if (axWindowsMediaPlayer1 != null)
			{
				axWindowsMediaPlayer1.close();
				axWindowsMediaPlayer1 = null;
			}
			if (_thread != null)
			{
				_thread.Abort();
			}
			System.GC.Collect();
		}
		catch (System.Threading.ThreadAbortException e)
		{
			// do nothing
		}
		finally
		{
			_thread = null;
		}
	}

	public GenericReaderCanvas() {
		InitializeComponent();
		// The first buffer spans the whole form, including the area the menu bar takes later. It
		// stays that size until sizeChanged rebuilds it.
		buffer = new Bitmap ( Width, Height );
		bufferGraphics = System.Drawing.Graphics.FromImage(buffer);
		g = new Sybevo.EVLADEX.Burro.Graphics(bufferGraphics, this.Height);
		// The reader is created with this canvas before fonts, the menu and the screen are set up.
		// Its app properties supply the window title a few lines below.
		ppMIDlet = new GenericReader(this);

		// Larger forms (both sides over 400) get a wider scroll bar and larger font sizes; all
		// others get 5 pixels and the smaller sizes.
		if (this.Height > 400 && this.Width > 400)
		{
			//high-res displays like PPC6800
			SCROLLBAR_WIDTH = 10;

			MFont.setFontSize(11, 13, 0x10);
		}
		else
		{
			SCROLLBAR_WIDTH = 5;
			MFont.setFontSize(10, 12, 15);
		}

		MinimizeBox = false;
		Text = ppMIDlet.getAppProperty("APPLICATION-TITLE-UNDER-TASKMANAGER");
	
		//init the native menu
		pp_canvas_width = Width;
		pp_canvas_height = Height;
		initNewNativeMenu();

		// The menu bar takes its share of the window once the window exists; what is left is the
		// canvas (on the phone the form itself shrinks, here its client area does).
		CreateHandle();
		// Once the handle exists, the menu bar has taken its space, so the canvas height becomes
		// the client height.
		pp_canvas_height = ClientSize.Height;

		//// new start show some scrollbar.
		msSinceScrollBarShown = SCROLLBAR_HIDE_IN_MSECONDS;


		canvasPaused = false;
		_backOnLeft = true;
		leftSoftKey = KEY_LEFT_SOFT;
		rightSoftKey = KEY_RIGHT_SOFT;
		backKey = KEY_CLEAR;
		clearKey = KEY_CLEAR;
		try
		{
			// A missing greyout image is tolerated; GREYOUT stays null and greyOutScreen draws
			// nothing.
			GREYOUT = Sybevo.EVLADEX.Burro.Image.createImage("greyout_huge");
		}
		catch(Exception e)
		{
		}
		//paging		
		backStack = new System.Collections.Stack();
		goingBack = false;
		inTransition = false;
		resumingFromNative = false;

		isLandscape = (pp_canvas_width > pp_canvas_height);
	    sizeChanging = false;
	    fullScreenFooled = false;
		
	    // ppScreen starts at PP_GLOBAL, so unless the reader created above has already set a
	    // screen, the splash screen is shown first.
	    if (ppScreen == PP_GLOBAL)
	    {
			Component.MIDLET = ppMIDlet;
			// Both keys were just set to KEY_CLEAR (15), so this evaluates to false.
			MemoryThreeTap.LEFT_DELETE = (clearKey == 0) && (backKey == 0);
			ppSetScreen(PP_SCREEN_SYBEVO);
	    }
		startDrawThread();
		exiting = false;
		visible = true;
		// deviceModel is read last. The key handlers compare its prefix on every key.
		deviceModel = ppMIDlet.getDeviceModel();
	}

	public void initNewNativeMenu()
	{
		// The left item is added before the right one. resetMenuLabels keeps that same order when
		// it refills the menu.
		Menu = new MainMenu();
		_nativeLeftMenuItem = new MenuItem();
		_nativeRightMenuItem = new MenuItem();

		_nativeLeftMenuItem.Click += new System.EventHandler(this.nativeLeftMenuItemClick);
		_nativeRightMenuItem.Click += new System.EventHandler(this.nativeRightMenuItemClick);

		this.Menu.MenuItems.Add(_nativeLeftMenuItem);
		this.Menu.MenuItems.Add(_nativeRightMenuItem);
	}

	public void ppSetScreen(int ppNewScreen)
	{
		// The old screen is exited and disposed before the new one is built, all under PAINT_LOCK,
		// so draw() never sees a half-replaced screen. The home screen is built from showing and
		// underlayPage, so goHome sets those first. An id with no case leaves currScreen null.
		lock ( PAINT_LOCK )
		{
			if (currScreen != null)
			{
				currScreen.exit();
				currScreen.Dispose();
				currScreen = null;
				System.GC.Collect();
			}
			ppScreen = ppNewScreen;

			switch (ppScreen)
			{
				case PP_SCREEN_SYBEVO:
					currScreen = new SybeVoSplash(this);
					break;
				case PP_SCREEN_HOME:
					currScreen = new PageScreen(this, showing, underlayPage);
					showScrollBar();
					break;
				case PP_SCREEN_OUTRO:
					// The outro closes any popup, resuming the canvas, before it is shown.
					hidePopup();
					currScreen = new Outro(this);
					break;
			}
		}
	}
	
	  public int getLSK()
		{
			return leftSoftKey;
		}
		
		public int getRSK()
		{
			return rightSoftKey;
		}
		
		public bool backOnLeft()
		{
			return _backOnLeft;
		}
		
		public int getBackKey()
		{
			return backKey;
		}
		
		public int getClearKey()
		{
			// Returns the constant, which matches the clearKey field set in the constructor.
			return KEY_CLEAR;
		}
		
		public bool hasLeftSoftkey()
	{
		return !(leftSoftKey == 0);
	}

	//draws a greyed gradient across the screen
	public void greyOutScreen(Sybevo.EVLADEX.Burro.Graphics g)
	{
	    if (GREYOUT != null)
	    {
		int rwidth = GREYOUT.getWidth();
		int rheight = GREYOUT.getHeight();
		int x = 0;
		int y = 0;
		while (y < this.pp_canvas_height)
		{
		    g.drawImage(GREYOUT, x, y, Burro.Graphics.TOP | Burro.Graphics.LEFT);

		    x += rwidth;
		    if (x >= this.pp_canvas_width)
		    {
			x = 0;
			y += rheight;
		    }
		}
	    }
	}
	
	public void showLoading()
	{
		showLoading(false);
	}
	
	/// <summary>
	/// A suppressed call leaves the flag unchanged; it does not clear a loading state that is
	/// already showing.
	/// </summary>
	public void showLoading(bool supress)
	{
		if (!supress)
		{
			_showingNativeLoading = true;
		}
	}
	
	public void hideLoading()
	{
		_showingNativeLoading = false;
	}

	public void hidePopup()
	{
		hidePopup(true);
	}
	
	/// <summary>
	/// If a resuming popup is up, it is closed, optionally resuming the canvas, and an error popup
	/// beneath it is closed too; a non-error popup stays. Otherwise the ordinary popup is closed.
	/// The page's soft-key labels are then refreshed and a repaint is requested.
	/// </summary>
	public void hidePopup(bool _resume)
	{
		if (resumingPopup != null)
		{
		    if (_resume)
		    {
			this.resume();
		    }
		    
			if (popUpMessage != null && popUpMessage.isError())
			{
				popUpMessage.exit();
				popUpMessage = null;
			}
		    resumingPopup.exit();
		    resumingPopup = null;
		}
		else if (popUpMessage != null)
		{
		    popUpMessage.exit();
		    popUpMessage = null;
		}
		
	    	if (currScreen is PageScreen)
	    	{
			((PageScreen) currScreen).resetMenuLabels();
	    	}
		setNeedsRepaint();
	}


    public delegate void doPOPUP_errorshow(string message);
	/// <summary>
	/// Ignored while a visible video player covers the canvas. Any current popup is closed, with
	/// the canvas resumed, before the new one is created.
	/// </summary>
	public void POPUP_errorshow(string message)
    {
		if (axWindowsMediaPlayer1 != null  && ! axWindowsMediaPlayer1.uiMode.Equals("invisible"))
		{
			return;
		}		
		hidePopup();
		popUpMessage = new Popup(this, message);

    }

    public void POPUP_show(string message, string quitURL)
    {
		if (axWindowsMediaPlayer1 != null  && ! axWindowsMediaPlayer1.uiMode.Equals("invisible"))
		{
			return;
		}		
		hidePopup();
		popUpMessage = new Popup(this, message, quitURL);
    }

    public delegate void doPOPUP_showWithRequest(Request r);
    public void POPUP_show(Request r)
    {
		if (axWindowsMediaPlayer1 != null  && ! axWindowsMediaPlayer1.uiMode.Equals("invisible"))
		{
			return;
		}		
		hidePopup();
		popUpMessage = new Popup(this, r);
    }

    public delegate void doRESUMING_POPUP_show(string message);
    /// <summary>
    /// Closes existing popups without resuming the canvas, then creates the resuming popup. This
    /// Popup constructor takes the message first, unlike the ordinary popups.
    /// </summary>
    public void RESUMING_POPUP_show(string message)
    {
		if (axWindowsMediaPlayer1 != null  && ! axWindowsMediaPlayer1.uiMode.Equals("invisible"))
		{
			return;
		}		
		hidePopup(false);
		resumingPopup = new Popup(message, this);
    }

    ///Paging methods
    public void addBack(Request r)
    {
	// Null requests are not stored.
	if (r != null)
	{
	    backStack.Push(r);
	}
    }

    public bool hasBack()
    {
	return backStack.Count != 0;
    }

    /// <summary>
    /// goingBack is set before the request, so doTransition and goHome treat the page that arrives
    /// as a backward move. The entry is popped only if getPage reports success; otherwise it stays
    /// on top for another try.
    /// </summary>
    public void goBack()
    {
	if (backStack.Count != 0)
	{
	    goingBack = true;
	    if (ppMIDlet.getPage((Request) backStack.Peek(), false))
	    {
		backStack.Pop();
	    }
	}
    }

	public void pause() 
	{
		// canvasPaused makes repeated calls do nothing until resume(). Pausing also ends any slide
		// at once.
		if (currScreen != null && !canvasPaused)
		{
			canvasPaused = true;
			currScreen.pause();
			forceEndTransition();
		}
	}
		
	/// <summary>
	/// Moves the page that was sliding by the offset still left, then promotes the waiting page.
	/// For example, on a 240-wide forward slide, the waiting page starts shifted by 240; after ten
	/// steps of 9, 150 is left, and shifting by -150 puts it in place.
	/// </summary>
	private void forceEndTransition()
	{
		if (inTransition)
		{
			switch (transitionType)
			{
				case -128:
					if (goingBack)
					{
						showing.shiftPage(-transitionShiftX, -transitionShiftY);
					}
					else
					{
						waiting.shiftPage(-transitionShiftX, -transitionShiftY);
					}
				break;
				case 64:
					waiting.shiftPage(-transitionShiftX, -transitionShiftY);
				break;
			}
			inTransition = false;
			goHome();
		}
	}
	
	/// <summary>
	/// Resumes only a paused screen, and clears the reader's image-map callback before doing so.
	/// </summary>
	public void resume()
	{
		if (currScreen != null && canvasPaused)
		{
			canvasPaused = false;
			ppMIDlet._imageMapCallback = null;
			currScreen.resume();
		}
	}

    public void setTransition(bool transition)
    {
	hasTransitions = transition;
    }

    public void setSpecialVideoPaint(bool special)
    {
	specialVidPaint = special;
    }

    public void parseLoading(IncomingMsgResponseLoading load)
    {
    }

    public void firstPassComplete(Page p)
    {
		// A page that was stored earlier but never shown is replaced by this one.
		waiting = p;
    }

    /// <summary>
    /// Does nothing without a waiting page or while a slide is running. A refresh shows the page at
    /// once and ends the loading state only if it came from a size change. Otherwise the page
    /// slides in when doTransition starts a slide, or is shown at once, and loading is hidden
    /// either way.
    /// </summary>
    public void showPage(bool refresh)
    {
		if (waiting == null || inTransition) 
		{
			return;
		}
		// this a fix for landscape mode after 
		// selecting some fullscreen video's
		if ( waiting.getWidth() < pp_canvas_width)
		{
			// A page narrower than the canvas is centred. For example, a 240-wide page on a
			// 320-wide canvas shifts right by (320 − 240) >> 1, which is 40. The vertical centring
			// leaves the footer's height out.
			int screenX = pp_canvas_width - waiting.getWidth();
                	screenX = screenX >> 1;
                	int screenY = pp_canvas_height - waiting.getFooter().getHeight() - waiting.getHeight();
                	screenY = screenY >> 1;
                	waiting.shiftPage(screenX, screenY);
		}

		if (refresh)
		{
		    goHome();
		    if (sizeChanging)
		    {
			sizeChanging = false;
			hideLoading();
		    }
		}
		else
		{
		    if (!doTransition())
		    {
			//no transition, load page.
			goHome();
		    }
		    hideLoading();
		}
    }

    //////Private methods

    private void goHome()
    {
		// Promotes the waiting page to the shown page; callers ensure a waiting page exists. A
		// page narrower than the canvas keeps the previous page as an underlay drawn beneath it. A
		// full-width page drops the underlay and sets its scroll-bar index.
		if (waiting.getWidth() != pp_canvas_width)
		{
			underlayPage = showing;
		}
		else
		{
			underlayPage = null;
			waiting.setScrollBarIndexHeight();
		}

		showing = waiting;
		waiting = null;
		goingBack = false;
		
		// A new PageScreen is built from the new page and its underlay each time a page is shown.
		ppSetScreen(PP_SCREEN_HOME);
		// The soft keys take the labels of the page now shown (a page parsed ahead, or one with no
		// footer, does not change them).
		if (!isPopupShowing())
		    showing.resetMenuLabels();
		
		ppMIDlet.startPrefetch();
    }

    /// <summary>
    /// Returns false when transitions are off or the type is 0, and the caller then shows the page
    /// at once. The slide type comes from the page being left when going back, and from the
    /// arriving page otherwise. The arriving page is pushed a full canvas width off screen before
    /// it is registered with the page screen, except for a backward -128 slide, which moves the
    /// shown page instead.
    /// </summary>
    private bool doTransition()
    {
	if (hasTransitions)
	{
	    transitionType = ((goingBack) ? showing.getTransition() : waiting.getTransition());
	    sbyte paintMode = -1;

	    switch (transitionType)
	    {
		case 0:
		    return false;
		case -128:
		    transitionShiftX = (goingBack) ? -pp_canvas_width : pp_canvas_width;
		    transitionShiftY = 0;
		    if (!goingBack)
		    {
			paintMode = 1;
			waiting.shiftPage(transitionShiftX, transitionShiftY);
		    }
		    else
		    {
			paintMode = 0;
		    }
		    break;
		case 64:
		    paintMode = 1;
		    transitionShiftX = (goingBack) ? -pp_canvas_width : pp_canvas_width;
		    transitionShiftY = 0;
		    //temporarily shift the waiting page offscreen
		    waiting.shiftPage(transitionShiftX, transitionShiftY);
		    break;
	    }
	    inTransition = true;
	    if (currScreen is PageScreen)
	    {
		((PageScreen) currScreen).addTransitionPage(waiting, paintMode);
	    }

	    return true;
	}
	return false;
    }

    private void calculate()
    {
	// Runs on the draw thread each tick. Each step moves 1/25 of the canvas width, capped at the
	// distance left. For example, a 240-wide forward slide starts at 240 and moves 9 a tick
	// (240/25), so after 26 ticks 6 is left and the 27th tick moves 6.
	lock ( calculateLock )
	{
	    if (inTransition)
	    {
		int moveX = (goingBack) ? System.Math.Min(-transitionShiftX, (pp_canvas_width/25)) : -System.Math.Min(transitionShiftX, (pp_canvas_width/25));
		// Slides are set up with no vertical shift, so both sides of this evaluate to 0.
		int moveY = (goingBack) ? System.Math.Min(-transitionShiftY, (pp_canvas_height/25)) : -System.Math.Min(transitionShiftY, (pp_canvas_height/25));
		switch (transitionType)
		{
		    case -128:
			if (goingBack)
			{
			    showing.shiftPage(moveX, moveY);
			}
			else
			{
			    waiting.shiftPage(moveX, moveY);
			}
			break;
		    case 64:
			waiting.shiftPage(moveX, moveY);
			showing.shiftPage(moveX, moveY);
			break;
		}
		transitionShiftX += moveX;
		transitionShiftY += moveY;

		// The slide ends only when both axes reach exactly zero. Capping each step at the distance
		// left makes sure the last step lands on zero.
		if (transitionShiftX == 0 && transitionShiftY == 0) {
		    inTransition = false;
		    goHome();
		}
		
	    }
	    else
	    {
		    // Outside a slide, the shown page is ticked only if it asks for ticks, no loading
		    // state is showing and no popup is up.
		    if (showing != null && showing.hasTick() && !_showingNativeLoading
				  && ! popupShowing())
		    {
			    showing.tick();
		    }
	    }
	}
    }

	private bool popupShowing()
	{
		return popUpMessage != null || resumingPopup != null;
	}

    public Request popBack()
    {
	Request r = null;
	// Returns null on an empty stack.
	if (backStack.Count != 0)
	{
	    r = (Request) backStack.Pop();
	}
	return r;
    }

    public delegate void DoAddingNativeInputBox(string name, int x, int y, int width, int height, string text, int maxLength, int selColor, int unselColor);
    public void addingNativeInputBox(string name, int x, int y, int width, int height, string text, int maxLength, int selColor, int unselColor)
    {
    	// Waits on the UI thread with Invoke, so the text box exists by the time the call returns.
    	// The name is what repositionControls uses to find the box later.
    	if (this.InvokeRequired)
    	{	
	    DoAddingNativeInputBox dAdd = new DoAddingNativeInputBox(this.addingNativeInputBox);
	    this.Invoke(dAdd, 
	    		new object[] {name,
	    				x, 
	    				y, 
	    				width, 
	    				height, 
	    				text, 
	    				maxLength, 
	    				selColor, 
	    				unselColor
	    				});
	    return;
    	}
    	System.Windows.Forms.TextBox tBox = new System.Windows.Forms.TextBox();
		tBox.MaxLength = maxLength;
		tBox.Text = text;
		tBox.Width = width;
		tBox.Height = height;
		tBox.Left = x;
		tBox.Top = y; //offset the scrollbar
		tBox.Name = name;
		
		//TextBox need color as int!
		tBox.ForeColor = Color.FromArgb(selColor);
		tBox.BackColor = Color.FromArgb(unselColor);
		
    	this.Controls.Add(tBox);
    }
    
    public delegate void DoRepositionControls(string name, int x, int y);
    /// <summary>
    /// Looks up a control by name; the loop has no break, so the last matching control wins. The
    /// control is moved only if its top edge changes, so a change in x alone is not applied.
    /// </summary>
    public void repositionControls(string name, int x, int y)
    {
    	if (this.InvokeRequired)
    	{	
		    DoRepositionControls dReposition = new DoRepositionControls(this.repositionControls);
		    this.Invoke(dReposition, 
		    		new object[] {name,
		    				x, 
		    				y
		    				});
		    return;
    	}
    	System.Windows.Forms.Control c = null;
    	for (int i=0; i<this.Controls.Count; i++)
    	{
    		if (this.Controls[i].Name.Equals(name))
    		{
    			   c = this.Controls[i];
    		}
    	}

    	if (c != null && c.Top != y)
    	{
			c.Left = x;
			c.Top = y; //offset the scrollbar
    	}
    }
    
    public delegate void DoClearControls();
    public void clearControls()
    {
    	if (this.InvokeRequired)
    	{	
    		DoClearControls dclear = new DoClearControls(this.clearControls);
    		this.Invoke(dclear);
    		return;
    	}
    	// Removes every child control on the form, not only the text boxes.
    	this.Controls.Clear();
    }
    /// <summary>
    /// Runs the left soft-key code under the menu lock, then asks the page for a repaint.
    /// </summary>
    public void nativeLeftMenuItemClick(System.Object sender, System.EventArgs e)
    {
    	 lock (_menuKeyPressLock)
    	 {
    	  	keyPressed(leftSoftKey);
    	 }
	  setNeedsRepaint();
    }
    
    public void nativeRightMenuItemClick(System.Object sender, System.EventArgs e)
    {
	  lock (_menuKeyPressLock)
    	 {
		  keyPressed(rightSoftKey); 
		 }
		 setNeedsRepaint();
    }


    public delegate void DoResetMenuLabels(string left, string right);
    /// <summary>
    /// Runs later on the UI thread through BeginInvoke, so callers do not wait for it. Both items
    /// are recreated with fresh handlers. A null label gives an empty, disabled item, and other
    /// labels get an "&amp;" prefix, which is what the CLOSE checks compare against.
    /// </summary>
    public void resetMenuLabels(string left, string right)
    {
    	if (this.InvokeRequired)
    	{
		DoResetMenuLabels dResetMenuLabels = new DoResetMenuLabels(this.resetMenuLabels);
		this.BeginInvoke(dResetMenuLabels, new object[]{left, right});
		return;
	}
	lock(_resetMenuLock)
	{		
		_isResetingMenu = true;
		
   		// The same MainMenu is kept and refilled: a MainMenu put in place of another once the
   		// window is shown is not drawn (Mono), and its items could not be clicked.
   		Menu.MenuItems.Clear();
   		_nativeLeftMenuItem = new MenuItem();
		_nativeRightMenuItem = new MenuItem();

		_nativeLeftMenuItem.Click += new System.EventHandler(nativeLeftMenuItemClick);
		_nativeRightMenuItem.Click += new System.EventHandler(nativeRightMenuItemClick);

	    if (Menu != null)
	    {
			if (left != null)
			{
				_nativeLeftMenuItem.Text = "&" + left;
				_nativeLeftMenuItem.Enabled = true;
			}
			else
			{
				_nativeLeftMenuItem.Text = "";
				_nativeLeftMenuItem.Enabled = false;
			}
			if (right != null)
			{
				_nativeRightMenuItem.Text = "&" + right;
				_nativeRightMenuItem.Enabled = true;
			}
			else
			{
				_nativeRightMenuItem.Text = "";
				_nativeRightMenuItem.Enabled = false;
			}
	    }
	    
	    
	    Menu.MenuItems.Add(_nativeLeftMenuItem);
	    Menu.MenuItems.Add(_nativeRightMenuItem);
		
		_isResetingMenu = false;
	}
    }
    
    public void setScrollBarIndexHeight(int indexHeight)
	{
		_indexHeight = indexHeight;
	}
	
	public void setScrollBarHeight(int scrollBarHeight)
	{
		_scrollBarHeight = scrollBarHeight;
	}
	
	public void setScrollBarFadeColor(int color)
	{	
		_scrollBarFadeColor = color;
	}
	
	/// <summary>
	/// Draws the thumb at the right edge with its bottom at _indexHeight. For example, with a
	/// 240-wide canvas, a width of 5, an index of 150 and a height of 50, it fills (235, 100, 5,
	/// 50) in dark grey and outlines it in a lighter grey.
	/// </summary>
	public void drawScrollBar(Sybevo.EVLADEX.Burro.Graphics g)
	{
        g.setColor(0x555555);
        g.fillRect(pp_canvas_width-SCROLLBAR_WIDTH, _indexHeight-_scrollBarHeight, SCROLLBAR_WIDTH, _scrollBarHeight);
        g.setColor(0xaaaaaa);
        g.drawRect(pp_canvas_width-SCROLLBAR_WIDTH, _indexHeight-_scrollBarHeight, SCROLLBAR_WIDTH, _scrollBarHeight);

	}
	public void clearBack()
	{
	    backStack.Clear();
	}

	/// <summary>
	/// Pops up to number entries and stops early once the stack is empty.
	/// </summary>
	public void clearBack(int number)
	{
	    for (; number > 0 && backStack.Count != 0; number--)
	    {
		backStack.Pop();
	    }
	}

	/// <summary>
	/// ToArray lists the stack from the top down. Popping everything above r leaves r on top. For
	/// example, with A, B and r from the top, i becomes 2, so A and B are popped and r stays.
	/// </summary>
	public void clearBack(Request r)
	{
	    if (backStack.Contains(r))
	    {
		int i = 0;
		object[] requests = backStack.ToArray();
		for (; i < backStack.Count; i++)
		{
		    if (r.Equals(requests[i]))
		    {
			break;
		    }
		}
		for (; i > 0; i--)
		{
		    backStack.Pop();
		}
	    }
	}

	public delegate void doClearMediaControl();
	/// <summary>
	/// The draw thread is stopped on the calling thread before the call is handed to the UI thread.
	/// The player is removed and closed, and the buffer is rebuilt at the current size. The rebuild
	/// is forced because the width has not changed. Focus then returns to the form, the draw loop
	/// restarts and the page's soft keys are refreshed.
	/// </summary>
	public void clearMediaControl() {
	    this.stopDrawThread();
	    if (InvokeRequired) {
		doClearMediaControl dClear = new doClearMediaControl(this.clearMediaControl);
		this.BeginInvoke(dClear);
		return;
	    }
	    if (axWindowsMediaPlayer1 != null)
	    {
			this.Controls.Remove(axWindowsMediaPlayer1);
			try
			{
				axWindowsMediaPlayer1.Ctlcontrols.stop();
				
				axWindowsMediaPlayer1.close();
				
				axWindowsMediaPlayer1 = null; 
			}
			catch(System.Exception e)
			{
			}
			finally
                    {
               		axWindowsMediaPlayer1 = null;
               		sizeChanged(pp_canvas_width, pp_canvas_height, true);
            		}
			
	    }
		Focus();
               this.startDrawThread();
               ((PageScreen)currScreen).resetMenuLabels();
        
	    
	}

	public delegate void doShowMediaControl(bool showPlayer, string source);
	/// <summary>
	/// Ignored once closing has cleared visible. The call then runs later on the UI thread. One
	/// player is created and reused. A video player fills the canvas, and its URL is overridden by
	/// the Video-URL property when that property is set. An audio player has zero size, is
	/// "invisible" and starts playing at once; its URL is overridden by Audio-URL.
	/// </summary>
	public void showMediaControl(bool showPlayer, string source) {
            if(!visible)
                return;
	    if (InvokeRequired) {
			doShowMediaControl dShow = new doShowMediaControl(this.showMediaControl);
			this.BeginInvoke(dShow, new object[]{showPlayer, source});
			return;
	    }
	    try
	    {
	    	System.Windows.Forms.Cursor.Current = Cursors.Default;
			if (axWindowsMediaPlayer1 == null)
			{
				axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
				axWindowsMediaPlayer1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.axWindowsMediaPlayer1_KeyDown);
				axWindowsMediaPlayer1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.axWindowsMediaPlayer1_KeyPress);
			}
			axWindowsMediaPlayer1.settings.autoStart = true;

			if (showPlayer)
			{
			    string newSource;
			    if ((newSource = ppMIDlet.getAppProperty("Video-URL")) != null)
			    {
					source = newSource;
			    }
			    axWindowsMediaPlayer1.URL = source;
			    axWindowsMediaPlayer1.settings.enableErrorDialogs = true;	
			    axWindowsMediaPlayer1.settings.volume = 100;

			    axWindowsMediaPlayer1.Location = new Point(0,0);
			    axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
			    axWindowsMediaPlayer1.Size = new Size(pp_canvas_width, pp_canvas_height);
			    
			    this.Controls.Add(axWindowsMediaPlayer1);
			    axWindowsMediaPlayer1.Resize += new System.EventHandler(this.axWindowsMediaPlayer1_Resize);
			    axWindowsMediaPlayer1.ErrorEvent += new System.EventHandler(this.axWindowsMediaPlayer1_Error);
			    axWindowsMediaPlayer1.StatusChange += new System.EventHandler(this.axWindowsMediaPlayer1_StatusChange);
			    
			    this.setVideoMode();
			}
			else
			{
				string newSource;
			    if ((newSource = ppMIDlet.getAppProperty("Audio-URL")) != null)
			    {
					source = newSource;
			    }
			    axWindowsMediaPlayer1.URL = source;
			    axWindowsMediaPlayer1.settings.volume = 100;
			    axWindowsMediaPlayer1.Location = new Point(0,0);
			    axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
			    axWindowsMediaPlayer1.Size = new Size(0, 0);
		   	    axWindowsMediaPlayer1.settings.enableErrorDialogs = true;
			    this.Controls.Add(axWindowsMediaPlayer1);
			    axWindowsMediaPlayer1.uiMode = "invisible";				
			    axWindowsMediaPlayer1.Resize += new System.EventHandler(this.axWindowsMediaPlayer1_Resize);
			  	axWindowsMediaPlayer1.PositionChange += new AxWMPLib._WMPOCXEvents_PositionChangeEventHandler(this.axWindowsMediaPlayer1_PositionChange);
			    axWindowsMediaPlayer1.StatusChange += new System.EventHandler(this.axWindowsMediaPlayer1_StatusChange);
			    axWindowsMediaPlayer1.Ctlcontrols.play();
			    // The canvas stays visible behind audio, so drawing resumes at the lowest
			    // priority.
			    this.startDrawThread(ThreadPriority.Lowest);
			}
	    }
	    catch (System.Exception e)
	    {
			System.Console.WriteLine(e.Message);
	    }
	}

	private void axWindowsMediaPlayer1_PositionChange(object sender, AxWMPLib._WMPOCXEvents_PositionChangeEvent e)
	{
		System.Console.WriteLine(e);
	}

	/// <summary>
	/// Every key typed into the player is marked handled and written to the console.
	/// </summary>
	public void axWindowsMediaPlayer1_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
	{
	    System.Console.WriteLine(e);
	    e.Handled = true;
	}

	public void axWindowsMediaPlayer1_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
	{
	    System.Console.WriteLine(e);
	    e.Handled = true;
	}

	/// <summary>
	/// Raises the volume in steps of 20 only while it is at most 80, so it never goes above 100.
	/// For example, 80 becomes 100, while 90 stays at 90.
	/// </summary>
	public void mediaVolumeUp()
	{
		if (axWindowsMediaPlayer1 != null)
		{
			if (axWindowsMediaPlayer1.settings.volume <= 80)
			{
				axWindowsMediaPlayer1.settings.volume += 20;
			}
		}
	}

	/// <summary>
	/// Lowers the volume in steps of 20 only while it is at least 20, so it never goes below 0. For
	/// example, 20 becomes 0, while 10 stays at 10.
	/// </summary>
	public void mediaVolumeDown()
	{
		if (axWindowsMediaPlayer1 != null)
		{
			if (axWindowsMediaPlayer1.settings.volume >= 20)
			{
				axWindowsMediaPlayer1.settings.volume -= 20;
			}
		}
	}

	public void axWindowsMediaPlayer1_Resize(Object sender, EventArgs args)
	{
		setVideoMode();
	}

	/// <summary>
	/// Skipped for the audio-only player. Screens rotated 270 or 180 degrees read
	/// Video-Landscape-Full-Screen; any other rotation reads Video-Portrait-Full-Screen. Exactly
	/// "true" gives full screen with no player controls; any other value gives windowed playback
	/// with full controls.
	/// </summary>
	public void setVideoMode()
	{
		if (axWindowsMediaPlayer1.uiMode.Equals("invisible"))
		{
			return;
		}
		string fullscreenProperty;
	    
	    if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270 || Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle180)
	    {
		fullscreenProperty = ppMIDlet.getAppProperty("Video-Landscape-Full-Screen");
		if (fullscreenProperty != null && fullscreenProperty.Equals("true"))
		{
		    axWindowsMediaPlayer1.fullScreen = true;
		    axWindowsMediaPlayer1.uiMode = "none";
		    return;
		}
		
		axWindowsMediaPlayer1.fullScreen = false;
		axWindowsMediaPlayer1.uiMode = "full";
		return;
	    }

	    fullscreenProperty = ppMIDlet.getAppProperty("Video-Portrait-Full-Screen");
	    if (fullscreenProperty != null &&  fullscreenProperty.Equals("true"))
	    {
		axWindowsMediaPlayer1.fullScreen = true;
		axWindowsMediaPlayer1.uiMode = "none"; 
		return;
	    }
	    
	    axWindowsMediaPlayer1.fullScreen = false;
	    axWindowsMediaPlayer1.uiMode = "full";

	}
	
	/// <summary>
	/// The "Playing" status resets the error count. A pending resume starts playback once, on the
	/// next "Ready" status.
	/// </summary>
	public void axWindowsMediaPlayer1_StatusChange(Object sender, EventArgs args)
	{
		if ( axWindowsMediaPlayer1 != null )
		{
			if (axWindowsMediaPlayer1.status.Equals("Playing") )
			{
				mediaErrorCount = 0;
			}
			else
			{
				if (_needResumePlay && axWindowsMediaPlayer1.status.Equals("Ready"))
				{
					axWindowsMediaPlayer1.Ctlcontrols.play();
					_needResumePlay = false;
				}
			}
		}
	}
	
	public void axWindowsMediaPlayer1_OpenStateChange(Object sender, AxWMPLib._WMPOCXEvents_OpenStateChangeEvent evt)
	{

	}

	/// <summary>
	/// Counts each player error. From the third error on, a modal exit dialog is shown; OK quits
	/// the reader.
	/// </summary>
	public void axWindowsMediaPlayer1_Error(Object sender, EventArgs args)
	{
		mediaErrorCount = (byte) (mediaErrorCount + 1);

		if ( ! messageBoxCurrentlyShowing && (mediaErrorCount >=3 ) )
		{
			// Errors raised while the dialog is open show no second one.
			messageBoxCurrentlyShowing = true;
			DialogResult result = MessageBox.Show("No connection currently available. Please try again later. Press OK to exit.", "Error");
			messageBoxCurrentlyShowing = false;
			if (DialogResult.OK == result)
			{
				ppMIDlet.quit();
			}
		}
	}

	public void setMediaVolume(int volume)
	{
		// The value goes to the player without a range check.
		if (axWindowsMediaPlayer1 != null)
			{
				axWindowsMediaPlayer1.settings.volume = volume;
			}
	}

	public int getMediaVolume()
	{
		if (axWindowsMediaPlayer1 == null)
		{
			return 0;
		}
		return axWindowsMediaPlayer1.settings.volume;
	}

	public long getMediaTime()
	{
		if (axWindowsMediaPlayer1 == null)
		{
			return 0L;
		}
		try
		{
			// The player reports its position in seconds as a double; the cast drops the fraction,
			// so 12.9 becomes 12.
			return (long) axWindowsMediaPlayer1.Ctlcontrols.currentPosition;
		}
		catch(ArgumentException e)
		{
		    return 0L;
		}
	}

	/// <summary>
	/// Returns 0 in every case, with or without a player.
	/// </summary>
	public long getDuration()
	{
		if (axWindowsMediaPlayer1 == null)
		{
			return 0L;
		}
		try
		{
			return 0L;
		}
		catch(ArgumentException e)
		{
		    return 0L;
		}
	}

	public void mediaPause()
	{
		if (axWindowsMediaPlayer1 != null)
		{
                    // If pausing throws, the player is stopped instead.
                    try
                    {
			axWindowsMediaPlayer1.Ctlcontrols.pause();
                    }
                    catch(Exception e)
                    {
                        axWindowsMediaPlayer1.Ctlcontrols.stop();
                    }
		}
	}

	public void mediaPlay()
	{
		if (axWindowsMediaPlayer1 != null)
		{
			axWindowsMediaPlayer1.Ctlcontrols.play();
		}
	}

	public string getMediaStatus()
	{
	    if (axWindowsMediaPlayer1 != null)
	    {
		return axWindowsMediaPlayer1.status;
	    }

	    // Without a player, the fixed text "UNKNOWN" is returned.
	    return "UNKNOWN";
	}

	public bool isPopupShowing()
	{
	    return resumingPopup != null || popUpMessage != null;
	}

	public delegate void DoAddWebViewComponent(WebViewComp wvc);
	/// <summary>
	/// Waits on the UI thread with Invoke. A new browser is created on each call and placed at the
	/// component's bounds. It loads the source URL when one is given, and the inline HTML when the
	/// source is empty.
	/// </summary>
	public void addWebViewComponent(WebViewComp wvc)
	{
		if (InvokeRequired)
		{
			DoAddWebViewComponent dWVC = new DoAddWebViewComponent(addWebViewComponent);
			this.Invoke(dWVC, new object[]{wvc});
			return;
		}
		
		//generate new webviewcomponent
		webBrowser = new System.Windows.Forms.WebBrowser();
		
		webBrowser.Left = wvc.getXPos();
		webBrowser.Top = wvc.getYPos();
		webBrowser.Width = wvc.getWidth();
		webBrowser.Height = wvc.getHeight();
		webBrowser.Navigating += new WebBrowserNavigatingEventHandler(webBrowser_Navigating);
		if (!"".Equals(wvc.getSource()))
		{
			webBrowser.Url = new System.Uri(wvc.getSource());
		}
		else
		{
			webBrowser.DocumentText = wvc.getHtmlCode();
		}
		
		this.Controls.Add(webBrowser);
		
		
	}	
	
	/// <summary>
	/// Each navigation's path segments and host are written to the console. Navigating to the host
	/// "grrequest" stops the browser's loading.
	/// </summary>
	private void webBrowser_Navigating(Object sender, WebBrowserNavigatingEventArgs e)
	{
		
		string[] urls = e.Url.Segments;
		foreach(string s in urls)
		{
			Console.Write(s+e.Url.Host);
		}
		
		if (e.Url.Host.Equals("grrequest"))
		{
			webBrowser.Stop();
		}
	}
	
	public delegate void DoRemoveWebViewComponent();
	/// <summary>
	/// Does nothing when no browser exists. The null check is made before the call is handed to the
	/// UI thread. The browser is then removed, disposed and cleared.
	/// </summary>
	public void removeWebViewComponent()
	{
		if (webBrowser != null)
		{
			if (InvokeRequired)
			{
				DoRemoveWebViewComponent dRWVC = new DoRemoveWebViewComponent(removeWebViewComponent);
				this.Invoke(dRWVC);
				return;
			}
		    this.Controls.Remove(webBrowser);
		    webBrowser.Dispose();
		    webBrowser = null;
		}
	}
    }
}
