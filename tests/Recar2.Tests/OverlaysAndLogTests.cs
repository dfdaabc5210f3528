using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mallenom.Diagnostics.Logs;
using Recar2.Core;
using Recar2.Core.Forms;
using Recar2.Core.UI;
using Xunit;

namespace Recar2.Tests
{
    public sealed class OverlaysAndLogTests : IDisposable
    {
        private readonly string _channelsFile = Path.GetTempFileName();
        private readonly Kernel _kernel;

        public OverlaysAndLogTests()
        {
            File.WriteAllText(_channelsFile, @"<Channels>
  <Channel Id='0' Name='Gate' Intended='Recognize' Source='TestPattern' Width='320' Height='180' FrameRate='20' />
  <Channel Id='1' Name='Yard' Source='TestPattern' Width='320' Height='180' FrameRate='20' />
</Channels>");
            _kernel = new Kernel(new KernelInitializationParameters { ChannelsFile = _channelsFile });
        }

        public void Dispose()
        {
            _kernel.Dispose();
            File.Delete(_channelsFile);
        }

        private static void PumpUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void ChannelLogWindowListsOnlyThatChannelsEntries()
        {
            var yard = _kernel.GetChannel(1);
            yard.Log.Info("before the window opened");
            using (var form = new VideoChannelLogForm(1))
            {
                form.Show();
                yard.Log.Info("yard entry");
                _kernel.GetChannel(0).Log.Info("gate entry");
                var lines = form.LogView.Items.Cast<LogEntry>().Select(e => e.Message).ToArray();

                Assert.Contains("before the window opened", lines);
                Assert.Contains("yard entry", lines);
                Assert.DoesNotContain("gate entry", lines);
            }
        }
    }
}
