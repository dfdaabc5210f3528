/*
 * Windows Forms tests of the multi-video grid: each test gets a new kernel with three test-pattern
 * channels and a shown form over it, built in the constructor and disposed after the test. The
 * tests act on the grid and its toolbar, then spin the message loop with PumpUntil, taken from
 * ChannelSetupTests through the static using, until frames or state changes arrive.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mallenom.Imaging;
using Recar2.Core;
using Recar2.Core.Forms;
using Recar2.Core.UI;
using Xunit;
using static Recar2.Tests.ChannelSetupTests;

// One collection on one dedicated thread: Mono resumes every Windows Forms await on the thread that
// made the first control, so the tests must all run there.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly, MaxParallelThreads = 1)]

namespace Recar2.Tests
{
    public sealed class VideoGridTests : IDisposable
    {
        private readonly Kernel _kernel;
        private readonly MultiVideoForm _form;

        public VideoGridTests()
        {
            // Three channels of different frame sizes: the grid gets 2x2 slots, the last one has no channel.
            _kernel = KernelOf(@"<Channels>
  <Channel Id='0' Name='A' Source='TestPattern' Width='160' Height='90' FrameRate='20' />
  <Channel Id='1' Name='B' Source='TestPattern' Width='200' Height='100' FrameRate='20' />
  <Channel Id='2' Name='C' Source='TestPattern' Width='240' Height='120' FrameRate='20' />
</Channels>");
            _form = new MultiVideoForm(_kernel, new KernelUIConfiguration(), 0);
            _form.Show();
        }

        public void Dispose()
        {
            _form.Dispose();
            _kernel.Dispose();
        }

        /// <summary>
        /// Casts every slot's control to ExtFrameImage and copies them into an array, so the result
        /// is a snapshot that must be read again after the grid is rebuilt.
        /// </summary>
        private ExtFrameImage[] SlotImages => _form.VideoControl.Slots.Select(s => (ExtFrameImage) s.Control).ToArray();

        [Fact]
        public void EverySlotShowsTheLiveFramesOfItsOwnChannel()
        {
            var images = SlotImages;
            Assert.Equal(4, images.Length);

            PumpUntil(() => images.Take(3).All(i => i.FrameCount > 2));

            // The channel sizes differ (160x90, 200x100, 240x120), so a slot showing any other
            // channel's frames would fail this match.
            foreach (var image in images.Take(3))
                Assert.Equal(_kernel.GetChannel(image.ChannelId).LastFrameSize, image.FrameSize);
            Assert.Equal(0, images[3].FrameCount);
        }

        [Fact]
        public void SlotsAddedToTheGridGetTheirChannelsVideo()
        {
            // Shrinking the grid and growing it back to 2x2 makes the grid add slots again, and
            // the images are read only after that.
            _form.VideoControl.GridSize = 1;
            _form.VideoControl.GridSize = 2;
            var images = SlotImages;

            PumpUntil(() => images.Take(3).All(i => i.FrameCount > 2));
        }

        [Fact]
        public void ProcessingButtonStartsAndStopsTheKernel()
        {
            var toolStrip = (ToolStrip) _form.VideoControl.Controls["videoGridToolStrip"];
            var button = toolStrip.Items["processingButton"];
            Assert.Equal(KernelState.Stopped, _kernel.State);
            // Channel 2 is marked surveillance only before starting, so processing must skip it
            // while channels 0 and 1 count processed frames.
            _kernel.GetChannel(2).SurveillanceOnly = true;

            button.PerformClick();
            PumpUntil(() => _form.VideoControl.IsProcessing);
            Assert.Equal(KernelState.Running, _kernel.State);
            PumpUntil(() => _kernel.VideoChannels.Take(2).All(c => c.ProcessedFrames > 0));
            Assert.Equal(0, _kernel.GetChannel(2).ProcessedFrames);

            button.PerformClick();
            PumpUntil(() => !_form.VideoControl.IsProcessing);
            Assert.Equal(KernelState.Stopped, _kernel.State);
            var processed = _kernel.VideoChannels[0].ProcessedFrames;
            // After stopping, the first channel's counter must stay the same over 200 ms, which
            // shows that processing ended and not just the button state.
            Thread.Sleep(200);
            Assert.Equal(processed, _kernel.VideoChannels[0].ProcessedFrames);
        }
    }
}
