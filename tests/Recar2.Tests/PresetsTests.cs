using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mallenom.Imaging;
using Mallenom.Setup;
using Mallenom.Setup.Controls;
using Mallenom.Video;
using Mallenom.Video.Services;
using Recar2.Core.FramePresets;
using Xunit;

namespace Recar2.Tests
{
    public sealed class PresetsTests : IDisposable
    {
        private readonly ImageDataAllocator _allocator = new ImageDataAllocator();
        private readonly PresetImageSource<TestPatternImageSource> _source;

        public PresetsTests()
        {
            _source = new PresetImageSource<TestPatternImageSource>(new TestPatternImageSource(_allocator, "P", 64, 48, 50));
        }

        public void Dispose()
        {
            _source.Dispose();
            _allocator.Dispose();
        }

        private static T Find<T>(Control root, string name) where T : Control => (T) root.Controls.Find(name, true).Single();

        private static void Click(LinkLabel link) =>
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });

        [Fact]
        public void EditingAPresetAndApplyingChangesTheSourcesPresets()
        {
            ISetupControl page = null;
            Assert.True(_source.Services.Invoke<IConfigurationUI>(ui => page = ui.CreateSetupControl()));
            using (var form = new SetupForm(new[] { page }))
            {
                form.Show();
                Find<TabControl>(form, "_tcSettings").SelectedIndex = 1;
                Find<ListBox>(form, "_lstPresets").SelectedIndex = 1;
                Assert.All(new[] { "_cmdAdd", "_cmdEdit", "_cmdRemove" }, link => Assert.True(Find<LinkLabel>(form, link).Bottom <= Find<ListBox>(form, "_lstPresets").Top));

                // The user edits the second preset in its dialog: gain 12, motion detection after 5 frames.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    var edit = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Name == "EditPresetForm");
                    if (edit == null) return;
                    timer.Stop();
                    Find<TrackBarUpDownControl>(edit, "_tbGain").Value = 12;
                    Find<CheckBox>(edit, "_chkUseMotionDetection").Checked = true;
                    Find<NumericUpDown>(edit, "_txtMotionDetectionDelayFrames").Value = 5;
                    Find<Button>(edit, "_btnOk").PerformClick();
                };
                timer.Start();
                Click(Find<LinkLabel>(form, "_cmdEdit"));
                Assert.Equal(2, _source.Parameters.PresetParametersList.Count);
                Assert.Equal(6f, _source.Parameters.PresetParametersList[1].Gain);

                Assert.True(((SetupForm) form).ApplyAll());

                var preset = _source.Parameters.PresetParametersList[1];
                Assert.Equal(12f, preset.Gain);
                Assert.True(preset.UseMotionDetection);
                Assert.Equal(5, preset.MotionDetectionDelayFrames);
                Assert.Equal(2000, preset.ExposureTime);
            }
        }

        [Fact]
        public void FramesAreTakenInTurnsOfTheActivePresets()
        {
            var a = new PresetParameters(2, false, 0, 100, 0);
            var b = new PresetParameters(1, false, 0, 200, 0);
            var c = new PresetParameters(1, false, 0, 300, 0);
            var seen = new List<PresetParameters>();
            using (_source.Images.Subscribe((frame, metadata) => { lock (seen) seen.Add(_source.CurrentPreset); }))
            {
                // With auto-adjustment only the first two presets are active.
                _source.Parameters = new PresetImageSourceParameters(new[] { a, b, c }, true, TimeSpan.FromSeconds(1), 2, 1, 10, 200);
                lock (seen) seen.Clear();
                while (true)
                {
                    lock (seen) if (seen.Count >= 12) break;
                    System.Threading.Thread.Sleep(20);
                }
            }
            var turns = seen.Take(12).ToArray();
            Assert.DoesNotContain(c, turns);
            Assert.Equal(8, turns.Count(p => p == a));
        }
    }
}
