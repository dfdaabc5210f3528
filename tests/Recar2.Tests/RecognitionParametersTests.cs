using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Imaging;
using Mallenom.Localization;
using Mallenom.Setup;
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Controls;
using Recar2.Core;
using Recar2.Core.UI;
using Recar2.Core.UI.Controls;
using Xunit;
using static Recar2.Tests.ChannelSetupTests;

namespace Recar2.Tests
{
    /// <summary>The recognition parameters dialog (R3) and the motion measure behind it.</summary>
    public sealed class RecognitionParametersTests : IDisposable
    {
        private readonly Kernel _kernel;

        public RecognitionParametersTests()
        {
            _kernel = KernelOf("<Channels><Channel Id='0' Name='A' Intended='EvidenceClassifier' Source='TestPattern' Width='160' Height='90' FrameRate='25' /></Channels>");
        }

        public void Dispose()
        {
            _kernel.Dispose();
        }

        private VideoChannel Channel => _kernel.VideoChannels[0];

        private ProcessUnitConfiguration Configuration => Channel.ProcessUnitConfiguration;

        private static void Select<T>(Control root, string name, T value) where T : struct, Enum =>
            Find<ComboBox>(root, name).SelectedItem = Enums.GetItem(value, Locale.Current);

        /// <summary>Opens a modal setup dialog and does the action in it; a dialog the action leaves open closes with Cancel.</summary>
        private static void InDialog<T>(Action open, Action<T> action) where T : SetupForm
        {
            Exception failure = null;
            var done = false;
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Modal);
                    if (dialog == null) return;
                    timer.Stop();
                    done = true;
                    try { action(dialog); }
                    catch (Exception exception) { failure = exception; }
                    finally { if (dialog.DialogResult == DialogResult.None) dialog.DialogResult = DialogResult.Cancel; }
                };
                timer.Start();
                open();
            }
            Assert.True(done, "no dialog");
            Assert.Null(failure);
        }

        [Fact]
        public void ApplyInTheRecognitionParametersDialogChangesTheChannelsConfiguration()
        {
            Type[] pages = null;
            var unchangedBeforeApply = false;
            var result = DialogResult.None;
            InDialog<SetupForm>(() => result = Channel.ShowAlgsSetupForm(), dialog =>
            {
                pages = dialog.SetupControls.Select(c => c.GetType()).ToArray();
                Find<NumericUpDown>(dialog, "_txtFrameQueueSize").Value = 25;
                Select(dialog, "_cmbBlockFromDecision", BlockByPrevDecisionMode.AnyPlate);
                Find<NumericUpDown>(dialog, "_numFramesForEntry").Value = 3;
                Select(dialog, "_cmbMotionDetectMethod", MotionDetectMethod.CodeAlt);
                Find<NumericUpDown>(dialog, "_txtCoefMaxThreshold").Value = 0.05m;
                Find<NumericUpDown>(dialog, "_numDetectEveryFrame").Value = 4;
                Find<CheckBox>(dialog, "_chkEnabledVT").Checked = true;
                unchangedBeforeApply = Configuration.Parameters == ProcessUnitParameters.Defaults;
                Find<Button>(dialog, "applyButton").PerformClick();
            });
            Assert.Equal(DialogResult.Cancel, result);

            Assert.Equal(new[] { typeof(GeneralAlgSetup), typeof(ParkingMonitoringAlgorithmSetup), typeof(MotionDetectionSetup),
                typeof(VehicleDetectionSetupControl), typeof(AdditionalClassificationSetupControl) }, pages);
            Assert.True(unchangedBeforeApply);
            var unit = Configuration.Parameters;
            Assert.Equal((25, BlockByPrevDecisionMode.AnyPlate, MotionDetectMethod.CodeAlt), (unit.FrameQueueSize, unit.BlockByPrevDecisionMode, unit.MotionDetectMethod));
            Assert.Equal(ProcessUnitParameters.Defaults.DecisionKeepTimeout, unit.DecisionKeepTimeout);
            // A lower entry total pulls the "with plate" count down with it.
            Assert.Equal(new ParkingMonitoringAlgorithmParameters(3, 3, 10, 8), Configuration.ParkingMonitoringAlgorithmConfiguration.Parameters);
            var composite = Configuration.CompositeConfiguration;
            Assert.Equal(0.05, composite.MotionDetectionPhaseConfiguration.Parameters.CoefMaxThreshold);
            Assert.Equal(4, composite.OpenVinoVehicleDetectionAlgorithmConfiguration.Parameters.DetectEveryFrame);
            Assert.True(composite.CompositeAlgorithmConfiguration.Parameters.IsVehicleTypeClassificationEnabled);
            Assert.Equal(CompositeAlgorithmParameters.Defaults.ProcessingStrategy, composite.CompositeAlgorithmConfiguration.Parameters.ProcessingStrategy);
        }

        [Fact]
        public void DefaultsResetTheShownValuesAndKeepTheHiddenOnes()
        {
            Configuration.Parameters = Configuration.Parameters with { FrameQueueSize = 30, FrozenCounter = 7 };
            Configuration.DecisionHelperConfiguration.Parameters = Configuration.DecisionHelperConfiguration.Parameters with { DecisionHistoryLength = 42 };
            using (var page = new GeneralAlgSetup(new ProcessUnitConfigurationContext(Channel)))
            using (var form = new SetupForm(new ISetupControl[] { page }))
            {
                form.Show();
                Assert.Equal(30, Find<NumericUpDown>(form, "_txtFrameQueueSize").Value);
                Find<Button>(form, "defaultsButton").PerformClick();
                Assert.Equal(30, Configuration.Parameters.FrameQueueSize);
                Find<Button>(form, "applyButton").PerformClick();
            }
            Assert.Equal((10, 7, 42), (Configuration.Parameters.FrameQueueSize, Configuration.Parameters.FrozenCounter, Configuration.DecisionHelperConfiguration.Parameters.DecisionHistoryLength));
        }

        [Fact]
        public void DetailDialogValuesReachTheProcessUnitWhenItCloses()
        {
            _kernel.AdvancedMode = true;
            using (var page = new MotionDetectionSetup(Configuration, Channel, true, Channel.ProcessUnit.PhasesFactory))
            using (var form = new SetupForm(new ISetupControl[] { page }))
            {
                form.Show();
                InDialog<SingleControlSetupForm>(() => Find<Button>(form, "_btnDetail").PerformClick(), dialog =>
                {
                    var detail = (MotionDetectionSetupControl) dialog.SetupControls[0];
                    detail.KM.Value = 30;
                    detail.CoefMinThreshold.Value = 0.2m;
                    Find<Button>(dialog, "okButton").PerformClick();
                });
                // The page shows the dialog's lower threshold, and the process unit has both values.
                Assert.Equal(0.2m, Find<NumericUpDown>(form, "_txtCoefMinThreshold").Value);
            }
            Assert.Equal((30, 0.2), (Configuration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters.KM,
                Configuration.CompositeConfiguration.MotionDetectionPhaseConfiguration.Parameters.CoefMinThreshold));
        }

        [Fact]
        public void ProcessUnitMeasuresMotionOnTheChannelsFramesOnlyWhileProcessing()
        {
            var unit = Channel.ProcessUnit;
            PumpUntil(() => Channel.ProcessedFrames == 0 && Channel.LastFrameSize.Width > 0);
            System.Threading.Thread.Sleep(300);
            Assert.Equal(0, unit.FramesWithMotion);

            _kernel.StartAsync().Wait();
            // The test pattern's square moves on every frame.
            PumpUntil(() => unit.FramesWithMotion >= 3);
            Channel.SurveillanceOnly = true;
            var counted = unit.FramesWithMotion;
            System.Threading.Thread.Sleep(300);
            Assert.InRange(unit.FramesWithMotion, counted, counted + 1);
        }

        [Fact]
        public void MotionStartsAtTheUpperThresholdAndEndsAfterTheInertiaFrames()
        {
            // No smoothing, no decay, a background that does not learn: the coefficient is the
            // share of 8x8 cells that differ from the first frame by more than KM (+6 for a still cell).
            var configuration = new CompositeConfiguration("test");
            configuration.MotionDetectionPhaseConfiguration.Parameters = new MotionDetectionAlgParameters(10, 1, 0, 2, 0, 6, 0.1, 0.2);
            var algorithm = new CompositeAlgorithmFactory(new CorePhasesFactory(configuration)).CreateAlgorithm("@Motion");
            var motion = (MotionDetectionAlg) algorithm.PhasesProvider.MotionDetectionPhase;

            bool Frame(int squareWidth, byte brightness)
            {
                var image = new ImageData(64, 64);
                for (var y = 0; y < 32; y++)
                    for (var x = 0; x < squareWidth; x++)
                        image.Pixels[y * 64 + x] = unchecked((int) 0xFF000000) | brightness * 0x010101;
                var matrix = new Matrix();
                ColorSpaceConverter.Convert(image, matrix);
                return algorithm.Detect(matrix);
            }

            Assert.False(Frame(0, 0));
            Assert.False(Frame(32, 14));      // 16 of 64 cells differ by 14: below KM + 6 for still cells
            Assert.Equal(0, motion.Coefficient);
            Assert.False(Frame(16, 255));     // 8 cells: 0.125 lies between the thresholds
            Assert.Equal(0.125, motion.Coefficient);
            Assert.True(Frame(32, 255));      // 0.25 reaches the upper threshold
            Assert.True(Frame(16, 255));      // between the thresholds motion goes on
            Assert.True(Frame(0, 0));         // below the lower one, for InertiaFramesCount = 2 frames
            Assert.True(Frame(0, 0));
            Assert.False(Frame(0, 0));
        }
    }
}
