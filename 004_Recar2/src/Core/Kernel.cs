/*
 * Reads the channels listed in an XML settings file into video channels and switches their
 * processing on and off as a group. Each channel may get a test-pattern image source built from
 * its element's attributes. The volatile state goes Stopped, Run, Running on start and Running,
 * Stop, Stopped on stop, so a repeated start or stop returns at once, as does a call made while
 * the other is still running. Dispose raises Disposing before the channels and the allocator are
 * disposed, so handlers still find live channels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Mallenom.Diagnostics.Logs;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Video;

namespace Recar2.Core
{
    /// <summary>
    /// Processing states of the kernel: Run and Stop are the passages between Stopped and Running.
    /// </summary>
    public enum KernelState
    {
        Stopped,
        Run,
        Running,
        Stop
    }

    public sealed class KernelInitializationParameters
    {
        /// <summary>
        /// The settings file naming the channels and their image sources; by default Channels.xml
        /// beside the program.
        /// </summary>
        public string ChannelsFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Channels.xml");
    }

    /// <summary>
    /// Owns the video channels read from the settings file; their video runs from the start, and
    /// StartAsync / StopAsync switch their processing on and off.
    /// </summary>
    public sealed class Kernel : IDisposable
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();

        /// <summary>
        /// Kept in settings-file order; the constructor rejects a second element with an Id already
        /// listed, so Id is unique here.
        /// </summary>
        private readonly List<VideoChannel> _channels = new List<VideoChannel>();
        /// <summary>
        /// Volatile, so a thread polling State sees the latest step without taking a lock.
        /// </summary>
        private volatile KernelState _state;

        public Kernel(KernelInitializationParameters parameters)
        {
            // The allocator is created before the channel loop because CreateImageSource hands it
            // to every test-pattern source.
            ImageDataAllocator = new ImageDataAllocator();
            ImageDataAllocatorReference = new Reference<ImageDataAllocator>(ImageDataAllocator);

            // <Channels><Channel Id="0" Name="..." Intended="Capture" Source="TestPattern" Width=".." Height=".." FrameRate=".." /></Channels>
            foreach (var element in XElement.Load(parameters.ChannelsFile).Elements("Channel"))
            {
                // The explicit conversion throws when Id is missing or not a number, while Name
                // and Intended fall back to defaults.
                var id = (int) element.Attribute("Id");
                if (ChannelExists(id)) throw new InvalidDataException($"Channel {id} is configured twice in {parameters.ChannelsFile}.");
                var name = (string) element.Attribute("Name") ?? $"Channel {id}";
                // Enum.Parse here is case-sensitive, so an unknown or differently cased Intended
                // value throws and the kernel is not built.
                var intended = (ChannelIntend) Enum.Parse(typeof(ChannelIntend), (string) element.Attribute("Intended") ?? nameof(ChannelIntend.Capture));
                _channels.Add(new VideoChannel(this, id, name, intended, CreateImageSource(element, name)));
                // Splitting is plain, with no trimming: "a,b" gives "a" and "b", but "a, b" keeps
                // the leading space in " b".
                _channels[_channels.Count - 1].DecisionModifiers = ((string) element.Attribute("Modifiers") ?? "").Split(',');
            }
            Log.Info($"{_channels.Count} channel(s) read from {parameters.ChannelsFile}.");
        }

        public event EventHandler Disposing;

        public IReadOnlyList<VideoChannel> VideoChannels => _channels;

        public KernelState State
        {
            get => _state;
            private set => _state = value;
        }

        public bool AdvancedMode { get; set; }

        public ImageDataAllocator ImageDataAllocator { get; }

        public IReadOnlyReference<ImageDataAllocator> ImageDataAllocatorReference { get; }

        public bool IsDisposed { get; private set; }

        public bool ChannelExists(int id) => _channels.Any(c => c.Id == id);

        public VideoChannel GetChannel(int id) =>
            _channels.FirstOrDefault(c => c.Id == id) ?? throw new ArgumentOutOfRangeException(nameof(id), id, "No such channel.");

        /// <summary>Starts processing on every channel; does nothing unless the kernel is stopped.</summary>
        public async Task StartAsync()
        {
            if (State != KernelState.Stopped) return;
            State = KernelState.Run;
            // The channels start one after another on a pool thread; if one throws, the state
            // stays at Run, so later StartAsync and StopAsync calls both return at once.
            await Task.Run(() => _channels.ForEach(c => c.StartProcessing())).ConfigureAwait(false);
            State = KernelState.Running;
            Log.Info("Processing started.");
        }

        /// <summary>Stops processing on every channel; does nothing unless the kernel is running.</summary>
        public async Task StopAsync()
        {
            if (State != KernelState.Running) return;
            State = KernelState.Stop;
            // If a channel throws while stopping, the state stays at Stop in the same way.
            await Task.Run(() => _channels.ForEach(c => c.StopProcessing())).ConfigureAwait(false);
            State = KernelState.Stopped;
            Log.Info("Processing stopped.");
        }

        public void Dispose()
        {
            // A second Dispose returns here, so Disposing is raised and the channels are disposed
            // only once.
            if (IsDisposed) return;
            Disposing?.Invoke(this, EventArgs.Empty);
            _channels.ForEach(c => c.Dispose());
            ImageDataAllocator.Dispose();
            State = KernelState.Stopped;
            IsDisposed = true;
        }

        /// <summary>
        /// A missing Source attribute yields a channel with no image source; any other name not
        /// handled below throws and aborts the constructor.
        /// </summary>
        private IImageSource CreateImageSource(XElement channel, string name)
        {
            var source = (string) channel.Attribute("Source");
            switch (source)
            {
                case null:
                    return null;
                case "TestPattern":
                    // Without attributes the pattern is 640 by 360 at 10 frames a second.
                    // FrameRate is parsed with the invariant culture, so "12.5" needs a dot on any
                    // locale.
                    return new TestPatternImageSource(ImageDataAllocator, name,
                        (int?) channel.Attribute("Width") ?? 640,
                        (int?) channel.Attribute("Height") ?? 360,
                        double.Parse((string) channel.Attribute("FrameRate") ?? "10", CultureInfo.InvariantCulture));
                // The preset source wraps a test pattern built with the same defaults as above.
                case "Preset":
                    // A test pattern camera taking its frames in turns of presets.
                    return new FramePresets.PresetImageSource<TestPatternImageSource>(new TestPatternImageSource(ImageDataAllocator, name,
                        (int?) channel.Attribute("Width") ?? 640,
                        (int?) channel.Attribute("Height") ?? 360,
                        double.Parse((string) channel.Attribute("FrameRate") ?? "10", CultureInfo.InvariantCulture)));
                default:
                    throw new InvalidDataException($"Unknown image source '{source}' in channel {name}.");
            }
        }
    }
}
