/*
 * A page component that draws a sound control and drives playback from an incoming sound message.
 * When the message gives a source, pause, status and most volume changes go through the shared
 * canvas media control. Otherwise the component's own EVLADEXMediaPlayer receives the bytes that
 * loadSound delivers later. The low three config bits set the control style, which decides focus
 * and ticking, and the PLAY_NOW bit asks for playback once data arrives. swapWith lets this
 * component take over another component's player; the swapped flag then makes the next show skip
 * reloading and makes shutDown leave that player alone.
 */
#nullable disable
namespace Sybevo.EVLADEX.GenericReader
{
    using System;
    using System.Text;
    using Sybevo.EVLADEX.Burro;

    /// <summary>
    /// A page component for sound playback. With a source, it uses the canvas media control;
    /// without one, it uses its own EVLADEXMediaPlayer.
    /// </summary>
    internal class SoundComp : Component
    {
        /// <summary>
        ///  Constructor.
        /// </summary>
        public SoundComp(com.sybevo.protocol.IncomingMsgComponent comp)
        : base(comp)

        {
            canvas = MIDLET.getCanvas();
            com.sybevo.protocol.IncomingMsgSoundComp sound = comp.getSound();
            dontShutoff = false;

            // Get player info
            _source = sound.getSource();
            sbyte c = sound.getConfig();

            // Keeps the low three bits, and PLAY_NOW is one of them. A config of 5 gives style 5
            // with playback requested; a config of 4 alone gives style 4.
            style = (sbyte)(c & 7);
            loops = sound.getLoops();

            startPlaying = false;
            _font = MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_SEL);
            _volfont = MCSS.getFont(getCSSIdentifier(), MCSS.MFONT_UNSEL);
            _borderColor = MCSS.getColor(getCSSIdentifier(), MCSS.BORDER_COLOR);
            _unselectColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.UNSELECT_COLOR);
            _selectColor = MCSS.getColorPos(getCSSIdentifier(), MCSS.SELECT_COLOR);

            if (_source == null)
            {
                // With no source the style is forced to CONTROL (1), so the component is always
                // focusable and ticked.
                style = CONTROL;
            }
            // Created with zero width and height at the base position, before the empty-source
            // check below runs.
            _player = new EVLADEXMediaPlayer(this, style, xpos, ypos, 0, 0);

            // A source of "" is turned into null here, after the style was chosen. It therefore
            // keeps its config style but otherwise behaves like no source. startPlaying comes from
            // PLAY_NOW either way.
            if (!"".Equals(_source))
            {
                startPlaying = ((c & PLAY_NOW) != 0);
            }
            else
            {
                startPlaying = ((c & PLAY_NOW) != 0);
                _source = null;
            }
        }

        private bool isVideo()
        {
            return false;

        }

        public bool isPlaying()
        {
            if (_source != null)
            {
                // Only a source-backed sound can report playing, and only when the canvas status
                // string equals "Playing". An own-player sound always reports false.
                if ("Playing".Equals(Component.MIDLET.canvas.getMediaStatus()))
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        private bool hasVolume()
        {
            return true;
        }

        private void drawTime(
                        Graphics g,
                        int x,
                        int y,
                        MFont font
                        )
        {
            // if we're getting garbage back from the player
            // just keep mouth closed and accept the entry until the control is removed
            if ((playerClosed()) || (getDuration() < 0) || (getMediaTime() < 0))
            {
                font.drawString(g, "--:--", x, y, Graphics.TOP | Graphics.RIGHT);
                return;
            }
            long time;
            // With a duration of 0 the elapsed time is shown; otherwise the time remaining is
            // shown. getDuration and getMediaTime as written both return 0, so an open player
            // shows 00:00.
            if (getDuration() == 0)
            {
                time = getMediaTime();
            }
            else
            {
                time = getDuration() - getMediaTime();
            }

            // Splits seconds into minutes and seconds: 125 gives 2 and 5, drawn right-aligned at x
            // as 02:05.
            string aTime = formatNumber(time / 60) + ":" + formatNumber(time % 60);
            font.drawString(g, aTime, x, y, Graphics.TOP | Graphics.RIGHT);
        }

        private long getMediaTime()
        {
            return 0;
        }

        protected string formatNumber(long num)
        {
            StringBuilder str = new StringBuilder(Convert.ToString(num));
            // Pads a single character to two, so 5 becomes 05. 123 stays 123, and -5 stays -5
            // because it already has two characters.
            if (str.Length < 2)
            {
                str.Insert(0, "0");
            }
            return str.ToString();
        }

        public bool playerClosed()
        {
            return (_player == null);
        }

        private long getDuration()
        {
            return 0;
        }

        public void loadSound(
            com.sybevo.protocol.IncomingMsgResponseSound sound
        )
        {
            // format
            String format = sound.getContenttype();
            
            // byte array
            sbyte[] _buffer = sound.getSounddata();

            // Copies the signed bytes to unsigned ones one at a time, keeping the bit patterns, so
            // -1 becomes 255.
            byte[] bites = new byte[_buffer.Length];
            for (int i = 0; i < _buffer.Length; i++)
            {
                bites[i]= (byte)_buffer[i];
            }

            // create connection
            _player.loadPlayer(bites, format);

            // Autoplay happens only here, after data arrives, and only if PLAY_NOW was set in the
            // config.
            if (startPlaying)
            {
                play();
            }
        }

        /// <summary>
        ///  Sound was moved from the page to a soundpopup 
        /// </summary>
        /// <param name="sound">
        ///  soundpopup
        /// </param>
        public void swapWith(
                SoundComp sound
                )
        {
            // Both components are marked swapped, so the next show on each skips reloading and
            // shutDown on either leaves the shared player alone.
            sound.swapped = true;
            swapped = true;
            // grab the player
            // swap player
            _player = sound.getPlayer();
            // don't start playing
            startPlaying = false;
        }

        /// <summary>
        ///  Allows a soundpopup to basically grab this instance
        /// </summary>
        public EVLADEXMediaPlayer getPlayer()
        {
            // The donor keeps its own reference as well, so both components now point at the same
            // player.
            dontShutoff = true;
            return _player;
        }

        public bool isSoundLoaded()
        {
            // True whenever a non-empty source was given, whether or not any data has been loaded.
            return (_source != null);
        }

        #region Control Methods
        public void volumeUp()
        {
            if (_source != null)
            {
                Component.MIDLET.canvas.mediaVolumeUp();
            }
            else
            {
                _player.volumeUp();
            }
        }

        public void volumeDown()
        {
            if (_source != null)
            {
                Component.MIDLET.canvas.mediaVolumeDown();
            }
            else
            {
                _player.volumeDown();
            }
        }

        public override Request keyPressed(int gameAction, int keyCode)
        {
            // Keys are ignored unless the style is non-zero and the component has focus. Digit
            // keys are swallowed, and every path returns null, so no request is produced.
            if ((style != 0) && focused)
            {
                switch (keyCode)
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        break;
                    default:
                        // handle two tap events
                        switch (gameAction)
                        {
                            // FIRE starts playback; '#' and '*' change the volume.
                            case GenericReaderCanvas.FIRE:
                                play();
                                break;
                        }
                        switch (keyCode)
                        {
                            case '#':
                                volumeUp();
                                break;
                            case '*':
                                volumeDown();
                                break;
                        }
                        break;
                }
            }

            return null;
        }

        #endregion


        public override void pause()
        {
            // Pausing reaches only the canvas media control; for an own-player sound this method
            // does nothing.
            if (_source != null)
            {
                Component.MIDLET.canvas.mediaPause();
            }
        }

        public override bool canHaveFocus()
        {
            // Style 0 and NO_CONTROL (-1) are not focusable. The config mask itself only produces
            // values from 0 to 7.
            return (style > 0);
        }

        public override int draw(Graphics g, int scroll)
        {
            // Clears the background first, then the player draws its control at screen position
            // (page y minus scroll), highlighted when focused.
            MCSS.fillRect(g, bgcolor, xpos, ypos - scroll, width, height);
            _player.drawControl(g, xpos, ypos - scroll, width, _font, _volfont,
                                _selectColor, _unselectColor, _borderColor, focused, scroll);

            // Returns the bottom edge in page coordinates, not adjusted for scroll; ypos 40 and
            // height 20 give 60.
            return ypos + height;
        }


        /// <summary>
        ///  This component needs to be ticked (for focus control)
        /// </summary>
        /// <returns> True if the component has a control style </returns>
        public override bool canTick()
        {
            return (style > 0);
        }

        public override bool tick(int scroll)
        {
            // Returns the same style test as canTick and does no other work.
            return (style > 0);
        }

        public override Request pointerPressed(int x, int y)
        {
            // Taps are passed straight to the player, and no request is returned.
            _player.pointerPressed(x, y);
            return null;
        }

        #region Playback
        public void play()
        {
            // Playback always goes through _player. For a source-backed sound, that is the player
            // that show loaded with the source.
            _player.play();
        }

        public void setVolume(int volumeLevel)
        {
            // Sets the volume on the canvas media control whether or not a source is set.
            Component.MIDLET.canvas.setMediaVolume(volumeLevel);
        }
        #endregion

        #region Component Implementation
        public override void show()
        {
            // A swapped component skips exactly one show: the flag is cleared and the taken-over
            // player is not reloaded.
            if (swapped)
            {
                swapped = false;
                return;
            }
            if (_source != null)
            {
                _player.loadPlayer(_source);
            }
        }

        public override void shutDown()
        {
            // A swapped component leaves the player alone, and the flag is not cleared here.
            // Otherwise a source-backed sound clears the canvas media control, and an own-player
            // sound drops its player reference.
            if (!swapped)
            {
                if (_source != null)
                {
                    Component.MIDLET.canvas.clearMediaControl();
                }
                else if (_player != null)
                {
                    _player = null;
                }
            }
        }
        #endregion


        // Field //
        public GenericReaderCanvas canvas;
        /// <summary>
        /// Set by swapWith on both components, read by shutDown, and read and cleared by show.
        /// </summary>
        public bool swapped;
        protected string _playerStatus;
        protected bool _statusUpdate;
        public static bool BACK_ON_LEFT = false;
        /// <summary>
        /// Config bit that requests playback once sound data arrives; it has the same value as
        /// CONTROL_NOPROGRESS.
        /// </summary>
        private const sbyte PLAY_NOW = 4;
        private bool startPlaying;
        /// <summary>
        /// style holds the low three config bits, or CONTROL when there is no source. loops is read
        /// from the message and stored.
        /// </summary>
        private sbyte style, loops;
        /// <summary>
        /// Null means the component's own player is used; an empty string from the message is
        /// turned into null.
        /// </summary>
        private string _source;
        private MFont _font;
        private MFont _volfont;
        private int _borderColor;
        private int _unselectColor, _selectColor;

        // Player
        private EVLADEXMediaPlayer _player;
        private bool dontShutoff = false;

        public const sbyte CONTROL = 1;
        public const sbyte CONTROL_NOVOL = 2;
        public const sbyte CONTROL_NOPROGRESS = 4;
        public const sbyte NO_CONTROL = -1;
    }

}
