/*
 * Shows a channel's measured frame rate, refreshed once a second from its FPS counter, and edits
 * the channel's processing rate limit. The constructor loads the current limit into the rate
 * control and only then listens for edits, which set IsModify and raise Modified. Apply writes the
 * edited limit back to the channel and clears IsModify. SetDefaults changes only the control, and
 * the channel keeps its limit until Apply is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Localization;
using Mallenom.Setup;
using Recar2.Core;
using Recar2.Core.UI;

namespace Recar2.Controls
{
    /// <summary>
    /// Video settings of one channel: the frame rate counted on the frames that arrive, and the
    /// limit of the frames processed per second, which Apply gives the channel.
    /// </summary>
    internal sealed class VideoChannelControl : UserControl
    {
        private static readonly LocalizationScope LocalizationScope = new LocalizationScope("Recar2.Core.VideoChannelControl");

        private readonly FrameRateControl _frameRate = new FrameRateControl(FrameRateControlMode.Rate) { Location = new Point(6, 46) };
        private readonly Label _lblFrameRate = new Label { AutoSize = true, Location = new Point(6, 20) };
        private readonly Timer _timer = new Timer { Interval = 1000 };

        public VideoChannelControl(VideoChannel videoChannel, KernelUIConfiguration configuration)
        {
            VideoChannel = videoChannel ?? throw new ArgumentNullException(nameof(videoChannel));
            Configuration = configuration;
            Height = 80;
            var group = new GroupBox { Text = videoChannel.ChannelName, Dock = DockStyle.Fill };
            _frameRate.Width = 294;
            group.Controls.Add(_lblFrameRate);
            group.Controls.Add(_frameRate);
            Controls.Add(group);
            // This runs before the Modified handler below is attached, so the stored limit is
            // loaded while no handler is listening.
            ShowValues();
            _frameRate.Modified += (s, e) =>
            {
                IsModify = true;
                Modified?.Invoke(this, new ValueModifiedEventArg());
            };
            _timer.Tick += (s, e) => ShowFrameRate();
            _timer.Start();
            // The first tick comes a second after Start, so the label is also filled once right
            // away.
            ShowFrameRate();
        }

        public event EventHandler<ValueModifiedEventArg> Modified;

        public VideoChannel VideoChannel { get; }

        public KernelUIConfiguration Configuration { get; }

        public bool IsModify { get; private set; }

        public bool SupportsSetDefaults => true;

        public void Apply()
        {
            // An unchecked limit is stored as null, meaning no limit. With the box checked and a
            // rate of 12.5, the channel gets 12.5.
            VideoChannel.ProcessingRateLimit = _frameRate.LimitChecked ? _frameRate.Rate : (decimal?) null;
            IsModify = false;
        }

        public void SetDefaults()
        {
            _frameRate.LimitChecked = false;
        }

        private void ShowValues()
        {
            var limit = VideoChannel.ProcessingRateLimit;
            _frameRate.LimitChecked = limit.HasValue;
            if (limit.HasValue)
                _frameRate.Rate = limit.Value;
        }

        private void ShowFrameRate() =>
            _lblFrameRate.Text = Locale.Current.GetString(LocalizationScope + "FrameRate", "FrameRate") + $": {VideoChannel.FpsCounter.Fps:0.0}";

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
