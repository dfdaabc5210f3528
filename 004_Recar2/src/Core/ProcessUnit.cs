using System.Collections.Generic;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Setup;
using Recar2.Algorithms;
using Recar2.Controls;
using Recar2.Core.VehicleDetection;

namespace Recar2.Core
{
    /// <summary>
    /// The processing of a channel's frames with its configuration: while it is started, motion is
    /// measured on every (Transformed) frame the way Configuration says, and frames with motion go
    /// to vehicle detection when that is switched on.
    /// </summary>
    public sealed partial class ProcessUnit
    {
        private readonly System.IDisposable _frames;
        private readonly Matrix _matrix = new Matrix();
        private CorePhasesFactory _phasesFactory;
        private CompositeAlgorithm _algorithm;
        private ConvenientAlgorithm _convenientAlgorithm;
        private VehicleDetector _vehicleDetector;
        private long _frameNumber;

        public ProcessUnitConfiguration Configuration { get; } = new ProcessUnitConfiguration();

        public CorePhasesFactory PhasesFactory => _phasesFactory ??= new PPAPhasesFactory(Configuration.CompositeConfiguration);

        public ConvenientAlgorithm ConvenientAlgorithm => _convenientAlgorithm ??= new ConvenientAlgorithm(
            Configuration.CompositeConfiguration.ConvenientAlgorithmConfiguration, Configuration.CompositeConfiguration.PlateRecognitionPhaseConfiguration);

        /// <summary>Whether the last frame processed had motion.</summary>
        public bool IsMotion { get; private set; }

        public long FramesWithMotion { get; private set; }

        /// <summary>Frames vehicle detection looked at.</summary>
        public long VehicleDetectionFrames => _vehicleDetector?.FramesExamined ?? 0;

        /// <summary>The process unit's own setup pages.</summary>
        public IEnumerable<ISetupControl> GetSetupControls(bool isAdvanced)
        {
            yield return new AdditionalClassificationSetupControl(Configuration);
        }

        /// <summary>The setup pages of the unit's video processing.</summary>
        public IEnumerable<ISetupControl> GetSetupControlsForVideoProcessing()
        {
            yield break;
        }

        private void OnFrameReceived(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            if (!IsStarted) return;
            lock (_matrix)
            {
                var method = Configuration.Parameters.MotionDetectMethod;
                if (method == MotionDetectMethod.None)
                {
                    IsMotion = true;
                }
                else if (method == MotionDetectMethod.Code || _frameNumber++ % 2 == 0)
                {
                    ColorSpaceConverter.Convert(frame.Value, _matrix);
                    _algorithm ??= new CompositeAlgorithmFactory(PhasesFactory).CreateAlgorithm(_channel.ChannelName);
                    IsMotion = _algorithm.Detect(_matrix);
                }
                if (!IsMotion) return;
                FramesWithMotion++;
                var composite = Configuration.CompositeConfiguration;
                if (composite.CompositeAlgorithmConfiguration.Parameters.VehicleDetectionStrategy.VehicleDetectionType != VehicleDetectionType.Off)
                {
                    _vehicleDetector ??= new VehicleDetector(composite.OpenVinoVehicleDetectionAlgorithmConfiguration);
                    if (method == MotionDetectMethod.None) ColorSpaceConverter.Convert(frame.Value, _matrix);
                    _vehicleDetector.Detect(_matrix);
                }
            }
        }
    }

    public sealed partial class VideoChannel
    {
        /// <summary>The configuration of the channel's process unit; null for a channel without one.</summary>
        public ProcessUnitConfiguration ProcessUnitConfiguration => ProcessUnit?.Configuration;
    }
}
