/*
 * Draws a media control strip and handles taps on it. The strip has a status line, a progress bar
 * with a time readout, a play/pause button and a volume bar split into tap zones. There are two
 * playback paths. Once loadPlayer(string) sets a source, play, pause, volume, time and duration
 * all go through the canvas media methods. With only bytes loaded, an inner Sound class plays them
 * asynchronously through the Windows CE PlaySound call. drawControl must run before pointerPressed
 * can hit anything, because only the drawing methods give the button and volume rectangles real
 * screen positions.
 */
using System;

using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using System.Media;
using System.IO;

using Microsoft.WindowsMobile.Forms;

using Sybevo.EVLADEX.Burro;

namespace Sybevo.EVLADEX.GenericReader
{
    class EVLADEXMediaPlayer
    {
        const sbyte COMMAND_CREATE = 1;
        const sbyte COMMAND_REALIZE = 2;
        const sbyte COMMAND_VOLUME = 3;
        const sbyte COMMAND_PREFETCH = 4;
        const sbyte COMMAND_PLAY = 5;
        const sbyte COMMAND_STOP = 6;
        const sbyte COMMAND_CLOSE = 7;
        const sbyte COMMAND_VIDEO = 8;
        const sbyte INFINITE = -1;
        const int VOLUME_ZONES = 6;

        public const sbyte PLAY_CONTROL_V2 = 1;
        public const sbyte VOLUME_CONTROL_V2 = 2;
        public const sbyte PROGRESS_CONTROL_V2 = 0x04;
        public const sbyte NO_CONTROL_V2 = 0;
        /// <summary>
        /// Equals 3: the play and volume bits without the progress bit.
        /// </summary>
        public const sbyte NO_BOTTOM_CONTROL_V2 = (sbyte)(PLAY_CONTROL_V2 | VOLUME_CONTROL_V2);

        const int VOLUME_INCREMENT = 20;

        /// <summary>
        /// Bit flags tested against PLAY_CONTROL_V2, VOLUME_CONTROL_V2 and PROGRESS_CONTROL_V2; a
        /// value of zero or below skips the whole control strip in drawControl.
        /// </summary>
        protected sbyte _style;
        protected string _playerStatus;
        protected bool _statusUpdate;
        private sbyte[] _commands;
        private sbyte _readCommand;
        private sbyte _writeCommand;
        /// <summary>
        /// Used only on the byte path; it stays null if loadPlayer(byte[], string) was never called
        /// or its load threw.
        /// </summary>
        private Sound _player;
        private bool ALWAYS_RESET;
        private bool CHECK_DURATION;
        private int _loops;
        /// <summary>
        /// A non-null value switches every method to the canvas path; while it is null, volume,
        /// time and duration all read as 0.
        /// </summary>
        private string _source;
        private int _screenHeight;
        private int _screenWidth;
        private int _sourceHeight;
        private int _sourceWidth;
        private int _xpos;
        private int _ypos;
        private bool _isVideo;
        private Stream soundStream;
        private bool _isWaveOpened;
        private int _playerPosition;
        private SoundComp _parent;
        /// <summary>
        /// Hit rectangle for the play/pause button; it stays zero-sized until drawButton sets it,
        /// so taps before the first draw fall through to the volume checks.
        /// </summary>
        private MLink button;
        private MLink[] volume;

        public EVLADEXMediaPlayer(SoundComp parent, sbyte style, int xpos, int ypos, int sourceWidth, int sourceHeight)
        {
           _parent = parent;
            _isWaveOpened = false;
            _playerPosition = 0;
            // NO_CONTROL_V2 is 0, so this makes the style -1. That fails the _style > 0 test in
            // drawControl, leaving only the video status text branch able to draw.
            if (style == NO_CONTROL_V2)
            {
                style--;
            }
            _style = style;
            _readCommand = 0;
            _writeCommand = 0;
            _sourceHeight = sourceHeight;
            _sourceWidth = sourceWidth;
            _xpos = xpos;
            _ypos = ypos;

            button = new MLink(0, 0, 0, 0);
            // Six hit zones: index 0 is the mute zone left of the bar, and 1 to 5 map to 20, 40,
            // 60, 80 and 100 percent. The count must equal VOLUME_ZONES, which bounds the loop in
            // pointerPressed.
            volume = new MLink[VOLUME_ZONES];
            volume[0] = new MLink(0, 0, 0, 0);
            volume[1] = new MLink(0, 0, 0, 0);
            volume[2] = new MLink(0, 0, 0, 0);
            volume[3] = new MLink(0, 0, 0, 0);
            volume[4] = new MLink(0, 0, 0, 0);
            volume[5] = new MLink(0, 0, 0, 0);
        }
   
        /// <summary>
        /// The mime argument is not read. The bytes are copied into a new Sound through a
        /// MemoryStream, and any exception is swallowed, leaving _player as it was.
        /// </summary>
        public void loadPlayer(byte[] data, string mime)
        {
           try
           {
               // create a memory stream to run the sounds
               MemoryStream mystream = new MemoryStream(data);
               _player = new Sound(mystream);
                
           }
           catch (Exception)
            {
            }
         }

        public void maxVolume()
        {
        }

        public void volumeUp()
        {
            // Volume exists only on the canvas path; on the byte path this does nothing.
            if (_source != null) // use device player if available
            {
                _parent.canvas.mediaVolumeUp();
            }

        }

        public void volumeDown()
        {
            if (_source != null) // use device player if available
            {
                _parent.canvas.mediaVolumeDown();
            }
        }

        public void loadPlayer(string source)
        {
            _source = source;
            
            // Called after _source is stored, so the canvas receives the new source.
            Component.MIDLET.canvas.showMediaControl(false, _source);
          
        }

        
        private void player_PositionChanged(Object sender, EventArgs args)
        {
            _playerPosition++;
        }

        private void waveOpened(Object sender)
        {
            _isWaveOpened = true;
        }

        private void waveClosed(Object sender)
        {
            _isWaveOpened = false;
        }
    
        public void play()
        {
            if(_source != null) 
            {
                // Works as a toggle: when the canvas reports the exact status string "Playing" it
                // pauses and returns; any other status resumes playback.
                if("Playing".Equals(_parent.canvas.getMediaStatus()))
                {
                    _parent.canvas.mediaPause();
                    return;
                }
                _parent.canvas.mediaPlay();
            }
            else 
            {
                // Byte path: the sound starts asynchronously and there is no pause, so repeated
                // taps start it again.
                _player.Play();
            }
        }

        /// <summary>
        /// Lays out two rows. The first holds the progress bar, a right-aligned time at x + w - 4
        /// and the status text at x + 5. The second row starts controlHeight + 2 lower. Example:
        /// font height 14 gives h 16, controlHeight 18 and radius 8; with w 200 the button sits at
        /// x0 = x + 82, so its right edge lands on the centre line.
        /// </summary>
        public void drawControl(Graphics g, int x, int y, int w, MFont font, MFont volFont, int selectColor, int unselectColor, int borderColor, bool enabled, int scroll)
        {
            int x1 = x;
            int y1 = y + 2;
            if (_style > 0)
            {
                int h = font.getHeight() + 2;
                int controlHeight = h + 2;
                int radius = (controlHeight - 2) >> 1;
                int x0 = x + ((w >> 1) - controlHeight);

                if ((_style & PROGRESS_CONTROL_V2) != 0)
                {
                    drawProgressBar(g, x1 + 2, y1, w - 4, controlHeight, selectColor, unselectColor, borderColor);
                    drawTime(g, x1 + w - 4, y1 + 3, font);
                    // Records that the progress part has been drawn.
                    _statusUpdate = true;
                }
                font.drawString(g, _playerStatus, x + 5, y1 + 3, Graphics.LEFT | Graphics.TOP);

                y1 += controlHeight + 2;
               if (hasControls())
                {
                    drawButton(g, x0, y1, controlHeight, controlHeight, selectColor, unselectColor, borderColor, enabled, scroll);
                    g.setColor(borderColor);
                    if (isPlaying())
                    {
                        // Pause Icon
                        int pw = (controlHeight - 6) >> 1;
                        g.fillRect(x0 + 2, y1 + 2, pw, controlHeight - 4);
                        g.fillRect(x0 + 4 + pw, y1 + 2, pw, controlHeight - 4);
                    }
                    else
                    {
                        // Play Icon
                        int cy, cx = x0 + (controlHeight >> 1) + (radius >> 1); 
                        cy = y1 + (controlHeight >> 1); 
                        // Each vertical line is 2i+1 tall and sits i pixels left of cx, so the
                        // triangle is widest on the left and comes to a point at cx. With
                        // controlHeight 18 and radius 8, cx is x0 + 13 and the lines span x0 + 6
                        // to x0 + 13.
                        for (int i = 0; i < radius; ++i) {       
                            g.drawLine(cx - i, cy - i, cx - i, cy + i);
                        }
                    }
                }

                if (hasVolume())
                {
                    // The volume section starts just right of the button square even when the
                    // button was not drawn.
                    x0 += (controlHeight + 2);
                    int right = x + (w - 2);
                    int y2 = y1 + (controlHeight >> 1);

                    // Draws a speaker shape. For the first half of the columns the half-height
                    // stays at radius/2, giving a box; after that m follows i and the shape
                    // flares. With radius 8: half-heights 4,4,4,4,4,5,6,7.
                    int m = radius >> 1; 
                    for (int i = 0; i < radius; ++i) {       
                        if (i >= m) {
                            m = i; 
                        }                                
                        g.drawLine(x0 + i, y2 - m, x0 + i, y2 + m);
                    }

                    x0 += (radius + 2);
                    // Moves x0 past the "*" label by the value drawString returns plus 2. The "#"
                    // label is anchored at the right edge, and the bar gets the space left between
                    // the two labels.
                    x0 += volFont.drawString(g, "*", x0, y1 + (controlHeight >> 2), Graphics.LEFT | Graphics.TOP) + 2;
                    int hashWidth = volFont.drawString(g, "#", right, y1 + (controlHeight >> 2), Graphics.RIGHT | Graphics.TOP);
               
                    drawVolume(g, x0, y1, right - x0 - 2 - hashWidth, controlHeight, selectColor, unselectColor, borderColor, 
                        enabled, scroll); 

                    y1 += controlHeight >> 2;
                }
            }
            else if (_isVideo)
            {
                font.drawString(g, _playerStatus, x + (w >> 1), y1, Graphics.HCENTER | Graphics.TOP);
            }
        }

        protected void drawButton(Graphics g, int x, int y, int w, int h, int color, int unselectColor, int borderColor, 
            bool enabled, int scroll) {
            // The hit rectangle is shifted by scroll but the drawing is not, so pointer
            // coordinates are expected in scrolled space.
            button.x = x;
            button.y = y + scroll;
            button.w = w;
            button.h = h;

            MCSS.fillRect(g, unselectColor, x, y, w, h); 
            // The select colour is painted over the unselect fill only when enabled.
            if (enabled) {
                MCSS.fillRect(g, color, x, y, w, h); 
            }
            g.setColor(borderColor);
            g.drawRect(x, y, w - 1, h - 1);
        }

        private void drawVolume(Graphics g, int x, int y, int width, int h, int color, int bgColor, int borderColor, 
            bool enabled, int scroll) 
        {
            MCSS.fillRect(g, bgColor, x, y, width, h);
            
            // Hit zones are refreshed only when enabled; when disabled they keep their last
            // positions.
            if (enabled) {
                // The mute zone is a fixed 10 pixels to the left of the bar, which overlaps the
                // "*" label drawn just before it.
                volume[0].x = x - 10 ;
                volume[1].x = x;
                volume[2].x = x; 
                volume[3].x =  x;
                volume[4].x =  x; 
                volume[5].x = x;
 
                volume[0].y = y + scroll;
                volume[1].y = y + scroll; 
                volume[2].y = y + scroll; 
                volume[3].y = y + scroll;
                volume[4].y =y + scroll; 
                volume[5].y = y + scroll;
 
                volume[0].h = h; 
                volume[1].h = h; 
                volume[2].h = h; 
                volume[3].h = h; 
                volume[4].h = h;	
                volume[5].h = h;
  
                volume[0].w = 10;
                // Every zone starts at the bar's left edge and widens in steps of a fifth.
                // Multiplying before dividing keeps integer precision: with width 150, the widths
                // are 30, 60, 90, 120 and 150.
                volume[1].w = VOLUME_INCREMENT * width / 100;
                volume[2].w = 40 * width / 100;
                volume[3].w =60 * width / 100;
                volume[4].w = 80 * width / 100;
                volume[5].w = 100 * width / 100;
             
                if ((_style & VOLUME_CONTROL_V2) != 0) { 
                    // The fill is the current level as a percentage of the width; level 60 on a
                    // 150-pixel bar fills 90 pixels.
                    MCSS.fillRect(g, color, x, y, (getLevel() * width / 100), h); 
                }
            }
            g.setColor(borderColor);    
            g.drawRect(x, y, width - 1, h - 1);   
                    
        }

        private int getLevel()
        {
            if (_source != null)
            {
                return Component.MIDLET.canvas.getMediaVolume();
            }
            else
            {
                return 0;
            }
        }

        void drawTime(Graphics g, int x, int y, MFont font)
        {
            // playerClosed returns false, so the placeholder appears only when the canvas reports
            // a negative duration or media time.
            if (playerClosed() || getDuration() < 0 || getMediaTime() < 0) {
                font.drawString(g, "--:--", x, y, Graphics.RIGHT | Graphics.TOP);
                return;
            }

            long r; 
            // A zero duration shows elapsed time; otherwise the remaining time is shown. On the
            // byte path both values are 0, so this shows 00:00.
            if (getDuration() == 0) {
                r = getMediaTime();
            } else {
                r = getDuration() - getMediaTime();
            }
            // r is split into minutes and seconds: r = 125 gives "02:05". Minutes are not capped,
            // so 100 or more prints three digits.
            String time = formatNumber(r / 60) + ":" + formatNumber(r % 60);
            font.drawString(g, time, x, y, Graphics.RIGHT | Graphics.TOP);
        }

        protected string formatNumber(long num)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(num.ToString());
            // Pads only single digits: 5 becomes "05", 12 stays "12".
            if (sb.Length < 2) {
                sb.Insert(0, "0");
            }
            return sb.ToString();
        }
    
        private long getMediaTime()
        {
            if (_source != null)
            {
                return Component.MIDLET.canvas.getMediaTime();
            }
            else
            {
                return 0;
            }
        }

        private long getDuration()
        {
            if (_source != null)
            {
                return Component.MIDLET.canvas.getDuration();
            }
            else
            {
                return 0;
            }
        }

        private void drawProgressBar(Graphics g, int x, int y, int w, int h, int color, int bgColor, int borderColor)
        {
            MCSS.fillRect(g, bgColor, x, y, w, h);
            if (!playerClosed()) {
                long t = getMediaTime();
                long d = getDuration();
                int pg = 0;
                // A duration of zero or below leaves pg at 0, so only the background is drawn and
                // there is no division by zero.
                if (d > 0) {
                    // Multiplying in long before dividing avoids int overflow. Example: t 30, d
                    // 120 gives pg 25, and on a w of 200 the fill is 50 pixels.
                    pg = (int)((t * 100) / d);
                }
                // Capping at w - 1 keeps the fill inside the border rectangle drawn below.
                MCSS.fillRect(g, color, x, y, System.Math.Min(w - 1, (w * pg / 100)), h);
            }
            g.setColor(borderColor);
            g.drawRect(x, y, w - 1, h - 1);
        }

        public bool playerClosed()
        {
            return false;

       }

        private bool hasVolume()
        {
            if (_source != null) {
                return true;
            } else {
                return false;
            }
        }

        bool hasControls() {
            // Decides whether drawControl draws the button and its icon.
            return ((_style & PLAY_CONTROL_V2) != 0);
        }

        public bool isPlaying()
        {
            // Only the parent's state is consulted, on both playback paths; it picks the pause or
            // play icon.
            return _parent.isPlaying();
        }

        public void pause(bool byControl)
        {
            // byControl is not read. On the byte path nothing is paused.
            if (_source != null) 
            {
                Component.MIDLET.canvas.mediaPause();
            }
        }

        public void pointerPressed(int x, int y)
        {
            // The button is checked first, then the mute zone, then zones 1 to 5 in order. Because
            // the zones are nested, the narrowest zone containing the tap wins: 50 pixels into a
            // 100-pixel bar misses zones 1 and 2 (20 and 40 wide) and sets volume 60.
            if (button.contains(x, y)) {
                play();
            } else if (volume[0].contains(x, y)) {
                _parent.canvas.setMediaVolume(0);
            } else {
                for (int i = 1; i < VOLUME_ZONES; ++i) {
                    if (volume[i].contains(x, y)) { 
                        _parent.canvas.setMediaVolume(VOLUME_INCREMENT * i);
                        break; 
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one sound, given either as a file name or as in-memory bytes, and plays it through
        /// the native PlaySound function.
        /// </summary>
        public class Sound
        {
            private byte[] m_soundsbytes = null;
            private string m_fileName = null;

        
            public Sound(string fileName)
            {
                //store the file name, the sound will be open and played when the client calls play
                m_fileName = fileName;
            }

            public Sound(Stream stream)
            {
                //initalize the the bytes array with the same size of the stream 
                m_soundsbytes = new byte[stream.Length];
                //read the stream into the bytes array
                stream.Read(m_soundsbytes, 0, (int)stream.Length);

            }
            //call this function to play the sound
            public void Play()
            {
                //check if the sound is file or stream
                if (m_fileName != null)
                    //play the sound from a file
                    WCE_PlaySound(m_fileName, IntPtr.Zero, (int)(Flags.SND_ASYNC | Flags.SND_FILENAME));
                else
                    //play the sound from a bytes array using the SND_MEMORY flag
                    WCE_PlaySoundsbytes(m_soundsbytes, IntPtr.Zero, (int)Flags.SND_MEMORY | (int)Flags.SND_ASYNC);
            }

            /// <summary>
            /// The same native entry point is bound twice with different first-parameter types. A
            /// string is marshalled as a file name, and a byte array is passed as the raw buffer
            /// that SND_MEMORY makes PlaySound treat as a complete wave file image.
            /// </summary>
            [DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
            private extern static int WCE_PlaySound(string szSound,
                                              IntPtr hMod, int flags);
            [DllImport("CoreDll.DLL", EntryPoint = "PlaySound", SetLastError = true)]
            private extern static int WCE_PlaySoundsbytes(byte[] szSound,
                                             IntPtr hMod, int flags);

            //enumeration for sound flags
            private enum Flags
            {
                SND_SYNC = 0x00000000,  /* play synchronously (default) */
                /// <summary>
                /// Play pairs this flag with SND_FILENAME or SND_MEMORY, so it returns without
                /// waiting for the sound to end. The byte buffer stays referenced by m_soundsbytes
                /// for as long as the Sound object lives.
                /// </summary>
                SND_ASYNC = 0x00000001,  /* play asynchronously */
                SND_NODEFAULT = 0x00000002,  /* silence (!default) if sound not found */
                SND_MEMORY = 0x00000004,  /* pszSound points to a memory file */
                SND_LOOP = 0x00000008,  /* loop the sound until next sndPlaySound */
                SND_NOSTOP = 0x00000010,  /* don't stop any currently playing sound */
                SND_NOWAIT = 0x00002000, /* don't wait if the driver is busy */
                SND_ALIAS = 0x00010000, /* name is a registry alias */
                SND_ALIAS_ID = 0x00110000, /* alias is a predefined id */
                SND_FILENAME = 0x00020000, /* name is file name */
                SND_RESOURCE = 0x00040004  /* name is resource name or atom */
            }
        }


    }
}
