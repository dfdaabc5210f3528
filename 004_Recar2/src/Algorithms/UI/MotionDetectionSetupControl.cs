/*
 * Provides a motion detection setup page with a live preview. The constructor builds a private
 * composite configuration and algorithm for the given name, seeded with the caller's current
 * parameters, plus a graph renderer over that algorithm's motion phase. Each box change writes the
 * shown values into the private holder, while the caller's holder changes only in InternalApply.
 * Incoming frames are converted and detected under a lock on _matrix, and the frame handler then
 * asks the UI thread to repaint the graph through BeginInvoke. Dispose ends the subscription and
 * frees the renderer under the same lock.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mallenom;
using Mallenom.ComponentModel;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Localization;
using Mallenom.Setup;
using Mallenom.Video;

namespace Recar2.Algorithms.UI
{
    /// <summary>
    /// The detail page of motion detection: every motion parameter, with a live graph of the
    /// motion measured on the stream with the values being edited; Apply writes them to the
    /// configuration.
    /// </summary>
    public class MotionDetectionSetupControl : CommonSetupControl
    {
        private static readonly LocalizationScope Scope = new LocalizationScope("Recar2.Algorithms.UI.MotionDetectionSetupControl");

        /// <summary>
        /// The caller's holder; this page writes it only in InternalApply.
        /// </summary>
        private readonly ModifiableObject<MotionDetectionAlgParameters> _configuration;
        /// <summary>
        /// This is the private configuration's motion holder, rewritten on every edit so the
        /// preview follows the boxes.
        /// </summary>
        private readonly ModifiableObject<MotionDetectionAlgParameters> _preview;
        private readonly CompositeAlgorithm _algorithm;
        private readonly MotionDetectionAlgGraphRenderer _renderer;
        /// <summary>
        /// A reused conversion buffer that doubles as the lock shared by frame handling and
        /// disposal.
        /// </summary>
        private readonly Matrix _matrix = new Matrix();
        private readonly IDisposable _subscription;
        private readonly Panel _graph = new GraphPanel { Name = "graph", Dock = DockStyle.Fill, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
        /// <summary>
        /// Set while Show fills the boxes, so their handlers skip the per-box update.
        /// </summary>
        private bool _updating;

        public MotionDetectionSetupControl(ModifiableObject<MotionDetectionAlgParameters> configuration, IImageSourceImages images, string algorithmName)
        {
            Verify.Argument.IsNotNull(configuration, nameof(configuration));
            Verify.Argument.IsNotNull(images, nameof(images));
            _configuration = configuration;
            // Each page gets its own configuration, so previewing never touches the caller's.
            var composite = new CompositeConfiguration(algorithmName);
            // The current parameters are copied in before the algorithm is built.
            composite.MotionDetectionPhaseConfiguration.Parameters = configuration.Parameters;
            _algorithm = new CompositeAlgorithmFactory(new CorePhasesFactory(composite)).CreateAlgorithm(algorithmName);
            _preview = composite.MotionDetectionPhaseConfiguration;
            // The motion phase must be a MotionDetectionAlg, or this cast throws
            // InvalidCastException.
            _renderer = new MotionDetectionAlgGraphRenderer((MotionDetectionAlg) _algorithm.PhasesProvider.MotionDetectionPhase, 255);

            Text = Locale.Current.GetString(Scope + "Title", "Motion detection");
            Size = new Size(520, 360);
            var table = new Panel { Dock = DockStyle.Left, Width = 250 };
            // The last argument is the number of decimal places. Integer parameters get 0, rates
            // get 2, and the two thresholds get 3.
            KM = AddBox(table, nameof(KM), "Brightness difference", 0, 255, 0);
            SpecialPointThresholdAddition = AddBox(table, nameof(SpecialPointThresholdAddition), "Extra to start", 0, 255, 0);
            AM = AddBox(table, nameof(AM), "Background rate", 0, 1, 2);
            AMotion = AddBox(table, nameof(AMotion), "Smoothing weight", 0, 1, 2);
            InertiaCoefficient = AddBox(table, nameof(InertiaCoefficient), "Inertia", 0, 1, 2);
            InertiaFramesCount = AddBox(table, nameof(InertiaFramesCount), "Inertia frames", 0, 1000, 0);
            CoefMinThreshold = AddBox(table, nameof(CoefMinThreshold), "Lower threshold", 0, 1, 3);
            CoefMaxThreshold = AddBox(table, nameof(CoefMaxThreshold), "Upper threshold", 0, 1, 3);
            _graph.Paint += (s, e) => _renderer.DrawGraph(e.Graphics, _graph.ClientRectangle);
            Controls.Add(_graph);
            Controls.Add(table);

            UpdateControl();
            // The subscription starts last, after every box, the renderer and the graph exist, so
            // the first frame never meets a half-built page.
            _subscription = images.Subscribe(OnFrameReceived);
        }

        public override bool SupportsSetDefaults => true;

        public NumericUpDown KM { get; }
        public NumericUpDown SpecialPointThresholdAddition { get; }
        public NumericUpDown AM { get; }
        public NumericUpDown AMotion { get; }
        public NumericUpDown InertiaCoefficient { get; }
        public NumericUpDown InertiaFramesCount { get; }
        public NumericUpDown CoefMinThreshold { get; }
        public NumericUpDown CoefMaxThreshold { get; }

        /// <summary>The values shown, as parameters.</summary>
        public MotionDetectionAlgParameters GetParameters() => new MotionDetectionAlgParameters(
            (int) KM.Value, (double) AMotion.Value, (double) InertiaCoefficient.Value, (int) InertiaFramesCount.Value,
            (double) AM.Value, (int) SpecialPointThresholdAddition.Value, (double) CoefMinThreshold.Value, (double) CoefMaxThreshold.Value);

        protected override void InternalUpdateControl() => Show(_configuration.Parameters);

        protected override bool InternalApply()
        {
            _configuration.Parameters = GetParameters();
            return true;
        }

        /// <summary>
        /// The defaults reach the boxes and the preview at once, but the caller's configuration
        /// changes only on Apply.
        /// </summary>
        protected override void InternalSetDefaults() => Show(MotionDetectionAlgParameters.Defaults);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription?.Dispose();
                // Taking the lock waits for any frame still being processed, so the renderer is
                // not freed in the middle of detection.
                lock (_matrix) _renderer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Show(MotionDetectionAlgParameters p)
        {
            // Without the flag, each of the eight assignments would push parameters to the preview
            // and call Modify. Instead, one push happens at the end.
            _updating = true;
            KM.Value = p.KM;
            SpecialPointThresholdAddition.Value = p.SpecialPointThresholdAddition;
            AM.Value = (decimal) p.AM;
            AMotion.Value = (decimal) p.AMotion;
            InertiaCoefficient.Value = (decimal) p.InertiaCoefficient;
            InertiaFramesCount.Value = p.InertiaFramesCount;
            CoefMinThreshold.Value = (decimal) p.CoefMinThreshold;
            CoefMaxThreshold.Value = (decimal) p.CoefMaxThreshold;
            _updating = false;
            // This runs after the flag is cleared, so the preview gets the complete set of shown
            // values once.
            _preview.Parameters = GetParameters();
        }

        private NumericUpDown AddBox(Panel table, string name, string text, decimal minimum, decimal maximum, int decimals)
        {
            // Each call adds a label and a box, so the control count divided by two is the row
            // index. Example: the third row sits at 6 + 2 * 30 = 66.
            var top = 6 + table.Controls.Count / 2 * 30;
            var box = new NumericUpDown
            {
                Name = name, Minimum = minimum, Maximum = maximum, DecimalPlaces = decimals, Width = 70, Location = new Point(172, top),
                Increment = decimals == 0 ? 1 : 1m / (decimal) Math.Pow(10, decimals)
            };
            box.ValueChanged += (s, e) =>
            {
                if (_updating) return;
                _preview.Parameters = GetParameters();
                // Only user edits reach this line and mark the page modified; Show's own updates
                // return early.
                Modify();
            };
            table.Controls.Add(new Label { Text = Locale.Current.GetString(Scope + name, text), AutoSize = true, Location = new Point(3, top + 3) });
            table.Controls.Add(box);
            return box;
        }

        private void OnFrameReceived(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            lock (_matrix)
            {
                // Checked inside the lock, so no frame is processed once disposal has taken the
                // lock and freed the renderer.
                if (IsDisposed) return;
                ColorSpaceConverter.Convert(frame.Value, _matrix);
                _algorithm.Detect(_matrix);
            }
            try
            {
                // The repaint is queued on the UI thread, and only once a window handle exists.
                if (IsHandleCreated) BeginInvoke(new MethodInvoker(_graph.Invalidate));
            }
            catch (Exception exception) when (exception is ObjectDisposedException || exception is InvalidOperationException)
            {
                // The page closed while the frame was on its way.
            }
        }

        private sealed class GraphPanel : Panel
        {
            /// <summary>
            /// Double buffering makes each repaint of the graph draw off-screen first.
            /// </summary>
            public GraphPanel() => DoubleBuffered = true;
        }
    }
}
