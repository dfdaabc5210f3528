/*
 * Checks channel setup rules directly on the kernel and algorithm types, without dialogs: image
 * rotation, mirroring and brightness, capture-zone clipping and plate-width filtering, the speed
 * calculation, and speed setup on a channel with no video source. Its internal static helpers are
 * shared with the other test classes through using static: a message pump with a timeout, a kernel
 * built from Channels.xml text, a recursive control lookup and a frame-to-client point conversion.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mallenom.Imaging;
using Mallenom.IPL;
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Core;
using Recar2.Core.UI;
using Xunit;

namespace Recar2.Tests
{
    /// <summary>The rules under the channel setup dialogs: preprocessing (R5), recognition zone (R6), speed (R7).</summary>
    public sealed class ChannelSetupTests
    {
        /// <summary>
        /// Processes pending window messages every 20 ms until the condition holds, and fails the
        /// test once 10 s have passed.
        /// </summary>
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

        /// <summary>A kernel on the channels that the given Channels.xml text names.</summary>
        internal static Kernel KernelOf(string channels)
        {
            // The channels text goes through a temporary file, which is deleted as soon as the
            // constructor returns or throws.
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, channels);
                return new Kernel(new KernelInitializationParameters { ChannelsFile = file });
            }
            finally { File.Delete(file); }
        }

        /// <summary>
        /// Searches the whole control tree, and Single fails unless exactly one control has the
        /// name.
        /// </summary>
        internal static T Find<T>(Control root, string name) where T : Control => (T) root.Controls.Find(name, true).Single();

        internal static Point ClientPointOf(ZonePreview preview, int x, int y)
        {
            // A zero-size rectangle at the frame point maps just that point, and its client
            // position is rounded to whole pixels.
            var r = preview.ToClient(new Rectangle(x, y, 0, 0));
            return new Point((int) Math.Round(r.X), (int) Math.Round(r.Y));
        }

        [Theory]
        [InlineData(90, 1, 0)]
        [InlineData(180, 2, 1)]
        [InlineData(270, 0, 2)]
        public void RotationMovesTheTopLeftPixelClockwise(int rotation, int x, int y)
        {
            // In a 3x2 frame the top-left pixel turns clockwise. At 90 it lands at (1, 0) of the
            // 2x3 result, at 180 at (2, 1) of 3x2, and at 270 at (0, 2) of 2x3. Its index is y
            // times the result's width plus x.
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
            // Mirroring swaps the two pixels, and brightness 20 is added to each colour channel
            // with clipping. Red 0xF0 (240) clips to 0xFF, green 0x10 becomes 0x24, blue 0 becomes
            // 0x14, and alpha 0xFF and 0x80 stay unchanged.
            var result = new ImageTransformParameters(0, true, false, 20).Apply(frame, null);
            Assert.Equal(unchecked((int) 0xFFFF2414), result.Pixels[1]);
            Assert.Equal(unchecked((int) 0x80141414), result.Pixels[0]);
        }

        [Fact]
        public void ZoneIsClippedToTheFrameAndPlatesOutsideOrOfOtherWidthsAreRefused()
        {
            var algorithm = new ConvenientAlgorithm(new ConvenientAlgorithmConfiguration { CaptureArea = new Rectangle(100, 50, 200, 100) }, new CompositeConfiguration("Default").PlateRecognitionPhaseConfiguration);
            algorithm.Recognition.SetPlateWidths(40, 80);
            // The 200x100 zone at (100, 50) is cut to the 160x90 frame. A 40-wide plate inside it
            // is accepted, one starting at x 90 (left of the zone) is refused, and one 30 wide
            // (below the 40..80 range) is refused.
            Assert.Equal(Rectangle.FromLTRB(100, 50, 160, 90), algorithm.GetCaptureArea(new Size(160, 90)));
            Assert.True(algorithm.Accepts(new Rectangle(110, 60, 40, 10), new Size(160, 90)));
            Assert.False(algorithm.Accepts(new Rectangle(90, 60, 40, 10), new Size(160, 90)));
            Assert.False(algorithm.Accepts(new Rectangle(110, 60, 30, 10), new Size(160, 90)));
            Assert.Throws<ArgumentOutOfRangeException>(() => algorithm.Recognition.SetPlateWidths(80, 40));
        }

        [Fact]
        public void SpeedIsTheDistanceOverTheTimeBetweenTheLines()
        {
            var speed = new SpeedControlConfiguration();
            speed.Set(true, 20, 60, 12.5);
            // 12.5 over one second is 12.5 per second, and times 3.6 that gives 45 km/h. Equal
            // entry and exit lines are refused, and so is a zero time.
            Assert.Equal(45, speed.GetSpeedKmh(TimeSpan.FromSeconds(1)), 3);
            Assert.Throws<ArgumentException>(() => speed.Set(true, 30, 30, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => speed.GetSpeedKmh(TimeSpan.Zero));
        }

        [Fact]
        public void SpeedAreaOfAChannelWithNoImageSourceIsNotSetUp()
        {
            using (var kernel = KernelOf("<Channels><Channel Id='0' Name='A' Modifiers='SpeedMeasureFactory' /></Channels>"))
                Assert.Equal(DialogResult.None, kernel.VideoChannels[0].CreateAreaSpeedMeasure().DialogResult);
        }
    }
}
