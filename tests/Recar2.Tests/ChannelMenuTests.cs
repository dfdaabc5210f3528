/*
 * Drives the channel context menu of a shown MultiVideoForm the way a user would. Protected mouse
 * handlers are invoked by reflection to open the menu, items are reached by their text path, and
 * the dialogs that commands open are filled in by a polling timer started just before the click.
 * The kernel has three test-pattern channels: A (capture, with the speed-measure modifier), B
 * (capture, without it) and C (offline). Each test can switch slot 0 between them and check which
 * commands the channel's kind and modifiers allow. Assertions then read the state the commands
 * left on the kernel's channels and on the slot's controller.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mallenom.IPL;
using Mallenom.Setup;
using Recar2.AlgProcessor.UI;
using Recar2.Algorithms.UI;
using Recar2.Controls;
using Recar2.Core;
using Recar2.Core.Forms;
using Recar2.Core.UI;
using Xunit;
using static Recar2.Tests.ChannelSetupTests;

namespace Recar2.Tests
{
    /// <summary>The context menu of a video (R2) and the channel commands it runs (R3, R5..R8).</summary>
    public sealed class ChannelMenuTests : IDisposable
    {
        private readonly Kernel _kernel;
        private readonly MultiVideoForm _form;

        /// <summary>
        /// Each test gets its own kernel and form, and the form is built for channel 0, so slot 0
        /// starts on channel A.
        /// </summary>
        public ChannelMenuTests()
        {
            _kernel = KernelOf(@"<Channels>
  <Channel Id='0' Name='A' Intended='Capture' Source='TestPattern' Width='160' Height='90' FrameRate='25' Modifiers='SpeedMeasureFactory' />
  <Channel Id='1' Name='B' Intended='Capture' Source='TestPattern' Width='200' Height='100' FrameRate='25' />
  <Channel Id='2' Name='C' Intended='OffLine' Source='TestPattern' Width='120' Height='90' FrameRate='25' />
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
        /// Reads the private _controllers map of the form's MultiVideoControl, which is keyed by a
        /// slot's image control, to get the controller behind that slot. If that field is renamed,
        /// every test here breaks.
        /// </summary>
        private FrameImageVideoDisplayController Controller(int slot)
        {
            var image = _form.VideoControl.Slots[slot].Control;
            var controllers = (System.Collections.IDictionary) typeof(MultiVideoControl)
                .GetField("_controllers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form.VideoControl);
            return (FrameImageVideoDisplayController) controllers[image];
        }

        /// <summary>Right-clicks the slot's video as the user does and returns the menu it shows.</summary>
        private VideoChannelMenu RightClick(int slot)
        {
            var image = _form.VideoControl.Slots[slot].Control;
            // OnMouseUp is protected, so it is invoked by reflection with a right-button release
            // at (10, 10) of the image, and the controller is expected to show its menu from that
            // event.
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(image, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0) });
            var menu = Controller(slot).Menu;
            Assert.True(menu.Visible);
            return menu;
        }

        /// <summary>
        /// Walks the menu one level per text. Each level must hold exactly one item with that text,
        /// since Single throws otherwise, and the next level searched is that item's drop-down.
        /// Returns the item of the last text, or null for an empty path.
        /// </summary>
        private static ToolStripMenuItem Item(ToolStrip menu, params string[] path)
        {
            var items = menu.Items;
            ToolStripMenuItem item = null;
            foreach (var text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        /// <summary>Runs the action on the dialog of type T as soon as a menu command opens it.</summary>
        private static void OnDialog<T>(Action<T> act) where T : Form
        {
            // The WinForms timer ticks on the UI message loop, so ticks keep arriving while a
            // command's dialog runs its own modal loop, and the action runs inside it.
            // PerformClick returns only after the action closes the dialog. The timer stops at the
            // first tick that finds a visible form of type T, so the action runs once.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null) return;
                timer.Stop();
                act(dialog);
            };
            timer.Start();
        }

        [Fact]
        public void MenuTogglesOverlaysSurveillanceAndSwitchesTheChannel()
        {
            // A is checked because slot 0 starts on channel 0.
            var controller = Controller(0);
            var menu = RightClick(0);
            Assert.True(Item(menu, "A").Checked);

            // The channel-name overlay is on by default, so one click turns it off.
            Item(menu, "Overlays", "Channel name").PerformClick();
            Assert.False(controller.ShowChannelName);
            Item(menu, "Overlays", "Camera controls", "Always show").PerformClick();
            Assert.Equal(OverlayVisibility.Always, controller.VideoSourceWidgetsVisibility);
            Item(menu, "Surveillance only").PerformClick();
            Assert.True(_kernel.GetChannel(0).SurveillanceOnly);

            // Picking B rebinds slot 0's controller to channel 1.
            Item(menu, "B").PerformClick();
            Assert.Same(_kernel.GetChannel(1), controller.VideoChannel);
            menu.Close();
            // The reopened menu shows Surveillance only unchecked because that item now follows
            // channel B, whose flag was never set. The camera-controls choice belongs to the
            // controller, so it survives the channel switch.
            menu = RightClick(0);
            Assert.True(Item(menu, "B").Checked);
            Assert.False(Item(menu, "Surveillance only").Checked);
            Assert.True(Item(menu, "Overlays", "Camera controls", "Always show").Checked);
        }

        [Fact]
        public void SetupItemsFollowTheChannelIntentAndItsModifiers()
        {
            // Channel A carries the SpeedMeasureFactory modifier, so its speed area can be set up.
            var menu = RightClick(0);
            Assert.True(Item(menu, "Speed measure area...").Enabled);
            Item(menu, "B").PerformClick();
            menu = RightClick(0);
            // B is a capture channel without that modifier, so the speed item is disabled while
            // the recognition zone stays available.
            Assert.False(Item(menu, "Speed measure area...").Enabled);
            Assert.True(Item(menu, "Recognition zone and plate size...").Enabled);
            Item(menu, "C").PerformClick();
            menu = RightClick(0);
            // C is intended OffLine, which disables the recognition and surveillance commands but
            // keeps video preprocessing.
            Assert.False(Item(menu, "Recognition zone and plate size...").Enabled);
            Assert.False(Item(menu, "Recognition parameters...").Enabled);
            Assert.False(Item(menu, "Surveillance only").Enabled);
            Assert.True(Item(menu, "Video preprocessing...").Enabled);
        }

        /// <summary>
        /// Invokes the protected mouse handler named by method with a single press of the button at
        /// a client point. The tests use it with OnMouseDown and OnMouseMove to drag inside a
        /// preview.
        /// </summary>
        private static void Press(Control control, MouseButtons button, Point at, string method) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });

        /// <summary>
        /// Subscribes to the channel's transformed stream and pumps messages until a frame has set
        /// the size, or until PumpUntil fails after 10 s. Disposing the subscription stops the
        /// callback from writing afterwards.
        /// </summary>
        private Size NextTransformedFrameSize(VideoChannel channel)
        {
            var size = Size.Empty;
            using (channel.VideoStreams.Transformed.Subscribe((f, m) => size = f.Value.Size))
                PumpUntil(() => !size.IsEmpty);
            return size;
        }

        [Fact]
        public void PreprocessingFromTheMenuTurnsTheChannelsVideo()
        {
            // Rotation 270 turns A's 160x90 frames into 90x160. The dialog waits for its preview
            // to reach that size, which shows the rotation has taken effect before OK is pressed.
            OnDialog<ImageTransformSetupForm>(dialog =>
            {
                Find<ComboBox>(dialog, "rotationBox").SelectedItem = 270;
                PumpUntil(() => dialog.Preview.FrameSize == new Size(90, 160));
                Find<Button>(dialog, "okButton").PerformClick();
            });
            Item(RightClick(0), "Video preprocessing...").PerformClick();
            // After OK, the rotation is kept in the channel's parameters and the transformed
            // stream delivers the turned size.
            Assert.Equal(270, _kernel.GetChannel(0).ImageTransformParametersSource.Parameters.Rotation);
            Assert.Equal(new Size(90, 160), NextTransformedFrameSize(_kernel.GetChannel(0)));
        }

        [Fact]
        public void ZoneDraggedInTheMenusDialogBecomesTheChannelsZoneAndPlateSize()
        {
            // Channel B (200x100) is the one whose zone is set, so slot 0 is switched to it before
            // the command runs.
            var channel = _kernel.GetChannel(1);
            var suspendedMeanwhile = false;
            OnDialog<AlgorithmsSetupForm>(dialog =>
            {
                var page = (ConvenientAlgorithmSetupControl) dialog.SetupControls.Single();
                // Waits until the preview has laid out a frame, because ClientPointOf maps frame
                // coordinates through it. A left press at frame point (20, 10) followed by a move
                // to (140, 80) then drags the zone.
                PumpUntil(() => page.Preview.FrameBounds.Width > 0);
                Press(page.Preview, MouseButtons.Left, ClientPointOf(page.Preview, 20, 10), "OnMouseDown");
                Press(page.Preview, MouseButtons.Left, ClientPointOf(page.Preview, 140, 80), "OnMouseMove");
                Find<NumericUpDown>(dialog, "maxWidthBox").Value = 120;
                // Ticking suspendBox while the dialog is open must already put channel B into
                // surveillance-only mode. The flag is captured before OK because after OK it must
                // be off again.
                Find<CheckBox>(dialog, "suspendBox").Checked = true;
                suspendedMeanwhile = channel.SurveillanceOnly;
                Find<Button>(dialog, "okButton").PerformClick();
            });
            var menu = RightClick(0);
            Item(menu, "B").PerformClick();
            Item(RightClick(0), "Recognition zone and plate size...").PerformClick();

            var composite = channel.ProcessUnit.Configuration.CompositeConfiguration;
            // The corners went through rounding to client pixels and back, so one pixel either way
            // is allowed: X about 20 and Bottom about 80, from the drag.
            Assert.InRange(composite.ConvenientAlgorithmConfiguration.CaptureArea.X, 19, 21);
            Assert.InRange(composite.ConvenientAlgorithmConfiguration.CaptureArea.Bottom, 79, 81);
            Assert.Equal(120, composite.RecogStencilAlgConfiguration.Parameters.MaxPlateWidth);
            Assert.True(suspendedMeanwhile);
            Assert.False(channel.SurveillanceOnly);
        }

        [Fact]
        public void SpeedAreaSetInTheMenusDialogIsAppliedAndCancelChangesNothing()
        {
            // Read once before both dialogs, so the later asserts pass only if OK changes this
            // same object.
            var speed = _kernel.GetChannel(0).ProcessUnit.Configuration.CompositeConfiguration.SpeedControlConfiguration;
            // Cancel must leave the speed measure disabled.
            OnDialog<AlgorithmsSetupForm>(dialog => Find<Button>(dialog, "cancelButton").PerformClick());
            Item(RightClick(0), "Speed measure area...").PerformClick();
            Assert.False(speed.Enabled);

            OnDialog<AlgorithmsSetupForm>(dialog =>
            {
                // The dialog holds a single speed page. After its preview is laid out, one left
                // press at frame point (80, 20) places the entry line at about y 20. The exit line
                // is expected at 60, which the click does not touch.
                var page = (SpeedMeasureSetupControl) dialog.SetupControls.Single();
                PumpUntil(() => page.Preview.FrameBounds.Height > 0);
                Press(page.Preview, MouseButtons.Left, ClientPointOf(page.Preview, 80, 20), "OnMouseDown");
                Find<CheckBox>(dialog, "enabledBox").Checked = true;
                Find<Button>(dialog, "okButton").PerformClick();
            });
            Item(RightClick(0), "Speed measure area...").PerformClick();
            Assert.True(speed.Enabled);
            Assert.InRange(speed.EntryLine, 19, 21);
            Assert.Equal(60, speed.ExitLine);
        }

        [Fact]
        public void RecognitionParametersFromTheMenuOpenTheCaptureChannelsPages()
        {
            // Filled by the dialog action, which records the page types and cancels, so the
            // asserts run once the command returns.
            Type[] pages = null;
            OnDialog<SetupForm>(dialog =>
            {
                pages = dialog.SetupControls.Select(c => c.GetType()).ToArray();
                Find<Button>(dialog, "cancelButton").PerformClick();
            });
            Item(RightClick(0), "Recognition parameters...").PerformClick();
            // For capture channel A, the general page comes first, motion detection is offered,
            // and the parking monitoring page is left out.
            Assert.Equal(typeof(GeneralAlgSetup), pages[0]);
            Assert.Contains(typeof(MotionDetectionSetup), pages);
            Assert.DoesNotContain(typeof(ParkingMonitoringAlgorithmSetup), pages);
        }

        [Fact]
        public void LogWindowOpensOncePerChannelAndClosesWithTheKernel()
        {
            // The second click must bring up the channel's existing log window rather than open
            // another.
            Item(RightClick(0), "Channel log").PerformClick();
            Item(RightClick(0), "Channel log").PerformClick();
            var logs = Application.OpenForms.OfType<Recar2.UI.LogForm>().ToArray();
            Assert.Single(logs);
            // Opens a second MultiVideoForm on the same kernel.
            Item(RightClick(0), "Additional video window").PerformClick();
            Assert.Equal(2, Application.OpenForms.OfType<MultiVideoForm>().Count());
            // Disposing the kernel must dispose the log window and close the extra video window,
            // leaving only this test's own form.
            _kernel.Dispose();
            Assert.True(logs[0].IsDisposed);
            Assert.Single(Application.OpenForms.OfType<MultiVideoForm>());
        }
    }
}
