using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.IPL;
using Recar2.AlgProcessor.UI;
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Core;
using Xunit;

namespace Recar2.Tests
{
    /// <summary>The channel setup dialogs: preprocessing (R5), recognition zone (R6), speed-measure area (R7).</summary>
    public sealed class ChannelSetupTests : IDisposable
    {
        private readonly string _channelsFile = Path.GetTempFileName();
        private readonly Kernel _kernel;

        public ChannelSetupTests()
        {
            File.WriteAllText(_channelsFile, "<Channels><Channel Id='0' Name='A' Source='TestPattern' Width='160' Height='90' FrameRate='25' /></Channels>");
            _kernel = new Kernel(new KernelInitializationParameters { ChannelsFile = _channelsFile });
        }

        public void Dispose()
        {
            _kernel.Dispose();
            File.Delete(_channelsFile);
        }

        private VideoChannel Channel => _kernel.VideoChannels[0];

        internal static void PumpUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        internal static T Find<T>(Control root, string name) where T : Control => (T) root.Controls.Find(name, true).Single();

        internal static Point ClientPointOf(ZonePreview preview, int x, int y)
        {
            var r = preview.ToClient(new Rectangle(x, y, 0, 0));
            return new Point((int) Math.Round(r.X), (int) Math.Round(r.Y));
        }

        private Size NextTransformedFrameSize()
        {
            var size = Size.Empty;
            using (Channel.VideoStreams.Transformed.Subscribe((f, m) => size = f.Value.Size))
                PumpUntil(() => !size.IsEmpty);
            return size;
        }

        [Fact]
        public void PreprocessingOkTurnsTheTransformedStream()
        {
            Assert.Equal(new Size(160, 90), NextTransformedFrameSize());
            var context = new ImageTransformSetupContext
            {
                ImageDataAllocatorReference = _kernel.ImageDataAllocatorReference,
                PreviewImageSources = new IPreviewImageSource[] { new ImageStreamAsPreviewImageSourceFactory(Channel.VideoStreams.Live).Create() }
            };
            using (var form = new ImageTransformSetupForm(context, Channel.ImageTransformParametersSource))
            {
                form.Show();
                Find<ComboBox>(form, "rotationBox").SelectedItem = 90;
                PumpUntil(() => form.Preview.FrameSize == new Size(90, 160));
                Find<Button>(form, "okButton").PerformClick();
                Assert.True(form.ParametersWereUpdated);
            }
            Assert.Equal(90, Channel.ImageTransformParametersSource.Parameters.Rotation);
            Assert.Equal(new Size(90, 160), NextTransformedFrameSize());
        }

        [Theory]
        [InlineData(90, 1, 0)]
        [InlineData(180, 2, 1)]
        [InlineData(270, 0, 2)]
        public void RotationMovesTheTopLeftPixelClockwise(int rotation, int x, int y)
        {
            var frame = new ImageData(3, 2);
            frame.Pixels[0] = 0x7F102030;
            var turned = new ImageTransformParameters(rotation, false, false, 0).Apply(frame, null);
            Assert.Equal(0x7F102030, turned.Pixels[y * turned.Width + x]);
        }

        [Fact]
        public void MirroringAndBrightnessKeepAlphaAndClipChannels()
        {
            var frame = new ImageData(2, 1);
            frame.Pixels[0] = unchecked((int) 0xFFF01000);
            frame.Pixels[1] = unchecked((int) 0x80000000);
            var result = new ImageTransformParameters(0, true, false, 20).Apply(frame, null);
            Assert.Equal(unchecked((int) 0xFFFF2414), result.Pixels[1]);
            Assert.Equal(unchecked((int) 0x80141414), result.Pixels[0]);
        }

        [Fact]
        public void ZoneDraggedOnThePreviewIsAppliedWithThePlateSizes()
        {
            var zone = new ConvenientAlgorithmConfiguration();
            var recognition = new PlateRecognitionPhaseConfiguration();
            var context = new ConvenientAlgorithmSetupContext(Channel.ChannelName)
            {
                Configuration = zone,
                RecogConfiguration = recognition,
                ImageSourceFactories = new IPreviewImageSourceFactory[] { new ImageStreamAsPreviewImageSourceFactory(Channel.VideoStreams.Transformed) }
            };
            using (var control = new ConvenientAlgorithmSetupControl(context))
            using (var form = new AlgorithmsSetupForm(control))
            {
                form.Show();
                PumpUntil(() => !control.Preview.FrameSize.IsEmpty && control.Preview.FrameBounds.Width > 0);
                var preview = control.Preview;
                var from = ClientPointOf(preview, 20, 10);
                var to = ClientPointOf(preview, 140, 80);
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(preview, new object[] { new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0) });
                typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(preview, new object[] { new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0) });
                Find<NumericUpDown>(form, "maxWidthBox").Value = 120;
                Find<Button>(form, "okButton").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.InRange(zone.CaptureArea.X, 19, 21);
            Assert.InRange(zone.CaptureArea.Bottom, 79, 81);
            Assert.Equal(120, recognition.MaxPlateWidth);
        }

        [Fact]
        public void ZoneIsClippedToTheFrameAndPlatesOutsideOrOfOtherWidthsAreRefused()
        {
            var algorithm = new ConvenientAlgorithm(new ConvenientAlgorithmConfiguration { CaptureArea = new Rectangle(100, 50, 200, 100) }, new PlateRecognitionPhaseConfiguration());
            algorithm.Recognition.SetPlateWidths(40, 80);
            Assert.Equal(Rectangle.FromLTRB(100, 50, 160, 90), algorithm.GetCaptureArea(new Size(160, 90)));
            Assert.True(algorithm.Accepts(new Rectangle(110, 60, 40, 10), new Size(160, 90)));
            Assert.False(algorithm.Accepts(new Rectangle(90, 60, 40, 10), new Size(160, 90)));
            Assert.False(algorithm.Accepts(new Rectangle(110, 60, 30, 10), new Size(160, 90)));
            Assert.Throws<ArgumentOutOfRangeException>(() => algorithm.Recognition.SetPlateWidths(80, 40));
        }

        [Fact]
        public void SpeedLinesArePlacedByClicksAndApplied()
        {
            var speed = new SpeedControlConfiguration();
            using (var control = new SpeedMeasureSetupControl(Channel.ImageSource.Images, speed))
            using (var form = new AlgorithmsSetupForm(control))
            {
                form.Show();
                PumpUntil(() => control.Preview.FrameBounds.Height > 0);
                var click = ClientPointOf(control.Preview, 80, 20);
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(control.Preview, new object[] { new MouseEventArgs(MouseButtons.Left, 1, click.X, click.Y, 0) });
                Find<CheckBox>(form, "enabledBox").Checked = true;
                Find<NumericUpDown>(form, "distanceBox").Value = 12.5m;
                Find<Button>(form, "okButton").PerformClick();
            }
            Assert.True(speed.Enabled);
            Assert.InRange(speed.EntryLine, 19, 21);
            Assert.Equal(60, speed.ExitLine);
            Assert.Equal(45, speed.GetSpeedKmh(TimeSpan.FromSeconds(1)), 3);
        }
    }
}
