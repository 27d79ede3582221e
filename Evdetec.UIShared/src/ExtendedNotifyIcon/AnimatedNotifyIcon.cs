using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evdetec.CustomControls.ExtendedNotifyIcon
{
    /// <summary>
    /// A tray icon that plays a set of icon frames at <see cref="FrameRate"/> frames per second.
    /// The timer ticks on the thread that created the icon, so <see cref="AnimationStopped"/> is
    /// raised there.
    /// </summary>
    public class AnimatedNotifyIcon : IDisposable
    {
        private readonly NotifyIcon _notifyIcon = new NotifyIcon();
        private readonly Timer _timer = new Timer();
        private int _currentFrame;
        private Icon[] _frames = new Icon[0];
        private int _passes;
        private bool _stopAtEnd;

        public AnimatedNotifyIcon()
        {
            _timer.Tick += OnTick;
        }

        /// <summary>
        /// Raised when the animation ends by itself: after <see cref="Loop"/> passes, or at the
        /// end of the pass during which Stop(true) was called.
        /// </summary>
        public event EventHandler AnimationStopped;

        public ContextMenu ContextMenu
        {
            get { return _notifyIcon.ContextMenu; }
            set { _notifyIcon.ContextMenu = value; }
        }

        /// <summary>
        /// Frames per second.
        /// </summary>
        public int FrameRate
        {
            set { _timer.Interval = Math.Max(1, 1000 / value); }
        }

        /// <summary>
        /// Number of passes through the frames before the animation stops; 0 repeats until
        /// stopped.
        /// </summary>
        public int Loop { get; set; }

        public string Text
        {
            get { return _notifyIcon.Text; }
            set { _notifyIcon.Text = value; }
        }

        public bool Visible
        {
            get { return _notifyIcon.Visible; }
            set { _notifyIcon.Visible = value; }
        }

        /// <summary>
        /// Replaces the frames; with showFirstFrame the first one is shown at once.
        /// </summary>
        public void SetAnimationFrames(Icon[] frames, bool showFirstFrame)
        {
            _frames = frames;
            _currentFrame = 0;
            if (showFirstFrame && frames.Length > 0)
            {
                _notifyIcon.Icon = frames[0];
            }
        }

        public void Start()
        {
            _passes = 0;
            _stopAtEnd = false;
            _currentFrame = 0;
            if (_frames.Length > 0)
            {
                _notifyIcon.Icon = _frames[0];
            }
            _timer.Start();
        }

        /// <summary>
        /// With waitForEnd false the animation stops at once and no event is raised. With true the
        /// current pass plays to its last frame, then <see cref="AnimationStopped"/> is raised
        /// (on the next tick when nothing is playing).
        /// </summary>
        public void Stop(bool waitForEnd)
        {
            if (!waitForEnd)
            {
                _timer.Stop();
                _stopAtEnd = false;
                return;
            }
            if (!_timer.Enabled)
            {
                _currentFrame = _frames.Length;
                _timer.Start();
            }
            _stopAtEnd = true;
        }

        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
            _notifyIcon.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (_currentFrame + 1 < _frames.Length)
            {
                _currentFrame++;
                _notifyIcon.Icon = _frames[_currentFrame];
                return;
            }

            // The pass has ended on its last frame, which stays shown when the animation stops.
            _passes++;
            if (_stopAtEnd || (Loop > 0 && _passes >= Loop))
            {
                _timer.Stop();
                _stopAtEnd = false;
                AnimationStopped?.Invoke(this, EventArgs.Empty);
                return;
            }
            _currentFrame = 0;
            if (_frames.Length > 0)
            {
                _notifyIcon.Icon = _frames[0];
            }
        }
    }
}
