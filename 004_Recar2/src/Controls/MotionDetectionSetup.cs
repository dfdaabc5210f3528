/*
 * A WinForms setup page for motion detection that pairs track bars with numeric boxes for the
 * minimum and maximum threshold coefficients, offers a detection method choice, and draws a live
 * motion graph. The constructor builds a private realtime CompositeConfiguration that takes the
 * unit's algorithm and motion parameters, clones the phases factory onto it, and creates a
 * composite algorithm whose motion phase feeds the graph renderer. Frames from the channel's
 * transformed stream run through that algorithm only while a video-processing method is selected,
 * and the graph is redrawn on the UI thread. Threshold edits go straight into the realtime
 * configuration, while InternalApply writes them into the process unit configuration.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mallenom;
using Mallenom.AppServices;
using Mallenom.ComponentModel;
using Mallenom.Diagnostics.Logs;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using Mallenom.Reflection;
using Mallenom.Setup;
using Mallenom.Setup.Settings;
using Mallenom.Video;
using Recar2.Algorithms;
using Recar2.Algorithms.Settings;
using Recar2.Algorithms.UI;
using Recar2.Core;
using Recar2.Core.UI;
using Recar2.UI;

namespace Recar2.Controls
{
    internal partial class MotionDetectionSetup : CommonSetupControl
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();
        /// <summary>
        /// Built over the realtime configuration's cloned phases, so threshold edits affect the
        /// preview before Apply; OnFrameReceived drives it and the renderer reads its motion phase.
        /// </summary>
        private readonly CompositeAlgorithm _compositeAlg;
        /// <summary>
        /// Working copy that live edits write to; the detail dialog also edits its motion phase
        /// configuration, which is copied back into the unit afterwards.
        /// </summary>
        private readonly CompositeConfiguration _realtimeConfiguration;
        private readonly MotionDetectionAlgGraphRenderer _renderer;
        /// <summary>
        /// Reused as the conversion target for every frame instead of allocating one per frame.
        /// </summary>
        private readonly Matrix _matrix;
        private readonly IVideoChannel _videoChannel;
        /// <summary>
        /// Frame subscription; dropped while the detail dialog is open, recreated after it closes,
        /// and released in Dispose.
        /// </summary>
        private IDisposable _subscription;
        /// <summary>
        /// Set while code writes to the paired controls, so their change handlers return early
        /// instead of echoing values back or marking the page modified.
        /// </summary>
        private bool _updating;
        /// <summary>
        /// True only for the Code and CodeAlt methods; frames are ignored otherwise.
        /// </summary>
        private bool _useVideoProcessing;
        private readonly ProcessUnitConfiguration _processUnitConfiguration;

        /// <summary>
        /// The argument checks come before InitializeComponent. The numeric boxes get their
        /// defaults from the saved parameters' settings, which InternalSetDefaults restores later.
        /// </summary>
        public MotionDetectionSetup(
            ProcessUnitConfiguration processUnitConfiguration,
            IVideoChannel videoChannel,
            bool isAdvanced,
            CorePhasesFactory phasesfactory)
        {
            Verify.Argument.IsNotNull(processUnitConfiguration, nameof(processUnitConfiguration));
            Verify.Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Verify.Argument.IsNotNull(phasesfactory, nameof(phasesfactory));
            _processUnitConfiguration = processUnitConfiguration;
            InitializeComponent();
            Localize();
            Font = SystemFonts.MessageBoxFont;
            Text = Locale.Current.GetString(LocalizationScope.GetFullStringId("MotionDetectionTab"));
            _matrix = new Matrix();
            _videoChannel = videoChannel;
            _trkCoefMinThreshold.BackColor = UIUtils.TrackBarOnTabBackColor;
            _trkCoefMaxThreshold.BackColor = UIUtils.TrackBarOnTabBackColor;
            var settings = CreateSettings(_processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters);

            _txtCoefMinThreshold.DefaultValue = (decimal) settings.CoefMinThreshold.Default;
            _txtCoefMaxThreshold.DefaultValue = (decimal) settings.CoefMaxThreshold.Default;
            _btnDetail.Text = null;
            _btnDetail.Image = StandardIcons.Extra16x16;
            _btnDetail.Visible = isAdvanced;
            _cmbMotionDetectMethod.DataSource = Enums.GetItems<MotionDetectMethod>(Locale.Current);
            _realtimeConfiguration = new CompositeConfiguration(processUnitConfiguration.DefaultPreset);
            _realtimeConfiguration.CompositeAlgorithmConfiguration.Parameters =
                processUnitConfiguration.CompositeConfiguration.CompositeAlgorithmConfiguration.Parameters;
            _realtimeConfiguration.MotionDetectionPhaseConfiguration.Parameters =
                processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters;
            CorePhasesFactory localPhases = phasesfactory.Clone(_realtimeConfiguration);

            _compositeAlg = new CompositeAlgorithmFactory(localPhases).CreateAlgorithm("@Motion");
            _renderer =
                new MotionDetectionAlgGraphRenderer(
                    _compositeAlg.PhasesProvider.MotionDetectionPhase as MotionDetectionAlg,
                    255);
            // Subscribed last, because OnFrameReceived uses _matrix, _compositeAlg and the
            // renderer, which must all exist before the first frame arrives.
            _subscription = videoChannel.VideoStreams.Transformed.Subscribe(OnFrameReceived);
        }

        public override bool SupportsSetDefaults => true;

        private static LocalizationScope LocalizationScope { get; } = new LocalizationScope("Recar2.Core.MotionDetectionSetup");

        /// <summary>
        /// Builds a new settings object on each call and fills it through Fetch, so each
        /// coefficient's Value and Default can be read or written and a snapshot taken.
        /// </summary>
        private MotionDetectionAlgSettings CreateSettings(MotionDetectionAlgParameters parameters)
        {
            var settings = new MotionDetectionAlgSettings();

            settings.Fetch(parameters);
            return settings;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscription is released before the renderer so frame callbacks stop
                // reaching a renderer that is being disposed.
                _subscription?.Dispose();
                _timerMotionGraph.Enabled = false;
                _renderer.Dispose();
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void InternalUpdateControl()
        {
            UpdateControls();
        }

        protected override bool InternalApply()
        {
            // Starts from the unit's stored parameters so fields this page does not edit keep
            // their values; only the two thresholds come from the boxes.
            var settings = CreateSettings(_processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters);

            settings.CoefMinThreshold.Value = (double) _txtCoefMinThreshold.Value;
            settings.CoefMaxThreshold.Value = (double) _txtCoefMaxThreshold.Value;
            _processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters = settings.GetSnapshot();

            // The method is written inside a Modify scope on the unit configuration rather than
            // assigned directly.
            using (var m = _processUnitConfiguration.Modify())
                m.SetValue(c => c.MotionDetectMethod, Enums.ToEnum<MotionDetectMethod>(_cmbMotionDetectMethod.SelectedItem));

            return true;
        }

        /// <summary>
        /// Setting the boxes raises their ValueChanged events, which also move the track bars and
        /// refresh the realtime configuration.
        /// </summary>
        protected override void InternalSetDefaults()
        {
            _txtCoefMinThreshold.SetDefault();
            _txtCoefMaxThreshold.SetDefault();
            _cmbMotionDetectMethod.SelectedItem =
                Enums.GetItem(_processUnitConfiguration.Defaults.MotionDetectMethod, Locale.Current);
        }

        private void Localize()
        {
            this.Localize(LocalizationScope);
            _tooltip.SetLocalizedToolTip(_txtCoefMaxThreshold, LocalizationScope + "txtCoefMaxThresholdTip");
            _tooltip.SetLocalizedToolTip(_trkCoefMaxThreshold, LocalizationScope + "trkCoefMaxThresholdTip");
            _tooltip.SetLocalizedToolTip(_cmbMotionDetectMethod, LocalizationScope + "MotionDetectMethodTip");
            _tooltip.SetLocalizedToolTip(_trkCoefMinThreshold, LocalizationScope + "trkCoefMinThresholdTip");
            _tooltip.SetLocalizedToolTip(_txtCoefMinThreshold, LocalizationScope + "txtCoefMinThresholdTip");
        }

        /// <summary>
        /// Change handlers return early while _updating is set, so the track bars are synced here
        /// explicitly. The combo handler still runs and sets _useVideoProcessing, but it skips
        /// Modify.
        /// </summary>
        private void UpdateControls()
        {
            _updating = true;
            var settings = CreateSettings(_processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters);

            _txtCoefMinThreshold.Value = (decimal) settings.CoefMinThreshold.Value;
            _txtCoefMaxThreshold.Value = (decimal) settings.CoefMaxThreshold.Value;
            _cmbMotionDetectMethod.SelectedItem =
                Enums.GetItem(_processUnitConfiguration.Parameters.MotionDetectMethod, Locale.Current);
            UpdateCoefThresholdTrack();
            _updating = false;
        }

        /// <summary>
        /// Runs on the thread that delivers the frame, so detection happens off the UI thread;
        /// UpdateInfo then moves the drawing to the UI thread.
        /// </summary>
        private void OnFrameReceived(IReadOnlyReference<ImageData> frameImageDataReference, IMetadataProvider frameMetadataProvider)
        {
            if (_useVideoProcessing)
            {
                ColorSpaceConverter.Convert(frameImageDataReference.Value, _matrix);
                _compositeAlg.Detect(_matrix);
                UpdateInfo();
            }
        }

        private void UpdateInfo()
        {
            if (IsDisposed)
                return;

            if (InvokeRequired)
                try
                {
                    // Posted asynchronously; the exception is ignored when the handle has already
                    // gone while the control is closing.
                    BeginInvoke(new MethodInvoker(UpdateInfo));
                }
                catch (ObjectDisposedException)
                {
                }
            else
                try
                {
                    var oldBitmap = _picMotionGraph.Image;

                    // The bitmap is reused while its size matches the picture box and replaced
                    // after a resize. The old image is detached before it is disposed, so the box
                    // never paints a disposed bitmap.
                    if (oldBitmap == null || oldBitmap.Width != _picMotionGraph.Width || oldBitmap.Height != _picMotionGraph.Height)
                    {
                        if (oldBitmap != null)
                        {
                            _picMotionGraph.Image = null;
                            oldBitmap.Dispose();
                        }

                        oldBitmap = new Bitmap(_picMotionGraph.Width, _picMotionGraph.Height);
                        _picMotionGraph.Image = oldBitmap;
                    }

                    using (var g = Graphics.FromImage(oldBitmap))
                    {
                        g.Clear(Color.White);
                        _renderer.DrawGraph(g, new Rectangle(0, 0, oldBitmap.Width, oldBitmap.Height));
                    }

                    // The bitmap is redrawn in place, so the picture box must be invalidated to
                    // repaint it.
                    _picMotionGraph.Invalidate();
                }
                catch (Exception ex) when (!ex.IsCritical())
                {
                    Log.Error("MotionDetctionStatSetupControl.UpdateInfo fail.", ex);
                }
        }

        private void UpdateCoefThresholdTrack()
        {
            _trkCoefMinThreshold.SetNormalizeValue(_txtCoefMinThreshold.Value);
            _trkCoefMaxThreshold.SetNormalizeValue(_txtCoefMaxThreshold.Value);
        }

        /// <summary>
        /// Wired to both Scroll and ValueChanged, so a drag can run it twice with the same result.
        /// Both boxes are copied from both bars whatever the sender, and the new thresholds reach
        /// the preview algorithm through the realtime configuration.
        /// </summary>
        private void _trkCoefThreshold_ValueChanged(object sender, EventArgs args)
        {
            if (_updating)
                return;
            _updating = true;
            _txtCoefMinThreshold.Value = _trkCoefMinThreshold.GetNormalizeValue();
            _txtCoefMaxThreshold.Value = _trkCoefMaxThreshold.GetNormalizeValue();
            _updating = false;
            _realtimeConfiguration.MotionDetectionPhaseConfiguration.Parameters = GetSnapshot();
            Modify();
        }

        /// <summary>
        /// The mirror of the track bar handler: it pushes both box values into the bars, then
        /// refreshes the realtime parameters.
        /// </summary>
        private void _txtCoefThreshold_ValueChanged(object sender, EventArgs args)
        {
            if (_updating)
                return;
            _updating = true;
            UpdateCoefThresholdTrack();
            _updating = false;
            _realtimeConfiguration.MotionDetectionPhaseConfiguration.Parameters = GetSnapshot();
            Modify();
        }

        /// <summary>
        /// Every field except the two thresholds is copied from the unit's stored parameters, not
        /// from the realtime ones.
        /// </summary>
        private MotionDetectionAlgParameters GetSnapshot()
        {
            var old = _processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters;
            return new MotionDetectionAlgParameters(
                old.KM,
                old.AMotion,
                old.InertiaCoefficient,
                old.InertiaFramesCount,
                old.AM,
                old.SpecialPointThresholdAddition,
                (double) _txtCoefMinThreshold.Value,
                (double) _txtCoefMaxThreshold.Value);
        }

        private void _btnDetail_Click(object sender, EventArgs args)
        {
            // This page stops processing frames while the dialog works on the same stream with its
            // own control.
            _subscription?.Dispose();
            _subscription = null;

            try
            {
                using (var c = new MotionDetectionSetupControl(
                    _realtimeConfiguration.MotionDetectionPhaseConfiguration,
                    _videoChannel.VideoStreams.Transformed,
                    "@Motion"))
                using (var form = new SingleControlSetupForm(c))
                {
                    form.ShowDialog(this);
                }
            }
            finally
            {
                // In finally, so the graph resumes even if the dialog throws.
                _subscription = _videoChannel.VideoStreams.Transformed.Subscribe(OnFrameReceived);
            }

            // The dialog has edited the realtime parameters; they are copied into the unit, and
            // the bars are moved to match, which can raise their ValueChanged handler and refresh
            // the boxes.
            var settings = CreateSettings(_realtimeConfiguration.MotionDetectionPhaseConfiguration.Parameters);
            _processUnitConfiguration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters = settings.GetSnapshot();
            _trkCoefMinThreshold.SetNormalizeValue(
                (decimal) _realtimeConfiguration.MotionDetectionPhaseConfiguration.Parameters.CoefMinThreshold);
            _trkCoefMaxThreshold.SetNormalizeValue(
                (decimal) _realtimeConfiguration.MotionDetectionPhaseConfiguration.Parameters.CoefMaxThreshold);
            Modify();
        }

        private void _cmbMotionDetectMethod_SelectedIndexChanged(object sender, EventArgs args)
        {
            var method = Enums.ToEnum<MotionDetectMethod>(_cmbMotionDetectMethod.SelectedItem);

            // Only these two methods feed frames to the algorithm; for any other method the
            // threshold controls and graph are disabled.
            _useVideoProcessing = method == MotionDetectMethod.Code ||
                method == MotionDetectMethod.CodeAlt;
            if (_useVideoProcessing)
            {
                _trkCoefMinThreshold.Enabled = true;
                _trkCoefMaxThreshold.Enabled = true;
                _txtCoefMinThreshold.Enabled = true;
                _txtCoefMaxThreshold.Enabled = true;
                _picMotionGraph.Enabled = true;
                _btnDetail.Enabled = true;
            }
            else
            {
                _trkCoefMinThreshold.Enabled = false;
                _trkCoefMaxThreshold.Enabled = false;
                _txtCoefMinThreshold.Enabled = false;
                _txtCoefMaxThreshold.Enabled = false;
                // The graph bitmap is detached and disposed, so a stale graph is not shown while
                // processing is off.
                var oldBitmap = _picMotionGraph.Image;
                _picMotionGraph.Image = null;
                oldBitmap?.Dispose();
                _picMotionGraph.Enabled = false;
                _btnDetail.Enabled = false;
            }

            // Loading saved values through UpdateControls is no user modification.
            if (!_updating)
                Modify();
        }
    }
}
