/*
 * Drives the setup page that PresetImageSource offers through its IConfigurationUI service, shown
 * inside a SetupForm, and checks that edits reach the source's parameters only on ApplyAll. Each
 * test gets its own 64x48 test-pattern source wrapped in presets, disposed before its allocator.
 * Other tests cover a wrapped source with no setup page of its own, the coupling of the brightness
 * limits, deleting the last preset, an empty auto-adjusted list, and how frames are shared among
 * the active presets.
 */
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

        /// <summary>
        /// Exactly one control with the name must exist anywhere in the tree.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : Control => (T) root.Controls.Find(name, true).Single();

        /// <summary>
        /// OnLinkClicked is protected, so invoking it with the link's first link area acts as a
        /// user's click.
        /// </summary>
        private static void Click(LinkLabel link) =>
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });

        [Fact]
        public void EditingAPresetAndApplyingChangesTheSourcesPresets()
        {
            using (var form = SetupFormOf(_source))
            {
                // Tab 1 holds the preset list. The second preset is selected, and the add, edit
                // and remove links must sit above the list.
                Find<TabControl>(form, "_tcSettings").SelectedIndex = 1;
                Find<ListBox>(form, "_lstPresets").SelectedIndex = 1;
                Assert.All(new[] { "_cmdAdd", "_cmdEdit", "_cmdRemove" }, link => Assert.True(Find<LinkLabel>(form, link).Bottom <= Find<ListBox>(form, "_lstPresets").Top));

                // The user edits the second preset in its dialog: gain 12, motion detection after 5 frames.
                var timer = new Timer { Interval = 50 };
                // Polls every 50 ms for the preset editor by form name and fills it in once. Ticks
                // keep arriving while the editor runs its own loop, so the edit link's click
                // returns after OK.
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
                // Right after the editor closes, the source still has two presets and the old gain
                // of 6, because edits wait in the form until ApplyAll.
                Assert.Equal(2, _source.Parameters.PresetParametersList.Count);
                Assert.Equal(6f, _source.Parameters.PresetParametersList[1].Gain);

                Assert.True(form.ApplyAll());

                var preset = _source.Parameters.PresetParametersList[1];
                Assert.Equal(12f, preset.Gain);
                Assert.True(preset.UseMotionDetection);
                Assert.Equal(5, preset.MotionDetectionDelayFrames);
                // The exposure time, untouched in the editor, keeps its value of 2000.
                Assert.Equal(2000, preset.ExposureTime);
            }
        }

        /// <summary>
        /// Invoke returns true only when the source offers IConfigurationUI, and the assert
        /// requires that. The page goes into a shown SetupForm, which the caller disposes.
        /// </summary>
        private static SetupForm SetupFormOf<T>(PresetImageSource<T> source) where T : class, IImageSource
        {
            ISetupControl page = null;
            Assert.True(source.Services.Invoke<IConfigurationUI>(ui => page = ui.CreateSetupControl()));
            var form = new SetupForm(new[] { page });
            form.Show();
            return form;
        }

        /// <summary>
        /// An image source with empty images and services, so any setup page has to come from the
        /// preset wrapper.
        /// </summary>
        private sealed class SourceWithoutSetupPage : IImageSource
        {
            public IImageSourceImages Images { get; } = new ImageSourceImages();
            public ImageSourceServices Services { get; } = new ImageSourceServices();
            public void Dispose() { }
        }

        [Fact]
        public void ASourceWithoutASetupPageOfItsOwnIsSetUpThroughItsPresets()
        {
            using (var source = new PresetImageSource<SourceWithoutSetupPage>(new SourceWithoutSetupPage()))
            using (var form = SetupFormOf(source))
                Assert.True(form.ApplyAll());
        }

        [Fact]
        public void BrightnessLimitsStayApartAtTheEndsOfTheirRange()
        {
            using (var form = SetupFormOf(_source))
            {
                var lower = Find<NumericUpDown>(form, "_numLowerLimit");
                var upper = Find<NumericUpDown>(form, "_numUpperLimit");
                // The limits stay at least one apart. Raising the lower limit to 255 pushes it
                // back to 254 under an upper of 255, and dropping the upper to 0 leaves 0 and 1.
                lower.Value = 255;
                Assert.Equal(new[] { 254m, 255m }, new[] { lower.Value, upper.Value });
                upper.Value = 0;
                Assert.Equal(new[] { 0m, 1m }, new[] { lower.Value, upper.Value });
            }
        }

        [Fact]
        public void DeleteKeepsTheLastPresetAndAnEmptyAutoAdjustedListKeepsOneActivePreset()
        {
            // One preset with auto-adjustment off. The timer answers Yes on any modal form, so a
            // removal question cannot hold up the Delete key.
            _source.Parameters = new PresetImageSourceParameters(new[] { PresetParameters.Defaults }, false, TimeSpan.FromSeconds(60), 1, 10, 50, 200);
            using (var form = SetupFormOf(_source))
            using (var yes = new Timer { Interval = 50 })
            {
                // Answers Yes to the removal question, should one be asked.
                yes.Tick += (s, e) => Application.OpenForms.OfType<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Yes);
                yes.Start();
                var list = Find<ListBox>(form, "_lstPresets");
                list.SelectedIndex = 0;
                // OnKeyDown is protected. A Delete press on the only, selected preset must leave
                // it in the list.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.Single(list.Items);
            }

            // An empty preset list with auto-adjustment on and two active presets requested must
            // show 1 as the number of presets.
            _source.Parameters = new PresetImageSourceParameters(new PresetParameters[0], true, TimeSpan.FromSeconds(60), 2, 10, 50, 200);
            using (var form = SetupFormOf(_source))
                Assert.Equal(1m, Find<NumericUpDown>(form, "_numNumberOfPresets").Value);
        }

        [Fact]
        public void FramesAreTakenInTurnsOfTheActivePresets()
        {
            var a = new PresetParameters(2, false, 0, 100, 0);
            var b = new PresetParameters(1, false, 0, 200, 0);
            var c = new PresetParameters(1, false, 0, 300, 0);
            var seen = new List<PresetParameters>();
            // The lock keeps the callback's additions from overlapping the loop's reads, and each
            // frame records the preset that is current when it arrives.
            using (_source.Images.Subscribe((frame, metadata) => { lock (seen) seen.Add(_source.CurrentPreset); }))
            {
                // With auto-adjustment only the first two presets are active.
                _source.Parameters = new PresetImageSourceParameters(new[] { a, b, c }, true, TimeSpan.FromSeconds(1), 2, 1, 10, 200);
                // Frames recorded under the previous parameters are dropped.
                lock (seen) seen.Clear();
                while (true)
                {
                    lock (seen) if (seen.Count >= 12) break;
                    System.Threading.Thread.Sleep(20);
                }
            }
            // a's first argument is 2 and b's is 1, and 8 of the 12 frames, two thirds, must be of
            // a. c lies beyond the two active presets and must never appear.
            var turns = seen.Take(12).ToArray();
            Assert.DoesNotContain(c, turns);
            Assert.Equal(8, turns.Count(p => p == a));
        }
    }
}
