/*
 * Renders video slots to bitmaps and looks for marker colours to check what the overlays draw: a
 * recognizing channel's stage bar and its position as the slot grows, the message shown when video
 * display is off, and a capture channel's motion strip. The kernel has two 320x180 test-pattern
 * channels, Gate (Recognize) and Yard (no intent given). OpenSlot binds a controller to one of
 * them in its own window and waits for frames before a test starts the kernel. Further tests check
 * that closing an extra video window leaves the others running, and that a channel's log window
 * lists only its own entries.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mallenom.Diagnostics.Logs;
using Mallenom.Imaging;
using Recar2.Core;
using Recar2.Core.Forms;
using Recar2.Core.UI;
using Recar2.UI;
using Xunit;
using static Recar2.Tests.ChannelSetupTests;

namespace Recar2.Tests
{
    public sealed class OverlaysAndLogTests : IDisposable
    {
        private readonly Kernel _kernel;

        public OverlaysAndLogTests()
        {
            _kernel = KernelOf(@"<Channels>
  <Channel Id='0' Name='Gate' Intended='Recognize' Source='TestPattern' Width='320' Height='180' FrameRate='20' />
  <Channel Id='1' Name='Yard' Source='TestPattern' Width='320' Height='180' FrameRate='20' />
</Channels>");
        }

        public void Dispose()
        {
            _kernel.Dispose();
        }

        /// <summary>
        /// Draws the control as it appears now, overlays included, and the caller disposes the
        /// bitmap.
        /// </summary>
        private static Bitmap Render(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        /// <summary>
        /// Scans the area row by row and stops at the first matching pixel. The area must lie
        /// within the bitmap, because GetPixel throws outside it.
        /// </summary>
        private static bool Any(Bitmap bitmap, Rectangle area, Func<Color, bool> test)
        {
            for (var y = area.Top; y < area.Bottom; y++)
                for (var x = area.Left; x < area.Right; x++)
                    if (test(bitmap.GetPixel(x, y))) return true;
            return false;
        }

        /// <summary>
        /// Matches only this exact colour of the stage bar, so no other shade of green counts.
        /// </summary>
        private static bool IsStageBar(Color c) => c.R == 0 && c.G == 150 && c.B == 0;

        /// <summary>A slot of the grid: a frame image in a window, its controller bound to a channel.</summary>
        private (Form, FrameImageVideoDisplayController) OpenSlot(int channelId)
        {
            // The image is docked to fill a 320x200 client area, so the slot is 320x200. The
            // caller owns and disposes the form.
            var form = new Form { ClientSize = new Size(320, 200) };
            var image = new ExtFrameImage { ChannelId = channelId, Dock = DockStyle.Fill };
            form.Controls.Add(image);
            var controller = new FrameImageVideoDisplayController(image, new KernelUIConfiguration()) { VideoChannel = _kernel.GetChannel(channelId) };
            form.Show();
            // Waits for a few frames so the slot is showing video before the test goes on.
            PumpUntil(() => image.FrameCount > 3);
            return (form, controller);
        }

        [Fact]
        public void RecognitionStageAppearsAtTheBottomRightAndDisabledVideoShowsOnlyTheMessage()
        {
            var (form, controller) = OpenSlot(0);
            using (form)
            {
                _kernel.StartAsync().Wait();
                new FrameImageVideoDisplayControllerConfiguration { ShowRecognitionStage = true }.ApplyTo(controller);
                // Waits until the channel's best stage reaches PlateSearch. The bar is then looked
                // for in the bottom-right part of the 320x200 slot, x 160..320 and y 150..200.
                PumpUntil(() => _kernel.GetChannel(0).ProcessUnit.BestAverageStage == ProcessUnitStage.PlateSearch);
                using (var before = Render(controller.Image))
                    Assert.True(Any(before, new Rectangle(160, 150, 160, 50), IsStageBar));

                // The status keeps to the bottom right corner when the slot grows.
                form.ClientSize = new Size(480, 300);
                Application.DoEvents();
                using (var after = Render(controller.Image))
                {
                    // After the slot grows to 480x300, the bar must be gone from the top-left
                    // 300x200 and appear in the new bottom-right corner, x 300..480 and y
                    // 250..300.
                    Assert.False(Any(after, new Rectangle(0, 0, 300, 200), IsStageBar));
                    Assert.True(Any(after, new Rectangle(300, 250, 180, 50), IsStageBar));
                }

                // With video display off, none of the test pattern's yellow may remain, but the
                // message's white text must be there.
                new FrameImageVideoDisplayControllerConfiguration { ShowVideoStream = false }.ApplyTo(controller);
                Application.DoEvents();
                using (var disabled = Render(controller.Image))
                {
                    var all = new Rectangle(Point.Empty, disabled.Size);
                    Assert.False(Any(disabled, all, c => c.R > 200 && c.G > 200 && c.B < 50), "no yellow bar of the test pattern");
                    Assert.True(Any(disabled, all, c => c.R > 200 && c.G > 200 && c.B > 200), "the message's white text");
                }
            }
        }

        [Fact]
        public void ACaptureChannelShowsItsMotionButNoStage()
        {
            var (form, controller) = OpenSlot(1);
            using (form)
            {
                _kernel.StartAsync().Wait();
                // Yard sets no Intended, so the stage bar must stay off even when asked for, while
                // its motion data is drawn in pure red within the bottom 24 rows.
                controller.ShowRecognitionStage = true;
                controller.ShowMotionData = true;
                PumpUntil(() =>
                {
                    using (var bitmap = Render(controller.Image))
                        return Any(bitmap, new Rectangle(0, 176, 320, 24), c => c.R == 255 && c.G == 0 && c.B == 0);
                });
                using (var bitmap = Render(controller.Image))
                    Assert.False(Any(bitmap, new Rectangle(Point.Empty, bitmap.Size), IsStageBar));
            }
        }

        [Fact]
        public void AnExtraVideoWindowShowsItsChannelAndClosingItLeavesTheOthersRunning()
        {
            using (var main = new MultiVideoForm(_kernel, new KernelUIConfiguration(), 0))
            {
                main.Show();
                var extra = new MultiVideoForm(_kernel, new KernelUIConfiguration(), 1);
                extra.Show();
                // The extra window opened for channel 1 selects a slot on that channel, and no
                // channel appears in two of its slots.
                var slot = (ExtFrameImage) extra.VideoControl.SelectedSlot.Control;
                Assert.Equal(1, slot.ChannelId);
                var ids = extra.VideoControl.Slots.Select(s => ((ExtFrameImage) s.Control).ChannelId).ToArray();
                Assert.Equal(ids.Distinct(), ids);
                PumpUntil(() => slot.FrameCount > 2 && slot.FrameSize == _kernel.GetChannel(1).LastFrameSize);

                // Closing the extra window must not stop the main window's second slot, which must
                // receive more than two further frames. The closed form is disposed, as Close does
                // for a non-modal form.
                extra.Close();
                var image = (ExtFrameImage) main.VideoControl.Slots[1].Control;
                var count = image.FrameCount;
                PumpUntil(() => image.FrameCount > count + 2);
                Assert.True(extra.IsDisposed);
            }
        }

        [Fact]
        public void ChannelLogWindowListsThatChannelsProcessingStartAndStopOnly()
        {
            // Logged before the window opens. Only entries after its last occurrence are compared,
            // and if it is absent the whole list must match.
            _kernel.GetChannel(1).Log.Info("before the window opened");
            using (var form = new LogForm(1))
            {
                form.Show();
                _kernel.StartAsync().Wait();
                _kernel.StopAsync().Wait();
                // An entry of channel 0 must not reach channel 1's window.
                _kernel.GetChannel(0).Log.Info("gate entry");
                var view = (LogView) form.Controls["logView1"];
                PumpUntil(() => view.Items.Cast<LogEntry>().Last().Message == "Processing stopped.");
                var lines = view.Items.Cast<LogEntry>().Select(e => e.Message).ToArray();

                Assert.Equal(new[] { "Processing started.", "Processing stopped." }, lines.Skip(Array.LastIndexOf(lines, "before the window opened") + 1));
                Assert.Equal("Channel 1", form.Text);
            }
        }
    }
}
