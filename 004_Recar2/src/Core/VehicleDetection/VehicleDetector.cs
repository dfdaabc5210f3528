// Stand-in for the vehicle-detection engine (a neural network run through OpenVINO): it takes the
// frames its configuration says it should look at and finds no vehicle in them.
using System.Drawing;
using Mallenom;
using Mallenom.ComponentModel;
using Mallenom.Imaging;
using Recar2.Algorithms;

namespace Recar2.Core.VehicleDetection
{
    public sealed class VehicleDetector
    {
        private readonly ModifiableObject<VehicleDetectionAlgorithmParameters> _configuration;
        private long _frameNumber;

        public VehicleDetector(ModifiableObject<VehicleDetectionAlgorithmParameters> configuration)
        {
            Verify.Argument.IsNotNull(configuration, nameof(configuration));
            _configuration = configuration;
        }

        /// <summary>Frames looked at: every DetectEveryFrame-th frame given.</summary>
        public long FramesExamined { get; private set; }

        /// <summary>The vehicles found in the frame: none.</summary>
        public Rectangle[] Detect(Matrix frame)
        {
            Verify.Argument.IsNotNull(frame, nameof(frame));
            if (_frameNumber++ % _configuration.Parameters.DetectEveryFrame == 0) FramesExamined++;
            return new Rectangle[0];
        }
    }
}
