/*
 * Extension methods on IVideoChannel that open per-channel UI: a video window, a log window, and
 * modal setup dialogs for the video source, image transform, capture area and plate size, speed
 * measurement, and processing algorithms. Most methods cast the interface to the concrete
 * VideoChannel to reach its Kernel and ProcessUnit, so another implementation fails the cast. Open
 * video and log windows are recorded in two static lists through FormTracker. A tracker drops its
 * entry when the form closes, or closes the form when the owning kernel starts disposing. The
 * Create…Context methods build the context objects that SetupTransformation and
 * SetupCaptureAreaAndPlateSize take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mallenom;
using Mallenom.Imaging;
using Mallenom.Setup;
using static Mallenom.Verify;
using Mallenom.Video;
using Mallenom.Localization;
using Mallenom.IPL;
using Recar2.AlgProcessor.UI;
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Controls;
using Recar2.Core.Forms;
using Recar2.Core.Settings;
using Recar2.Core.UI.Controls;
using AppServices = Mallenom.AppServices;
using LocalizedString = Mallenom.Localization.LocalizedString;

namespace Recar2.Core.UI
{
    public static class VideoChannelExtensions
    {
        /// <summary>
        /// Every call creates a new MultiVideoForm, so several video windows can be open for one
        /// channel. The tracker is registered before Show so that closing the form, or disposing
        /// the kernel, removes it from _videoForms.
        /// </summary>
        public static Form ShowVideoWindow(this IVideoChannel videoChannel, KernelUIConfiguration configuration)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Argument.IsFalse(videoChannel.IsDisposed, nameof(videoChannel), "Associated video channel is disposed.");

            var form = new MultiVideoForm(((VideoChannel)videoChannel).Kernel, configuration, videoChannel.Id);
            var tracker = new FormTracker(_videoForms, (VideoChannel)videoChannel, form);
            _videoForms.Add(tracker);
            form.Show();

            return form;
        }

        /// <summary>
        /// At most one log window is kept per channel. If _logForms already holds a tracker for
        /// this same channel object, that form is brought to the front and returned instead of
        /// opening a second one.
        /// </summary>
        public static Form ShowLogWindow(this IVideoChannel videoChannel)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Argument.IsFalse(videoChannel.IsDisposed, "Associated kernel is disposed.");

            var tracker = _logForms.FirstOrDefault(t => t.VideoChannel == videoChannel);
            if (tracker != null)
            {
                tracker.Form.Activate();
                return tracker.Form;
            }

            var form = new Recar2.UI.LogForm(videoChannel.Id);
            tracker = new FormTracker(_logForms, (VideoChannel)videoChannel, form);
            _logForms.Add(tracker);
            form.Show();

            return form;
        }

        /// <summary>
        /// Returns DialogResult.None when the channel has no image source; otherwise it passes on
        /// whatever the source's own setup dialog returns.
        /// </summary>
        public static DialogResult SetupVideoSource(this IVideoChannel videoChannel, IWin32Window owner = null)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));

            var imageSource = videoChannel.ImageSource;
            if (imageSource == null)
            {
                return DialogResult.None;
            }

            return imageSource.ShowSetupDialog(owner);
        }

        public static ImageTransformSetupContext CreateDefaultImageTransformSetupContext(this IVideoChannel videoChannel)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));

            // The preview shows the live, untransformed stream, which the transform setup needs as
            // its input. The capture-area context below previews the Transformed stream instead.
            var previewImage = new VideoStreamAsPreviewImageSource(videoChannel.VideoStreams.Live);

            var context = new ImageTransformSetupContext();

            // The `as` cast with `?.` leaves the allocator reference null for a channel that is
            // not a VideoChannel, rather than throwing.
            context.ImageDataAllocatorReference = (videoChannel as VideoChannel)?.Kernel.ImageDataAllocatorReference;
            context.PreviewImageSources = new IPreviewImageSource[] { previewImage };

            return context;
        }

        /// <summary>
        /// The second value of the result is the form's ParametersWereUpdated flag, not derived
        /// from the dialog result. A channel without an image source gets (None, false) and no form
        /// is shown.
        /// </summary>
        public static SetupResult SetupTransformation(this IVideoChannel videoChannel, ImageTransformSetupContext context, IWin32Window owner = null)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Argument.IsNotNull(context, nameof(context));
            Argument.IsFalse(videoChannel.IsDisposed, nameof(videoChannel), "Associated video channel is disposed.");

            if (videoChannel.ImageSource == null)
            {
                return new SetupResult(DialogResult.None, false);
            }

            using (var transformSetup = new ImageTransformSetupForm(context, videoChannel.ImageTransformParametersSource))
            {
                return new SetupResult(owner != null ? transformSetup.ShowDialog(owner) : transformSetup.ShowDialog(), transformSetup.ParametersWereUpdated);
            }
        }

        public static ConvenientAlgorithmSetupContext CreateDefaultCaptureAreaAndPlateSizeSetupContext(this IVideoChannel videoChannel, ConvenientSetupUIConfiguration configuration)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Argument.IsNotNull(configuration, nameof(configuration));

            var channel = (VideoChannel)videoChannel;
            // The channel must already have a process unit; otherwise Argument throws before any
            // context is built.
            Argument.IsNotNull(channel.ProcessUnit, nameof(videoChannel));

            // The context is wired to the live channel. ExternalProcessing maps "suspend
            // processing" onto SurveillanceOnly, and resolution is read from the last frame.
            // Previews come from the transformed stream or from an image matrix that starts out
            // empty.
            return new ConvenientAlgorithmSetupContext(channel.ChannelName)
            {
                Configuration = channel.ProcessUnit?.Configuration.CompositeConfiguration.ConvenientAlgorithmConfiguration,
                RecogConfiguration = channel.ProcessUnit?.Configuration.CompositeConfiguration.PlateRecognitionPhaseConfiguration,
                UIConfiguration = configuration,
                IsAdvanced = channel.Kernel.AdvancedMode,
                PhasesFactory = (PPAPhasesFactory)channel.ProcessUnit.PhasesFactory,
                ExternalProcessing = new ExternalProcessing(channel),
                VideoResolutionInfo = new VideoChannelResolutionInfo(channel),
                ImageSourceFactories = new IPreviewImageSourceFactory[]
                {
                    new ImageStreamAsPreviewImageSourceFactory(videoChannel.VideoStreams.Transformed),
                    new ImageMatrixAsPreviewImageSourceFactory(channel.Kernel.ImageDataAllocator, imageMatrix: null)
                }
            };
        }

        public static SetupResult CreateAreaSpeedMeasure(this IVideoChannel videoChannel, IWin32Window owner = null)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));

            var images = videoChannel.ImageSource?.Images;

            // Stays null if the configuration is missing or building the control fails (as it does
            // for a channel with no image source). Either way the method returns DialogResult.None
            // and nothing changes.
            ISetupControl setupControl = null;

            try
            {
                // A missing process unit or a missing composite configuration makes this null,
                // just like a missing speed configuration, and the method returns (None, false).
                var parameters = ((VideoChannel)videoChannel).ProcessUnit?.Configuration.CompositeConfiguration?.SpeedControlConfiguration;

                if (parameters == null)
                {
                    return new SetupResult(DialogResult.None, false);
                }

                setupControl = new SpeedMeasureSetupControl(images, parameters);
            }
            catch (Exception exception) when (!exception.IsCritical())
            {
                // Non-critical exceptions from building the control are logged and swallowed, and
                // setupControl stays null.
                videoChannel.Log.Error("SpeedMeasureSetupControl create failed.", exception);
            }

            if (setupControl == null)
            {
                return new SetupResult(DialogResult.None, false);
            }

            try
            {
                using (var form = new AlgorithmsSetupForm(setupControl))
                {
                    var result = owner != null
                        ? form.ShowDialog(owner)
                        : form.ShowDialog();
                    // Any result other than Cancel counts as a change. For example, OK gives (OK,
                    // true), while closing via Cancel gives (Cancel, false).
                    return new SetupResult(result, result != DialogResult.Cancel);
                }
            }
            finally { setupControl.Dispose(); }
        }

        /// <summary>
        /// This method follows the same create-then-show pattern as CreateAreaSpeedMeasure. The
        /// guard here is the presence of the process unit's ConvenientAlgorithm rather than a
        /// configuration section.
        /// </summary>
        public static SetupResult SetupCaptureAreaAndPlateSize(this IVideoChannel videoChannel, ConvenientAlgorithmSetupContext context, IWin32Window owner = null)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));
            Argument.IsNotNull(context, nameof(context));

            ISetupControl setupControl = null;

            try
            {
                if (((VideoChannel)videoChannel).ProcessUnit?.ConvenientAlgorithm == null)
                {
                    return new SetupResult(DialogResult.None, false);
                }

                setupControl = new ConvenientAlgorithmSetupControl(context);
            }
            catch (Exception exception) when (!exception.IsCritical())
            {
                videoChannel.Log.Error("ConvenientAlgorithmSetupControl create failed.", exception);
            }

            if (setupControl == null)
            {
                return new SetupResult(DialogResult.None, false);
            }

            try
            {
                using (var form = new AlgorithmsSetupForm(setupControl))
                {
                    var result = owner != null
                        ? form.ShowDialog(owner)
                        : form.ShowDialog();
                    return new SetupResult(result, result != DialogResult.Cancel);
                }
            }
            finally { setupControl.Dispose();}
        }

        public static DialogResult ShowAlgsSetupForm(this IVideoChannel videoChannel, IWin32Window owner = null)
		{
			Argument.IsNotNull(videoChannel, nameof(videoChannel));

			// ToArray runs the lazy iterator exactly once. The same control instances are then
			// both tested for emptiness and handed to the form.
			var setupControls = GetAlgSetupControls((VideoChannel)videoChannel).ToArray();

			// If the channel's intent yields no controls, no form is shown and None is returned.
			return setupControls.Any()
				? ShowSetupForm()
				: DialogResult.None;

			DialogResult ShowSetupForm()
			{
				using (var form = new SetupForm(setupControls) { HelpButton = false })
				{
					form.Font = SystemFonts.MessageBoxFont;
					// The title is the localized "ProcessParameters" text followed by a space and
					// the channel name.
					form.Text = Locale.Current.GetString(LocalizationScope + "ProcessParameters", null) + " " + videoChannel.ChannelName;
					return owner != null
						? form.ShowDialog(owner)
						: form.ShowDialog();
				}
			}
		}

        /// <summary>
        /// This iterator yields controls by channel intent, in this order. Capture gets general,
        /// motion, vehicle (64-bit only), process-unit and video-processing controls. AutoTest gets
        /// general and process-unit controls. EvidenceClassifier gets general, parking, motion,
        /// vehicle (64-bit only) and process-unit controls. Any other intent yields nothing.
        /// </summary>
        private static IEnumerable<ISetupControl> GetAlgSetupControls(VideoChannel videoChannel)
        {
			if (videoChannel.Intended == ChannelIntend.Capture
				|| videoChannel.Intended == ChannelIntend.AutoTest
				|| videoChannel.Intended == ChannelIntend.EvidenceClassifier)
			{
				// The general setup is skipped when the channel has no process unit.
				if (videoChannel.ProcessUnit != null)
				{
					yield return new GeneralAlgSetup(new ProcessUnitConfigurationContext(videoChannel));
				}
			}

            if (videoChannel.Intended == ChannelIntend.EvidenceClassifier)
            {
                yield return new ParkingMonitoringAlgorithmSetup(videoChannel.ProcessUnitConfiguration);
            }

            if (videoChannel.Intended == ChannelIntend.Capture
                || videoChannel.Intended == ChannelIntend.EvidenceClassifier)
            {
                // Unlike the general setup, this step uses the process unit directly, including
                // its phases factory.
                yield return new MotionDetectionSetup(videoChannel.ProcessUnitConfiguration, videoChannel, videoChannel.Kernel.AdvancedMode, videoChannel.ProcessUnit.PhasesFactory);

                // Vehicle detection setup is offered only when running as a 64-bit process.
                if (Environment.Is64BitProcess)
                {
                    yield return new VehicleDetectionSetupControl(videoChannel.ProcessUnitConfiguration);
                }
            }

            if (videoChannel.Intended == ChannelIntend.Capture
                || videoChannel.Intended == ChannelIntend.AutoTest
                || videoChannel.Intended == ChannelIntend.EvidenceClassifier)
            {
                foreach (var setupControl in videoChannel.ProcessUnit.GetSetupControls(videoChannel.Kernel.AdvancedMode))
                {
                    yield return setupControl;
                }
            }


            if (videoChannel.Intended == ChannelIntend.Capture)
            {
                foreach (var setupControl in videoChannel.ProcessUnit.GetSetupControlsForVideoProcessing())
                {
                    yield return setupControl;
                }
            }
        }

        /// <summary>
        /// This scope prefixes the resource keys "ProcessParameters" and
        /// "VideoPreviewSourceDisplayName" used in this class.
        /// </summary>
        private static LocalizationScope LocalizationScope { get; } = new LocalizationScope(nameof(VideoChannelExtensions));

        /// <summary>
        /// These static lists are shared by all channels and kernels. Entries are added by
        /// ShowVideoWindow and ShowLogWindow and removed only by their FormTracker.
        /// </summary>
        private static readonly List<FormTracker> _videoForms = new List<FormTracker>();
        private static readonly List<FormTracker> _logForms = new List<FormTracker>();

        /// <summary>
        /// This adapter exposes a channel stream's images as a preview source. Every instance
        /// returns the same static description, labelled with the localized "Video" text.
        /// </summary>
        private sealed class VideoStreamAsPreviewImageSource : IPreviewImageSource
        {
            public VideoStreamAsPreviewImageSource(IImageSourceImages images)
            {
                Argument.IsNotNull(images, nameof(images));
                Images = images;
            }

            [NotNull]
            public PreviewImageSourceDescription Description => SharedDescription;

            [NotNull]
            public IImageSourceImages Images { get; }

            [NotNull]
            private static PreviewImageSourceDescription SharedDescription { get; } = new PreviewImageSourceDescription(null, new LocalizedString(LocalizationScope + "VideoPreviewSourceDisplayName", "Video"));
        }

        /// <summary>
        /// A tracker links a form to its channel's kernel and to the list holding it. Whichever
        /// event fires first unsubscribes both handlers, so the tracker is removed once and the
        /// other event cannot act on it afterwards.
        /// </summary>
        private sealed class FormTracker
        {
            private readonly List<FormTracker> _container;

            public FormTracker(List<FormTracker> container, VideoChannel videoChannel, Form form)
            {
                _container = container;

                VideoChannel = videoChannel;
                Form = form;

                videoChannel.Kernel.Disposing += OnKernelDisposing;
                form.FormClosed += OnFormClosed;
            }

            public VideoChannel VideoChannel { get; }
            public Form Form { get; }

            private void OnFormClosed(object sender, FormClosedEventArgs args)
            {
                Form.FormClosed -= OnFormClosed;
                VideoChannel.Kernel.Disposing -= OnKernelDisposing;

                _container.Remove(this);
            }

            private void OnKernelDisposing(object sender, EventArgs args)
            {
                // FormClosed is detached before Close, so closing the form here does not also run
                // OnFormClosed.
                Form.FormClosed -= OnFormClosed;
                VideoChannel.Kernel.Disposing -= OnKernelDisposing;

                Form.Close();

                _container.Remove(this);
            }
        }

        /// <summary>
        /// Setting IsSuspendProcessing to true puts the channel into SurveillanceOnly mode, and
        /// setting it to false takes it out.
        /// </summary>
        private sealed class ExternalProcessing : IExternalProcessing
        {
            private readonly VideoChannel _channel;

            public ExternalProcessing(VideoChannel channel)
            {
                Argument.IsNotNull(channel, nameof(channel));
                _channel = channel;
            }

            public bool IsSuspendProcessing 
            { 
                get => _channel.SurveillanceOnly;
                set => _channel.SurveillanceOnly = value;
            }
        }

        private sealed class VideoChannelResolutionInfo : IVideoResolutionInfo
        {
            public VideoChannelResolutionInfo(VideoChannel videoChannel)
            {
                Argument.IsNotNull(videoChannel, nameof(videoChannel));

                VideoChannel = videoChannel;
            }

            private VideoChannel VideoChannel { get; }

            /// <summary>
            /// Size is read from the channel on every access, not cached. For example, after a
            /// 1920×1080 frame, Width returns 1920 and Height returns 1080.
            /// </summary>
            public int Height => VideoChannel.LastFrameSize.Height;
            public int Width => VideoChannel.LastFrameSize.Width;
        }
    }
}
