/*
 * A WinForms setup page that edits the vehicle detection parameters held in a
 * ProcessUnitConfiguration. The constructor builds the controls and attaches each detection
 * setting to its numeric control. InternalUpdateControl loads the stored parameters into the
 * controls, and InternalSetDefaults loads the parameter defaults the same way. InternalApply
 * writes the control values back as a new parameter snapshot. Handlers on the two maximum controls
 * keep each minimum no greater than its maximum, for both the detected-frame pair and the
 * lost-frame pair.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using Mallenom.Setup;
using Mallenom.Setup.Settings;
using static Mallenom.Verify;
using Recar2.Algorithms;
using Recar2.Algorithms.Settings;
using Math = System.Math;

namespace Recar2.Core.UI.Controls
{
    internal class VehicleDetectionSetupControl : CommonSetupControl
    {
        #region Static Fields

        /// <summary>
        /// Resolves to the id "Recar2.Core.VehicleDetection". It is used by Localize in the
        /// constructor and to look up the page title.
        /// </summary>
        private static LocalizationScope LocalizationScope { get; } = new LocalizationScope(nameof(Recar2) + "." + nameof(Recar2.Core) + "." + nameof(VehicleDetection));

        #endregion Static Fields

        #region Fields

        /// <summary>
        /// Shared configuration object. It is read on every update, and its detection parameters
        /// are replaced as a whole on apply.
        /// </summary>
        private readonly ProcessUnitConfiguration _configuration;
        private Recar2.UI.NumericUpDown _txtCoefMinThreshold;
        private IContainer components;
        private HelpProvider _help;
        private Label _lblFrames1;
        private Label _lblFrames2;
        private Label _lblFramesWithPlateForEntry;
        private Label _lblFramesWithoutPlateForExit;
        private Recar2.UI.NumericUpDown _numMaxDetectFrames;
        private Recar2.UI.NumericUpDown _numMaxLostFrames;
        private Recar2.UI.NumericUpDown _numMinDetectFrames;
        private Recar2.UI.NumericUpDown _numMinLostFrames;
        private Recar2.UI.NumericUpDown _numDetectEveryFrame;
        private Label _lblGenerateExit;
        private Label _lblGenerateEntrance;

        #endregion Fields

        #region Overrides

        /// <summary>
        /// Returns true, which pairs with InternalSetDefaults below loading
        /// VehicleDetectionAlgorithmParameters.Defaults.
        /// </summary>
        public override bool SupportsSetDefaults
        {
            get { return true; }
        }

        #endregion Overrides

        #region Constructors

        public VehicleDetectionSetupControl(ProcessUnitConfiguration configuration)
        {
            // The null check runs before InitializeComponent, so a missing configuration fails
            // before any control is created.
            Argument.IsNotNull(configuration, nameof(configuration));
            _configuration = configuration;
            InitializeComponent();

            this.Localize(LocalizationScope);
            Font = SystemFonts.MessageBoxFont;
            Text = Locale.Current.GetString(LocalizationScope.GetFullStringId(nameof(Tabs.VehicleDetectionTab)));

            // Binding must follow InitializeComponent, because the numeric controls it attaches to
            // are created there.
            var settings = CreateSettings(_configuration.CompositeConfiguration.OpenVinoVehicleDetectionAlgorithmConfiguration.Parameters);
            settings.DetectEveryFrame.SetupControl(_numDetectEveryFrame);
            settings.MinimumDetectedFrames.SetupControl(_numMinDetectFrames);
            settings.MaximumDetectedFrames.SetupControl(_numMaxDetectFrames);
            settings.MinimumLostFrames.SetupControl(_numMinLostFrames);
            settings.MaxLostFrames.SetupControl(_numMaxLostFrames);
            settings.MinimumThresholdConfidence.SetupControl(_txtCoefMinThreshold);
        }

        #endregion Constructors

        #region Static Methods

        /// <summary>
        /// Builds a settings object filled from the given parameters. Load, apply and defaults all
        /// go through this one path.
        /// </summary>
        private static VehicleDetectionAlgorithmSettings CreateSettings(VehicleDetectionAlgorithmParameters parameters)
        {
            var settings = new VehicleDetectionAlgorithmSettings();
            settings.Fetch(parameters);
            return settings;
        }

        #endregion Static Methods

        #region Overrides

        protected override void InternalUpdateControl()
        {
            UpdateControl(_configuration.CompositeConfiguration.OpenVinoVehicleDetectionAlgorithmConfiguration.Parameters);
        }

        /// <summary>
        /// Sets each maximum before its minimum so the minimum can be clamped to it. For example,
        /// stored min 5 and max 3 load as min 3 and max 3, and the minimum control's ceiling
        /// becomes 3.
        /// </summary>
        private void UpdateControl(VehicleDetectionAlgorithmParameters parameters)
        {
            var settings = CreateSettings(parameters);
            _numDetectEveryFrame.Value = settings.DetectEveryFrame.Value;
            _numMaxDetectFrames.Value = settings.MaximumDetectedFrames.Value;
            _numMinDetectFrames.Value = Math.Min(settings.MinimumDetectedFrames.Value, _numMaxDetectFrames.Value);
            _numMinDetectFrames.Maximum = _numMaxDetectFrames.Value;
            _numMaxLostFrames.Value = settings.MaxLostFrames.Value;
            _numMinLostFrames.Value = Math.Min(settings.MinimumLostFrames.Value, _numMaxLostFrames.Value);
            _numMinLostFrames.Maximum = _numMaxLostFrames.Value;
            _txtCoefMinThreshold.Value = (decimal)settings.MinimumThresholdConfidence.Value;
        }

        /// <summary>
        /// Starts from the stored parameters rather than defaults, then overwrites the six values
        /// edited here. Frame counts are cast from decimal to int, and the threshold is cast to
        /// double. It returns true on every path.
        /// </summary>
        protected override bool InternalApply()
        {
            var settings = CreateSettings(_configuration.CompositeConfiguration.OpenVinoVehicleDetectionAlgorithmConfiguration.Parameters);
            settings.DetectEveryFrame.Value = (int)_numDetectEveryFrame.Value;
            settings.MinimumDetectedFrames.Value = (int)_numMinDetectFrames.Value;
            settings.MaximumDetectedFrames.Value = (int)_numMaxDetectFrames.Value;
            settings.MinimumLostFrames.Value = (int)_numMinLostFrames.Value;
            settings.MaxLostFrames.Value = (int)_numMaxLostFrames.Value;
            settings.MinimumThresholdConfidence.Value = (double)_txtCoefMinThreshold.Value;
            // Stores a fresh snapshot instead of editing the existing parameter object.
            _configuration.CompositeConfiguration.OpenVinoVehicleDetectionAlgorithmConfiguration.Parameters = settings.GetSnapshot();
            return true;
        }

        /// <summary>
        /// Reuses the load path, so defaults are clamped the same way but are not stored until
        /// InternalApply runs.
        /// </summary>
        protected override void InternalSetDefaults()
        {
            UpdateControl(VehicleDetectionAlgorithmParameters.Defaults);
        }

        #endregion Overrides

        #region Event Handling

        /// <summary>
        /// Shared ValueChanged handler for the threshold, both minimum controls and the
        /// detect-every-frame control.
        /// </summary>
        private void OnModified(object sender, EventArgs e)
        {
            Modify();
        }

        /// <summary>
        /// Clamps the minimum before lowering its ceiling. For example, min 4 with max dropping
        /// from 6 to 3 gives min 3 and ceiling 3. Raising max to 8 only raises the ceiling and
        /// leaves min at 4.
        /// </summary>
        private void _numMaxDetectFrames_ValueChanged(object sender, EventArgs e)
        {
            _numMinDetectFrames.Value = Math.Min(_numMinDetectFrames.Value, _numMaxDetectFrames.Value);
            _numMinDetectFrames.Maximum = _numMaxDetectFrames.Value;
            Modify();
        }

        /// <summary>
        /// Same clamping as the detected-frame pair, applied to the lost-frame minimum and maximum.
        /// </summary>
        private void _numMaxLostFrames_ValueChanged(object sender, EventArgs e)
        {
            _numMinLostFrames.Value = Math.Min(_numMinLostFrames.Value, _numMaxLostFrames.Value);
            _numMinLostFrames.Maximum = _numMaxLostFrames.Value;
            Modify();
        }

        #endregion Event Handling

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._txtCoefMinThreshold = new Recar2.UI.NumericUpDown();
            this._help = new System.Windows.Forms.HelpProvider();
            this._lblFrames1 = new System.Windows.Forms.Label();
            this._lblFrames2 = new System.Windows.Forms.Label();
            this._lblFramesWithPlateForEntry = new System.Windows.Forms.Label();
            this._lblFramesWithoutPlateForExit = new System.Windows.Forms.Label();
            this._numMaxDetectFrames = new Recar2.UI.NumericUpDown();
            this._numMaxLostFrames = new Recar2.UI.NumericUpDown();
            this._numMinDetectFrames = new Recar2.UI.NumericUpDown();
            this._numMinLostFrames = new Recar2.UI.NumericUpDown();
            this._numDetectEveryFrame = new Recar2.UI.NumericUpDown();
            this._lblGenerateExit = new System.Windows.Forms.Label();
            this._lblGenerateEntrance = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._txtCoefMinThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMaxDetectFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMaxLostFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMinDetectFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMinLostFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numDetectEveryFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(1, 11);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(111, 13);
            label2.TabIndex = 18;
            label2.Text = "%DetectEveryFrame%";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(1, 147);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(165, 13);
            label6.TabIndex = 27;
            label6.Text = "%MinimumThresholdСonfidence%";
            // 
            // _txtCoefMinThreshold
            // 
            this._txtCoefMinThreshold.AltBackColor = System.Drawing.Color.Bisque;
            this._txtCoefMinThreshold.BackColor = System.Drawing.Color.Empty;
            this._txtCoefMinThreshold.DecimalPlaces = 2;
            this._txtCoefMinThreshold.DefaultValue = new decimal(new int[] {
            85,
            0,
            0,
            131072});
            this._txtCoefMinThreshold.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this._txtCoefMinThreshold.Location = new System.Drawing.Point(315, 145);
            this._txtCoefMinThreshold.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtCoefMinThreshold.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            131072});
            this._txtCoefMinThreshold.Name = "_txtCoefMinThreshold";
            this._txtCoefMinThreshold.Size = new System.Drawing.Size(51, 20);
            this._txtCoefMinThreshold.TabIndex = 28;
            this._txtCoefMinThreshold.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._txtCoefMinThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtCoefMinThreshold.ValueChanged += new System.EventHandler(this.OnModified);
            // 
            // _lblFrames1
            // 
            this._lblFrames1.AutoSize = true;
            this._lblFrames1.Location = new System.Drawing.Point(236, 60);
            this._lblFrames1.Name = "_lblFrames1";
            this._lblFrames1.Size = new System.Drawing.Size(54, 13);
            this._lblFrames1.TabIndex = 32;
            this._lblFrames1.Text = "%frames%";
            // 
            // _lblFrames2
            // 
            this._lblFrames2.AutoSize = true;
            this._lblFrames2.Location = new System.Drawing.Point(236, 115);
            this._lblFrames2.Name = "_lblFrames2";
            this._lblFrames2.Size = new System.Drawing.Size(54, 13);
            this._lblFrames2.TabIndex = 36;
            this._lblFrames2.Text = "%frames%";
            // 
            // _lblFramesWithPlateForEntry
            // 
            this._lblFramesWithPlateForEntry.AutoSize = true;
            this._lblFramesWithPlateForEntry.Location = new System.Drawing.Point(1, 60);
            this._lblFramesWithPlateForEntry.Name = "_lblFramesWithPlateForEntry";
            this._lblFramesWithPlateForEntry.Size = new System.Drawing.Size(69, 13);
            this._lblFramesWithPlateForEntry.TabIndex = 29;
            this._lblFramesWithPlateForEntry.Text = "%DetectOn%";
            // 
            // _lblFramesWithoutPlateForExit
            // 
            this._lblFramesWithoutPlateForExit.AutoSize = true;
            this._lblFramesWithoutPlateForExit.Location = new System.Drawing.Point(1, 115);
            this._lblFramesWithoutPlateForExit.Name = "_lblFramesWithoutPlateForExit";
            this._lblFramesWithoutPlateForExit.Size = new System.Drawing.Size(57, 13);
            this._lblFramesWithoutPlateForExit.TabIndex = 33;
            this._lblFramesWithoutPlateForExit.Text = "%LostOn%";
            // 
            // _numMaxDetectFrames
            // 
            this._numMaxDetectFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._numMaxDetectFrames.DefaultValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMaxDetectFrames.Location = new System.Drawing.Point(315, 58);
            this._numMaxDetectFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMaxDetectFrames.Name = "_numMaxDetectFrames";
            this._numMaxDetectFrames.Size = new System.Drawing.Size(51, 20);
            this._numMaxDetectFrames.TabIndex = 30;
            this._numMaxDetectFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._numMaxDetectFrames.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMaxDetectFrames.ValueChanged += new System.EventHandler(this._numMaxDetectFrames_ValueChanged);
            // 
            // _numMaxLostFrames
            // 
            this._numMaxLostFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._numMaxLostFrames.DefaultValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMaxLostFrames.Location = new System.Drawing.Point(315, 113);
            this._numMaxLostFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMaxLostFrames.Name = "_numMaxLostFrames";
            this._numMaxLostFrames.Size = new System.Drawing.Size(51, 20);
            this._numMaxLostFrames.TabIndex = 34;
            this._numMaxLostFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._numMaxLostFrames.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMaxLostFrames.ValueChanged += new System.EventHandler(this._numMaxLostFrames_ValueChanged);
            // 
            // _numMinDetectFrames
            // 
            this._numMinDetectFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._numMinDetectFrames.DefaultValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMinDetectFrames.Location = new System.Drawing.Point(181, 58);
            this._numMinDetectFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMinDetectFrames.Name = "_numMinDetectFrames";
            this._numMinDetectFrames.Size = new System.Drawing.Size(51, 20);
            this._numMinDetectFrames.TabIndex = 31;
            this._numMinDetectFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._numMinDetectFrames.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMinDetectFrames.ValueChanged += new System.EventHandler(this.OnModified);
            // 
            // _numMinLostFrames
            // 
            this._numMinLostFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._numMinLostFrames.DefaultValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMinLostFrames.Location = new System.Drawing.Point(181, 113);
            this._numMinLostFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMinLostFrames.Name = "_numMinLostFrames";
            this._numMinLostFrames.Size = new System.Drawing.Size(51, 20);
            this._numMinLostFrames.TabIndex = 35;
            this._numMinLostFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._numMinLostFrames.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numMinLostFrames.ValueChanged += new System.EventHandler(this.OnModified);
            // 
            // _numDetectEveryFrame
            // 
            this._numDetectEveryFrame.AltBackColor = System.Drawing.Color.Bisque;
            this._numDetectEveryFrame.DefaultValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numDetectEveryFrame.Location = new System.Drawing.Point(181, 9);
            this._numDetectEveryFrame.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numDetectEveryFrame.Name = "_numDetectEveryFrame";
            this._numDetectEveryFrame.Size = new System.Drawing.Size(51, 20);
            this._numDetectEveryFrame.TabIndex = 37;
            this._numDetectEveryFrame.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._numDetectEveryFrame.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numDetectEveryFrame.ValueChanged += new System.EventHandler(this.OnModified);
            // 
            // _lblGenerateExit
            // 
            this._lblGenerateExit.AutoSize = true;
            this._lblGenerateExit.Location = new System.Drawing.Point(3, 90);
            this._lblGenerateExit.Name = "_lblGenerateExit";
            this._lblGenerateExit.Size = new System.Drawing.Size(78, 13);
            this._lblGenerateExit.TabIndex = 39;
            this._lblGenerateExit.Text = "%LostVehicle%";
            // 
            // _lblGenerateEntrance
            // 
            this._lblGenerateEntrance.AutoSize = true;
            this._lblGenerateEntrance.Location = new System.Drawing.Point(3, 35);
            this._lblGenerateEntrance.Name = "_lblGenerateEntrance";
            this._lblGenerateEntrance.Size = new System.Drawing.Size(90, 13);
            this._lblGenerateEntrance.TabIndex = 38;
            this._lblGenerateEntrance.Text = "%DetectVehicle%";
            // 
            // VehicleDetectionSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._lblGenerateExit);
            this.Controls.Add(this._lblGenerateEntrance);
            this.Controls.Add(this._numDetectEveryFrame);
            this.Controls.Add(this._lblFrames1);
            this.Controls.Add(this._lblFrames2);
            this.Controls.Add(this._lblFramesWithPlateForEntry);
            this.Controls.Add(this._lblFramesWithoutPlateForExit);
            this.Controls.Add(this._numMaxDetectFrames);
            this.Controls.Add(this._numMaxLostFrames);
            this.Controls.Add(this._numMinDetectFrames);
            this.Controls.Add(this._numMinLostFrames);
            this.Controls.Add(this._txtCoefMinThreshold);
            this.Controls.Add(label6);
            this.Controls.Add(label2);
            this.Name = "VehicleDetectionSetupControl";
            this.Size = new System.Drawing.Size(373, 199);
            ((System.ComponentModel.ISupportInitialize)(this._txtCoefMinThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMaxDetectFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMaxLostFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMinDetectFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numMinLostFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numDetectEveryFrame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
