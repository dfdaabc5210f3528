/*
 * Wraps another image source and passes each of its frames on unchanged, while stepping through a
 * list of presets by counting frames. Frames arrive through a subscription made in the
 * constructor. OnFrameReceived advances the preset counters under a lock that it shares with the
 * Parameters setter and CurrentPreset, then publishes the frame outside that lock. Replacing
 * Parameters restarts the cycle at the first preset. The wrapped source is owned by this one:
 * Dispose ends the subscription first and then disposes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Video;
using Mallenom.Video.Services;
using Recar2.Core.FramePresets.UI;

namespace Recar2.Core.FramePresets
{
    /// <summary>The capture settings of one preset: how many frames it lasts, motion detection, exposure and gain.</summary>
    public sealed class PresetParameters
    {
        public PresetParameters(int duringFrames, bool useMotionDetection, int motionDetectionDelayFrames, double exposureTime, double gain)
        {
            DuringFrames = duringFrames;
            UseMotionDetection = useMotionDetection;
            MotionDetectionDelayFrames = motionDetectionDelayFrames;
            ExposureTime = exposureTime;
            // The gain is narrowed from double to float here.
            Gain = (float) gain;
        }

        public int DuringFrames { get; }
        public bool UseMotionDetection { get; }
        public int MotionDetectionDelayFrames { get; }

        /// <summary>Microseconds.</summary>
        public double ExposureTime { get; }

        public float Gain { get; }

        /// <summary>
        /// One frame per preset, no motion detection, 1000 microseconds of exposure and zero gain.
        /// </summary>
        public static PresetParameters Defaults { get; } = new PresetParameters(1, false, 0, 1000, 0);
    }

    /// <summary>A preset of the list being edited.</summary>
    public sealed class Preset
    {
        public Preset(PresetParameters parameters) => Parameters = parameters;

        public PresetParameters Parameters { get; set; }
    }

    /// <summary>The presets of a source and how it adjusts them to the scene's brightness.</summary>
    public sealed class PresetImageSourceParameters
    {
        public const string MinPresetCountErrorMessage = "At least one preset is required.";
        public const string MaxPresetCountErrorMessage = "At most 20 presets are allowed.";

        public PresetImageSourceParameters(IReadOnlyList<PresetParameters> presetParametersList, bool isAutoAdjustment,
            TimeSpan autoAdjustmentInterval, byte numberOfActivePresets, ushort numberOfCheckFrames,
            byte lowerLimitBrightness, byte upperLimitBrightness)
        {
            // Null is refused but an empty list is accepted. With an empty list the source never
            // changes preset and CurrentPreset is null.
            PresetParametersList = presetParametersList ?? throw new ArgumentNullException(nameof(presetParametersList));
            IsAutoAdjustment = isAutoAdjustment;
            AutoAdjustmentInterval = autoAdjustmentInterval;
            NumberOfActivePresets = numberOfActivePresets;
            NumberOfCheckFrames = numberOfCheckFrames;
            LowerLimitBrightness = lowerLimitBrightness;
            UpperLimitBrightness = upperLimitBrightness;
        }

        public IReadOnlyList<PresetParameters> PresetParametersList { get; }
        public bool IsAutoAdjustment { get; }
        public TimeSpan AutoAdjustmentInterval { get; }
        /// <summary>
        /// Used only while IsAutoAdjustment is set, and capped at the list's length when frames are
        /// counted.
        /// </summary>
        public byte NumberOfActivePresets { get; }
        public ushort NumberOfCheckFrames { get; }
        public byte LowerLimitBrightness { get; }
        public byte UpperLimitBrightness { get; }

        /// <summary>One day and one night preset, without auto-adjustment.</summary>
        public static PresetImageSourceParameters Defaults { get; } = new PresetImageSourceParameters(
            new ReadOnlyCollection<PresetParameters>(new[]
            {
                PresetParameters.Defaults,
                new PresetParameters(1, false, 0, 2000, 6)
            }),
            false, TimeSpan.FromSeconds(60), 2, 10, 50, 200);
    }

    /// <summary>
    /// An image source that takes the frames of another one in turns of presets: each preset holds
    /// for its DuringFrames frames, then the next one of the active presets (with auto-adjustment
    /// the first NumberOfActivePresets, otherwise all) takes over. Its setup page edits the presets.
    /// </summary>
    public sealed class PresetImageSource<T> : IImageSource where T : class, IImageSource
    {
        /// <summary>
        /// Republishes the wrapped source's frames to this source's own subscribers.
        /// </summary>
        private readonly ImageSourceImages _images = new ImageSourceImages();
        private readonly IDisposable _subscription;
        /// <summary>
        /// Guards _parameters, _presetIndex and _presetFrames, which both the frame callback and
        /// the public members use.
        /// </summary>
        private readonly object _sync = new object();
        private PresetImageSourceParameters _parameters = PresetImageSourceParameters.Defaults;
        /// <summary>
        /// Index into the preset list. The modulo in OnFrameReceived keeps it below the active
        /// count, and it is reset to 0 whenever the list is replaced.
        /// </summary>
        private int _presetIndex;
        /// <summary>
        /// Frames counted so far under the current preset.
        /// </summary>
        private int _presetFrames;

        public PresetImageSource(T originalImageSource)
        {
            OriginalImageSource = originalImageSource ?? throw new ArgumentNullException(nameof(originalImageSource));
            // The setup page is created only on demand, and it edits this same instance.
            Services.Add<IConfigurationUI>(new ConfigurationUI(() => new PresetImageSourceSetupControl<T>(this)));
            _subscription = originalImageSource.Images.Subscribe(OnFrameReceived);
        }

        public T OriginalImageSource { get; }

        public IImageSourceImages Images => _images;

        public ImageSourceServices Services { get; } = new ImageSourceServices();

        /// <summary>Setting it starts again with the first preset.</summary>
        public PresetImageSourceParameters Parameters
        {
            get => _parameters;
            set
            {
                lock (_sync)
                {
                    _parameters = value ?? throw new ArgumentNullException(nameof(value));
                    // Resetting both counters keeps the index valid when the new list is shorter,
                    // because OnFrameReceived reads list[_presetIndex].
                    _presetIndex = 0;
                    _presetFrames = 0;
                }
            }
        }

        /// <summary>The preset the frames are taken with now (null without presets).</summary>
        public PresetParameters CurrentPreset
        {
            get
            {
                lock (_sync)
                {
                    var list = _parameters.PresetParametersList;
                    // The bound check covers an empty list, which gives null.
                    return _presetIndex < list.Count ? list[_presetIndex] : null;
                }
            }
        }

        private void OnFrameReceived(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            lock (_sync)
            {
                var list = _parameters.PresetParametersList;
                // With auto-adjustment only the first NumberOfActivePresets presets take turns.
                // For example, 5 presets with 2 active cycle 0, 1, 0, 1.
                var active = _parameters.IsAutoAdjustment ? Math.Min(list.Count, (int) _parameters.NumberOfActivePresets) : list.Count;
                // A DuringFrames of 0 or less counts as 1. With DuringFrames 3, the counter
                // reaches 3 on the third frame, which still belongs to this preset, and the fourth
                // frame falls under the next one. When active is 0, nothing is counted and the
                // index stays put.
                if (active > 0 && ++_presetFrames >= Math.Max(1, list[_presetIndex].DuringFrames))
                {
                    _presetFrames = 0;
                    // After the last active preset, the modulo wraps back to the first.
                    _presetIndex = (_presetIndex + 1) % active;
                }
            }
            // The frame is published outside the lock, so subscribers do not run while the lock is
            // held.
            _images.Publish(frame, metadata);
        }

        public void Dispose()
        {
            // Unsubscribing first stops the frames before the wrapped source is disposed.
            _subscription.Dispose();
            OriginalImageSource.Dispose();
        }
    }
}
