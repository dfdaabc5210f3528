using System;
using System.Collections.Generic;
using System.Drawing;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using System.Linq;
using Mallenom;
using Mallenom.ComponentModel;
using Mallenom.Imaging;

namespace Recar2.Algorithms
{
    /// <summary>The motion phase: it measures the motion of each frame and says whether there is motion.</summary>
    public interface IMotionDetectionPhase
    {
        bool Detect(Matrix frame);
    }

    /// <summary>Makes the phases of composite algorithms from one composite configuration.</summary>
    public class CorePhasesFactory
    {
        public CorePhasesFactory(CompositeConfiguration configuration)
        {
            Verify.Argument.IsNotNull(configuration, nameof(configuration));
            Configuration = configuration;
        }

        public CompositeConfiguration Configuration { get; }

        /// <summary>A factory of the same kind whose phases read the given configuration.</summary>
        public virtual CorePhasesFactory Clone(CompositeConfiguration configuration) => new CorePhasesFactory(configuration);

        public virtual IMotionDetectionPhase CreateMotionDetectionPhase() => new MotionDetectionAlg(Configuration.MotionDetectionPhaseConfiguration);
    }

    /// <summary>The phases factory of a process unit, the one its setup pages get.</summary>
    public sealed class PPAPhasesFactory : CorePhasesFactory
    {
        public PPAPhasesFactory(CompositeConfiguration configuration) : base(configuration)
        {
        }

        public override CorePhasesFactory Clone(CompositeConfiguration configuration) => new PPAPhasesFactory(configuration);
    }

    public sealed class CompositeAlgorithmFactory
    {
        private readonly CorePhasesFactory _phasesFactory;

        public CompositeAlgorithmFactory(CorePhasesFactory phasesFactory)
        {
            Verify.Argument.IsNotNull(phasesFactory, nameof(phasesFactory));
            _phasesFactory = phasesFactory;
        }

        public CompositeAlgorithm CreateAlgorithm(string name) => new CompositeAlgorithm(name, new PhasesProvider(_phasesFactory));
    }

    public sealed class PhasesProvider
    {
        internal PhasesProvider(CorePhasesFactory factory) => MotionDetectionPhase = factory.CreateMotionDetectionPhase();

        public IMotionDetectionPhase MotionDetectionPhase { get; }
    }

    /// <summary>The recognition phases run one after another on a frame; here the motion phase.</summary>
    public sealed class CompositeAlgorithm
    {
        internal CompositeAlgorithm(string name, PhasesProvider phasesProvider)
        {
            Name = name;
            PhasesProvider = phasesProvider;
        }

        public string Name { get; }

        public PhasesProvider PhasesProvider { get; }

        /// <summary>Whether the frame is a frame with motion.</summary>
        public bool Detect(Matrix frame) => PhasesProvider.MotionDetectionPhase.Detect(frame);
    }

    public readonly struct MotionSample
    {
        public MotionSample(double coefficient, bool isMotion)
        {
            Coefficient = coefficient;
            IsMotion = isMotion;
        }

        public double Coefficient { get; }

        public bool IsMotion { get; }
    }

    /// <summary>
    /// Measures motion on grey frames. The frame is cut into cells of CellSize pixels; a cell moves
    /// when its mean brightness differs from the learnt background (which follows each frame at the
    /// rate AM) by more than KM, or KM + SpecialPointThresholdAddition for a cell that was still. The
    /// share of moving cells is smoothed (AMotion is the weight of the newest frame) and falls by at
    /// most the factor InertiaCoefficient a frame. Motion starts when the coefficient reaches
    /// CoefMaxThreshold and ends after more than InertiaFramesCount frames below CoefMinThreshold.
    /// </summary>
    public sealed class MotionDetectionAlg : IMotionDetectionPhase
    {
        public const int CellSize = 8;
        private const int HistoryLength = 1024;

        private readonly ModifiableObject<MotionDetectionAlgParameters> _configuration;
        private readonly Queue<MotionSample> _history = new Queue<MotionSample>();
        private float[] _background;
        private bool[] _moving;
        private int _quietFrames;

        public MotionDetectionAlg(ModifiableObject<MotionDetectionAlgParameters> configuration)
        {
            Verify.Argument.IsNotNull(configuration, nameof(configuration));
            _configuration = configuration;
        }

        public MotionDetectionAlgParameters Parameters => _configuration.Parameters;

        public double Coefficient { get; private set; }

        public bool IsMotion { get; private set; }

        public bool Detect(Matrix frame)
        {
            Verify.Argument.IsNotNull(frame, nameof(frame));
            var p = _configuration.Parameters;
            var means = CellMeans(frame);
            lock (_history)
            {
                if (_background == null || _background.Length != means.Length)
                {
                    // The first frame (or one of a new size) is the background: nothing moves yet.
                    _background = means;
                    _moving = new bool[means.Length];
                    Coefficient = 0;
                    IsMotion = false;
                }
                else
                {
                    var moving = 0;
                    for (var i = 0; i < means.Length; i++)
                    {
                        var threshold = p.KM + (_moving[i] ? 0 : p.SpecialPointThresholdAddition);
                        _moving[i] = Math.Abs(means[i] - _background[i]) > threshold;
                        if (_moving[i]) moving++;
                        _background[i] += (float) (p.AM * (means[i] - _background[i]));
                    }
                    var smoothed = p.AMotion * moving / means.Length + (1 - p.AMotion) * Coefficient;
                    Coefficient = Math.Max(smoothed, Coefficient * p.InertiaCoefficient);
                    if (Coefficient >= p.CoefMaxThreshold)
                    {
                        IsMotion = true;
                        _quietFrames = 0;
                    }
                    else if (Coefficient >= p.CoefMinThreshold)
                    {
                        _quietFrames = 0;
                    }
                    else if (IsMotion && ++_quietFrames > p.InertiaFramesCount)
                    {
                        IsMotion = false;
                    }
                }
                _history.Enqueue(new MotionSample(Coefficient, IsMotion));
                if (_history.Count > HistoryLength) _history.Dequeue();
                return IsMotion;
            }
        }

        /// <summary>The last measures, the oldest first.</summary>
        public MotionSample[] GetHistory(int count)
        {
            lock (_history) return _history.Skip(Math.Max(0, _history.Count - count)).ToArray();
        }

        private static float[] CellMeans(Matrix frame)
        {
            int columns = Math.Max(1, frame.Width / CellSize), rows = Math.Max(1, frame.Height / CellSize);
            var sums = new float[columns * rows];
            var counts = new int[sums.Length];
            var data = frame.Data;
            for (var y = 0; y < frame.Height; y++)
            {
                var row = Math.Min(rows - 1, y / CellSize) * columns;
                for (var x = 0; x < frame.Width; x++)
                {
                    var cell = row + Math.Min(columns - 1, x / CellSize);
                    sums[cell] += data[y * frame.Width + x];
                    counts[cell]++;
                }
            }
            for (var i = 0; i < sums.Length; i++) sums[i] /= Math.Max(1, counts[i]);
            return sums;
        }
    }

    /// <summary>
    /// Draws the last measures of a motion phase as bars (blue where there was motion, grey where
    /// not), with the upper threshold as a red line and the lower one dashed.
    /// </summary>
    public sealed class MotionDetectionAlgGraphRenderer : IDisposable
    {
        private readonly MotionDetectionAlg _algorithm;
        private readonly int _length;
        private readonly Brush _motionBrush = new SolidBrush(Color.RoyalBlue);
        private readonly Brush _stillBrush = new SolidBrush(Color.Silver);
        private readonly Pen _maxPen = new Pen(Color.Red, 1);
        private readonly Pen _minPen = new Pen(Color.Red, 1) { DashStyle = DashStyle.Dash };

        public MotionDetectionAlgGraphRenderer(MotionDetectionAlg algorithm, int length)
        {
            Verify.Argument.IsNotNull(algorithm, nameof(algorithm));
            if (length < 1) throw new ArgumentOutOfRangeException(nameof(length));
            _algorithm = algorithm;
            _length = length;
        }

        /// <summary>The coefficient drawn at the top: twice the upper threshold, or the largest measure if higher.</summary>
        public double GetScale(MotionSample[] samples) =>
            Math.Max(Math.Max(_algorithm.Parameters.CoefMaxThreshold * 2, 0.01), samples.Length == 0 ? 0 : samples.Max(s => s.Coefficient));

        public void DrawGraph(Graphics graphics, Rectangle bounds)
        {
            Verify.Argument.IsNotNull(graphics, nameof(graphics));
            var samples = _algorithm.GetHistory(_length);
            var scale = GetScale(samples);
            var width = bounds.Width / (float) _length;
            for (var i = 0; i < samples.Length; i++)
            {
                var height = (float) (samples[i].Coefficient / scale * bounds.Height);
                var x = bounds.Right - (samples.Length - i) * width;
                graphics.FillRectangle(samples[i].IsMotion ? _motionBrush : _stillBrush, x, bounds.Bottom - height, Math.Max(1, width), height);
            }
            var p = _algorithm.Parameters;
            DrawLevel(graphics, _maxPen, bounds, p.CoefMaxThreshold / scale);
            DrawLevel(graphics, _minPen, bounds, p.CoefMinThreshold / scale);
        }

        private static void DrawLevel(Graphics graphics, Pen pen, Rectangle bounds, double level)
        {
            var y = bounds.Bottom - 1 - (float) (level * (bounds.Height - 1));
            graphics.DrawLine(pen, bounds.Left, y, bounds.Right, y);
        }

        public void Dispose()
        {
            _motionBrush.Dispose();
            _stillBrush.Dispose();
            _maxPen.Dispose();
            _minPen.Dispose();
        }
    }
}
