using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mallenom;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;

using Mallenom.Setup;

using Recar2.Algorithms; 
using Recar2.Core;

namespace Recar2.Controls
{
    /// <summary>
    /// Represents a control with setup of the additional vehicle classification features.
    /// </summary>
    internal class AdditionalClassificationSetupControl : CommonSetupControl
    {
        /// <summary>
        /// The processing unit configuration.
        /// </summary>
        private readonly ProcessUnitConfiguration _configuration;

        /// <summary>
        /// The designer components container.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The enable vehicle type classification check box.
        /// </summary>
        private CheckBox _chkEnabledVT;

        /// <summary>
        /// The enable special transport classification check box.
        /// </summary>
        private CheckBox _chkEnabledST;

        /// <summary>
        /// The localization scope.
        /// </summary>
        private static LocalizationScope LocalizationScope { get; } = new LocalizationScope($"{nameof(Recar2)}.{nameof(Core)}.{nameof(AdditionalClassificationSetupControl)}");

        /// <inheritdoc cref="CommonSetupControl.SupportsSetDefaults"/>
        public override bool SupportsSetDefaults => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdditionalClassificationSetupControl"/> class with the specified parameters.
        /// </summary>
        /// <param name="configuration">The pointer to the internal settings to use.</param>
        /// <exception cref="ArgumentNullException"><paramref name="configuration"/> is a null reference.</exception>
        public AdditionalClassificationSetupControl(ProcessUnitConfiguration configuration)
        {
            // The configuration is checked before anything else, because every later read and
            // every apply dereferences it without a further null check.
            Verify.Argument.IsNotNull(configuration, nameof(configuration));

            _configuration = configuration;

            InitializeComponent();
            // Localize runs after InitializeComponent, so the "%...%" placeholder texts already
            // exist on the check boxes when they are replaced.
            this.Localize(LocalizationScope);
            // Add setup-specific strings manually
            Text = Locale.Current.GetString(LocalizationScope.GetFullStringId("VehicleTypeClassificationTab"));
        }

        /// <inheritdoc cref="CommonSetupControl.InternalUpdateControl()"/>
        protected override void InternalUpdateControl()
        {
            // Only the two classification flags are shown, and they are read from the live
            // configuration each time the control is refreshed.
            UpdateControls(_configuration.CompositeConfiguration.CompositeAlgorithmConfiguration.Parameters);
        }

        /// <inheritdoc cref="CommonSetupControl.InternalApply()"/>
        protected override bool InternalApply()
        {
            var parameters = _configuration.CompositeConfiguration.CompositeAlgorithmConfiguration.Parameters;
            // The parameters are rebuilt as a whole new object. Only the two flags come from the
            // check boxes, and every other field is carried over from the current parameters. Any
            // field added to the constructor must be copied here too, or applying this panel would
            // reset it.
            _configuration.CompositeConfiguration.CompositeAlgorithmConfiguration.Parameters = new CompositeAlgorithmParameters(_chkEnabledVT.Checked, _chkEnabledST.Checked, parameters.ProcessingStrategy, parameters.VehicleDetectionStrategy, parameters.AllowedUnrecognizedSymbolCount, parameters.UsePlateSizeSpecifiedLimitsInRecognitionStage, parameters.RecognitionMethod, parameters.IsInvertingColorsOnLPRNet, parameters.QuadWarpType, parameters.ConfidenceCalcType);
            // The vehicle type classifier parameters are replaced with a freshly constructed
            // instance on every apply, whatever they held before.
            _configuration.CompositeConfiguration.VehicleTypeClassificationPhaseConfiguration.Parameters = new VehicleTypeClassifierParameters();
            return base.InternalApply();
        }

        /// <inheritdoc cref="CommonSetupControl.InternalSetDefaults()"/>
        protected override void InternalSetDefaults()
        {
            // Defaults only change the check boxes. Nothing reaches the configuration until
            // InternalApply runs.
            UpdateControls(CompositeAlgorithmParameters.Defaults);
        }

        /// <summary>
        /// Updates control states according to the specified settings.
        /// </summary>
        /// <param name="composite">The pointer to the composite algorithm settings.</param>
        private void UpdateControls(CompositeAlgorithmParameters composite)
        {
            // Setting Checked raises CheckedChanged, so a refresh or a set-defaults call also goes
            // through OnModify.
            _chkEnabledVT.Checked = composite.IsVehicleTypeClassificationEnabled;
            _chkEnabledST.Checked = composite.IsSpecialTransportClassificationEnabled;
        }

        /// <summary>
        /// Handles check state change of the classification check boxes.
        /// </summary>
        /// <param name="sender">The control which has generated an event.</param>
        /// <param name="arguments">The event arguments.</param>
        private void OnModify(object sender, EventArgs arguments)
        {
            // Both check boxes share this handler, so either one marks the whole panel as
            // modified.
            Modify();
        }

        /// <inheritdoc cref="Control.Dispose(bool)"/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            _chkEnabledVT = new CheckBox();
            _chkEnabledST = new CheckBox();
            SuspendLayout();
            // 
            // _chkEnabledVT
            // 
            _chkEnabledVT.AutoSize = true;
            _chkEnabledVT.Location = new Point(1, 5);
            _chkEnabledVT.Name = "_chkEnabledVT";
            _chkEnabledVT.Size = new Size(95, 17);
            _chkEnabledVT.TabIndex = 1;
            _chkEnabledVT.Text = "%EnabledVT%";
            _chkEnabledVT.UseVisualStyleBackColor = true;
            _chkEnabledVT.CheckedChanged += OnModify;
            // 
            // _chkEnabledST
            // 
            _chkEnabledST.AutoSize = true;
            _chkEnabledST.Location = new Point(1, 28);
            _chkEnabledST.Name = "_chkEnabledST";
            _chkEnabledST.Size = new Size(95, 17);
            _chkEnabledST.TabIndex = 2;
            _chkEnabledST.Text = "%EnabledST%";
            _chkEnabledST.UseVisualStyleBackColor = true;
            _chkEnabledST.CheckedChanged += OnModify;
            // 
            // AdditionalClassificationSetupControl
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(_chkEnabledST);
            Controls.Add(_chkEnabledVT);
            Name = "VehicleTypeClassificationSetupControl";
            Size = new Size(163, 52);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
