// Stand-in for the Windows Media Player control (AxWMPLib): a Control that keeps the player's state
// as the program drives it and raises its events, but decodes nothing; the play position is the
// time spent playing. Opening an URL checks that it can be read (a local file must exist, any other
// URL must answer a request); one that cannot be read raises ErrorEvent. Each change of the
// player's state is printed on one line.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace AxWMPLib
{
    public delegate void _WMPOCXEvents_PositionChangeEventHandler(object sender, _WMPOCXEvents_PositionChangeEvent e);

    public class _WMPOCXEvents_PositionChangeEvent
    {
        public double oldPosition;
        public double newPosition;

        public _WMPOCXEvents_PositionChangeEvent(double oldPosition, double newPosition)
        {
            this.oldPosition = oldPosition;
            this.newPosition = newPosition;
        }
    }

    public class _WMPOCXEvents_OpenStateChangeEvent
    {
    }

    public class AxWindowsMediaPlayer : Control
    {
        // status is one of "Ready" (nothing playing, paused or stopped), "Opening", "Playing",
        // "Paused" and "Stopped".
        private string _url = "";
        private string _status = "Ready";
        private string _uiMode = "full";
        private bool _fullScreen;
        private bool _opened;
        private bool _playWanted;
        private double _position;
        private Stopwatch _clock = new Stopwatch();
        private PlayerControls _controls;
        private PlayerSettings _settings;

        public event EventHandler StatusChange;
        public event EventHandler ErrorEvent;
        public event _WMPOCXEvents_PositionChangeEventHandler PositionChange;

        public AxWindowsMediaPlayer()
        {
            _controls = new PlayerControls(this);
            _settings = new PlayerSettings(this);
            BackColor = Color.Black;
            // The window keeps the keys and takes the focus back when activated, as on the phone;
            // a selectable child would keep the form's Focus() false under Mono.
            SetStyle(ControlStyles.Selectable, false);
        }

        public PlayerControls Ctlcontrols
        {
            get { return _controls; }
        }

        public PlayerSettings settings
        {
            get { return _settings; }
        }

        public string status
        {
            get { return _status; }
        }

        public string URL
        {
            get { return _url; }
            set
            {
                _url = value == null ? "" : value;
                _opened = false;
                _clock.Reset();
                _position = 0;
                report("URL " + _url);
                if (_url.Length == 0)
                {
                    setStatus("Ready");
                    return;
                }
                _playWanted = _settings.autoStart;
                open();
            }
        }

        public string uiMode
        {
            get { return _uiMode; }
            set
            {
                if (value != _uiMode)
                    report("uiMode " + value);
                _uiMode = value;
            }
        }

        public bool fullScreen
        {
            get { return _fullScreen; }
            set
            {
                if (value != _fullScreen)
                    report("fullScreen " + value);
                _fullScreen = value;
            }
        }

        public void close()
        {
            _url = "";
            _opened = false;
            _playWanted = false;
            _clock.Reset();
            _position = 0;
            report("closed");
            setStatus("Ready");
        }

        private void open()
        {
            string opening = _url;
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            setStatus("Opening");
            ThreadPool.QueueUserWorkItem(delegate
            {
                bool readable = canOpen(opening);
                context.Post(delegate { openDone(opening, readable); }, null);
            });
        }

        private void openDone(string opening, bool readable)
        {
            // Another URL, a stop or a close since the opening started wins over its result.
            if (opening != _url || _status != "Opening")
                return;
            if (!readable)
            {
                report("cannot open " + opening);
                setStatus("Ready");
                EventHandler handler = ErrorEvent;
                if (handler != null)
                    handler(this, EventArgs.Empty);
                return;
            }
            _opened = true;
            if (_playWanted)
                start();
            else
                setStatus("Ready");
        }

        private static bool canOpen(string url)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                    return File.Exists(url);
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath);
                WebRequest.Create(uri).GetResponse().Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void start()
        {
            _clock.Start();
            setStatus("Playing");
        }

        private void setStatus(string value)
        {
            if (value == _status)
                return;
            _status = value;
            report("status " + value);
            EventHandler handler = StatusChange;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void report(string text)
        {
            Console.WriteLine("Media player: " + text);
        }

        public class PlayerControls
        {
            private AxWindowsMediaPlayer _player;

            internal PlayerControls(AxWindowsMediaPlayer player)
            {
                _player = player;
            }

            public void play()
            {
                if (_player._url.Length == 0 || _player._status == "Playing")
                    return;
                if (_player._opened)
                {
                    _player.start();
                    return;
                }
                _player._playWanted = true;
                if (_player._status != "Opening")
                    _player.open();
            }

            public void pause()
            {
                _player._playWanted = false;
                if (_player._status != "Playing")
                    return;
                _player._clock.Stop();
                _player.setStatus("Paused");
            }

            public void stop()
            {
                _player._playWanted = false;
                _player._clock.Reset();
                _player._position = 0;
                if (_player._url.Length > 0)
                    _player.setStatus("Stopped");
            }

            public double currentPosition
            {
                // The position keeps growing with the clock while playing. The real player stops
                // at the end of its media, but here playback never ends by itself.
                get { return _player._position + _player._clock.Elapsed.TotalSeconds; }
                set
                {
                    double old = currentPosition;
                    _player._position = value;
                    if (_player._clock.IsRunning)
                        _player._clock.Restart();
                    else
                        _player._clock.Reset();
                    _player.report("position " + value);
                    _WMPOCXEvents_PositionChangeEventHandler handler = _player.PositionChange;
                    if (handler != null)
                        handler(_player, new _WMPOCXEvents_PositionChangeEvent(old, value));
                }
            }
        }

        public class PlayerSettings
        {
            private AxWindowsMediaPlayer _player;
            private bool _autoStart = true;
            private bool _enableErrorDialogs;
            private int _volume = 50;

            internal PlayerSettings(AxWindowsMediaPlayer player)
            {
                _player = player;
            }

            public bool autoStart
            {
                get { return _autoStart; }
                set
                {
                    if (value != _autoStart)
                        _player.report("autoStart " + value);
                    _autoStart = value;
                }
            }

            // No dialog is shown either way: errors are printed and raised as ErrorEvent.
            public bool enableErrorDialogs
            {
                get { return _enableErrorDialogs; }
                set
                {
                    if (value != _enableErrorDialogs)
                        _player.report("enableErrorDialogs " + value);
                    _enableErrorDialogs = value;
                }
            }

            public int volume
            {
                get { return _volume; }
                set
                {
                    if (value != _volume)
                        _player.report("volume " + value);
                    _volume = value;
                }
            }
        }
    }
}
