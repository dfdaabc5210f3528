using System;
using System.Drawing;
using Mallenom.ComponentModel;

namespace Recar2.Algorithms
{
    /// <summary>
    /// The recognition zone of a channel: the part of the (preprocessed) frame, in frame pixels,
    /// where plates are searched; an empty area means the whole frame.
    /// </summary>
    public sealed class ConvenientAlgorithmConfiguration
    {
        private Rectangle _captureArea;

        public event EventHandler Changed;

        public Rectangle CaptureArea
        {
            get => _captureArea;
            set
            {
                if (value.Width < 0 || value.Height < 0) throw new ArgumentOutOfRangeException(nameof(value), value, "The capture area has a negative size.");
                _captureArea = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The plate sizes, in frame pixels, the recognition phase accepts: those of its stencil parameters.</summary>
    public sealed class PlateRecognitionPhaseConfiguration
    {
        private readonly ModifiableObject<RecogStencilAlgParameters> _stencil;

        public PlateRecognitionPhaseConfiguration(ModifiableObject<RecogStencilAlgParameters> stencil)
        {
            _stencil = stencil ?? throw new ArgumentNullException(nameof(stencil));
        }

        public int MinPlateWidth => _stencil.Parameters.MinPlateWidth;

        public int MaxPlateWidth => _stencil.Parameters.MaxPlateWidth;

        public void SetPlateWidths(int minWidth, int maxWidth)
        {
            if (minWidth < 1) throw new ArgumentOutOfRangeException(nameof(minWidth), minWidth, "The smallest plate must be at least one pixel wide.");
            if (maxWidth < minWidth) throw new ArgumentOutOfRangeException(nameof(maxWidth), maxWidth, "The largest plate is smaller than the smallest.");
            _stencil.Parameters = _stencil.Parameters with { MinPlateWidth = minWidth, MaxPlateWidth = maxWidth };
        }
    }

    public sealed partial class CompositeConfiguration
    {
        private PlateRecognitionPhaseConfiguration _plateRecognitionPhaseConfiguration;
    }

    /// <summary>Applies the recognition zone and the plate sizes to what a frame offers.</summary>
    public sealed class ConvenientAlgorithm
    {
        public ConvenientAlgorithm(ConvenientAlgorithmConfiguration configuration, PlateRecognitionPhaseConfiguration recognition)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            Recognition = recognition ?? throw new ArgumentNullException(nameof(recognition));
        }

        public ConvenientAlgorithmConfiguration Configuration { get; }

        public PlateRecognitionPhaseConfiguration Recognition { get; }

        /// <summary>The part of a frame of this size that is searched: the zone clipped to the frame.</summary>
        public Rectangle GetCaptureArea(Size frameSize)
        {
            var frame = new Rectangle(Point.Empty, frameSize);
            return Configuration.CaptureArea.IsEmpty ? frame : Rectangle.Intersect(frame, Configuration.CaptureArea);
        }

        /// <summary>Whether a plate found at these bounds lies in the zone and has an accepted width.</summary>
        public bool Accepts(Rectangle plate, Size frameSize) =>
            GetCaptureArea(frameSize).Contains(plate)
            && plate.Width >= Recognition.MinPlateWidth && plate.Width <= Recognition.MaxPlateWidth;
    }

    /// <summary>
    /// The speed-measure area of a channel: two frame rows a vehicle crosses and the distance
    /// between them on the road.
    /// </summary>
    public sealed class SpeedControlConfiguration
    {
        public bool Enabled { get; private set; }
        public int EntryLine { get; private set; }
        public int ExitLine { get; private set; }
        public double DistanceMeters { get; private set; } = 10;

        public void Set(bool enabled, int entryLine, int exitLine, double distanceMeters)
        {
            if (entryLine < 0 || exitLine < 0) throw new ArgumentOutOfRangeException(nameof(entryLine), "Lines lie inside the frame.");
            if (entryLine == exitLine) throw new ArgumentException("The entry and exit lines coincide.", nameof(exitLine));
            if (!(distanceMeters > 0)) throw new ArgumentOutOfRangeException(nameof(distanceMeters), distanceMeters, "The distance must be positive.");
            Enabled = enabled;
            EntryLine = entryLine;
            ExitLine = exitLine;
            DistanceMeters = distanceMeters;
        }

        /// <summary>The speed in km/h of a vehicle that took this long from one line to the other.</summary>
        public double GetSpeedKmh(TimeSpan betweenLines)
        {
            if (betweenLines <= TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(betweenLines), betweenLines, "The time between the lines must be positive.");
            return DistanceMeters / betweenLines.TotalSeconds * 3.6;
        }
    }
}
