namespace Recar2.Controls
{
    internal sealed partial class GeneralAlgSetup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Recar2.UI.NumericUpDown _txtDecisionTimeout;
        private Recar2.UI.NumericUpDown _txtMaxFrames;
        private Recar2.UI.NumericUpDown _txtMaxAllowedUnrecognizedChars;
        private Recar2.UI.NumericUpDown _txtMinFrames;
        private System.Windows.Forms.TrackBar _trkProbabilityThreshold;
        private System.Windows.Forms.Label _txtMinDecisionThreshold;
        private System.Windows.Forms.ComboBox _cmbZoneSearchMethod;
        private System.Windows.Forms.GroupBox _grpMakeDecision;
        private System.Windows.Forms.GroupBox groupBlockDecision;
        private Recar2.UI.CheckBox _chkDirectionBlockDown;
        private Recar2.UI.CheckBox _chkDirectionBlockUp;
        private Recar2.UI.CheckBox _chkDirectionBlockUndefined;
        private System.Windows.Forms.GroupBox _grpCommon;
        private Recar2.UI.NumericUpDown _txtMaxProbabilityDifference;
        private Recar2.UI.NumericUpDown _txtMinPlateSimilarity;
        private Recar2.UI.CheckBox _chkIgnoreMovementDirection;
        private Recar2.UI.NumericUpDown _txtFrameQueueSize;
        private Recar2.UI.NumericUpDown _txtMinUnrecogDecisionFrames;
        private Recar2.UI.CheckBox _chkMakeUnrecogDecision;
        private Recar2.UI.NumericUpDown _txtFrameNumberFromDetectMotion;
        private Recar2.UI.NumericUpDown _txtMotionTimeout;
        private System.Windows.Forms.GroupBox _grpMakeUnrecogDecision;
        private System.Windows.Forms.GroupBox _grpAdvanced;
        private System.Windows.Forms.ComboBox _cmbBlockFromDecision;
        private System.Windows.Forms.ToolTip _tooltip;
        private Recar2.UI.CheckBox _chkFrozenIsBlock;
        private Recar2.UI.CheckBox _chkKnownPlateListEnabled;
        private System.Windows.Forms.DateTimePicker _dtDecisionKeepTimeout;
        private System.Windows.Forms.ComboBox _cmbLocalizationStrategy;
        private System.Windows.Forms.Label _lblLocalizationStrategy;
        private System.Windows.Forms.Panel _pnlComposite;
        private System.Windows.Forms.ComboBox _cmbRecognitionMethod;
        private System.Windows.Forms.Label _lblRecognitionMethod;
        private System.Windows.Forms.ComboBox _cbxDetectionStrategy;
        private System.Windows.Forms.Label label12;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._txtDecisionTimeout = new Recar2.UI.NumericUpDown();
            this._txtMaxFrames = new Recar2.UI.NumericUpDown();
            this._txtMaxAllowedUnrecognizedChars = new Recar2.UI.NumericUpDown();
            this._txtMinFrames = new Recar2.UI.NumericUpDown();
            this._trkProbabilityThreshold = new System.Windows.Forms.TrackBar();
            this._cmbZoneSearchMethod = new System.Windows.Forms.ComboBox();
            this._txtMinDecisionThreshold = new System.Windows.Forms.Label();
            this._grpMakeDecision = new System.Windows.Forms.GroupBox();
            this._txtMotionTimeout = new Recar2.UI.NumericUpDown();
            this._txtMinUnrecogDecisionFrames = new Recar2.UI.NumericUpDown();
            this._chkMakeUnrecogDecision = new Recar2.UI.CheckBox();
            this._txtFrameNumberFromDetectMotion = new Recar2.UI.NumericUpDown();
            this.groupBlockDecision = new System.Windows.Forms.GroupBox();
            this._dtDecisionKeepTimeout = new System.Windows.Forms.DateTimePicker();
            this._chkFrozenIsBlock = new Recar2.UI.CheckBox();
            this._cmbBlockFromDecision = new System.Windows.Forms.ComboBox();
            this._chkDirectionBlockUndefined = new Recar2.UI.CheckBox();
            this._chkDirectionBlockDown = new Recar2.UI.CheckBox();
            this._chkDirectionBlockUp = new Recar2.UI.CheckBox();
            this._grpCommon = new System.Windows.Forms.GroupBox();
            this._txtMinPlateSimilarity = new Recar2.UI.NumericUpDown();
            this._chkIgnoreMovementDirection = new Recar2.UI.CheckBox();
            this._txtMaxProbabilityDifference = new Recar2.UI.NumericUpDown();
            this._txtFrameQueueSize = new Recar2.UI.NumericUpDown();
            this._grpMakeUnrecogDecision = new System.Windows.Forms.GroupBox();
            this._grpAdvanced = new System.Windows.Forms.GroupBox();
            this._chkKnownPlateListEnabled = new Recar2.UI.CheckBox();
            this._tooltip = new System.Windows.Forms.ToolTip(this.components);
            this._cmbLocalizationStrategy = new System.Windows.Forms.ComboBox();
            this._lblLocalizationStrategy = new System.Windows.Forms.Label();
            this._pnlComposite = new System.Windows.Forms.Panel();
            this._cbxDetectionStrategy = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this._cmbRecognitionMethod = new System.Windows.Forms.ComboBox();
            this._lblRecognitionMethod = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label19 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label20 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label21 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label22 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label23 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label24 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label16 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label10 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label17 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label25 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label26 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label14 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label11 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label13 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label18 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label27 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._txtDecisionTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMaxFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMaxAllowedUnrecognizedChars)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMinFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._trkProbabilityThreshold)).BeginInit();
            this._grpMakeDecision.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._txtMotionTimeout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMinUnrecogDecisionFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtFrameNumberFromDetectMotion)).BeginInit();
            this.groupBlockDecision.SuspendLayout();
            this._grpCommon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._txtMinPlateSimilarity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMaxProbabilityDifference)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtFrameQueueSize)).BeginInit();
            this._grpMakeUnrecogDecision.SuspendLayout();
            this._grpAdvanced.SuspendLayout();
            this._pnlComposite.SuspendLayout();
            this.SuspendLayout();
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(6, 23);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(64, 15);
            label19.TabIndex = 1;
            label19.Text = "%label19%";
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(264, 23);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(64, 15);
            label20.TabIndex = 3;
            label20.Text = "%label20%";
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(6, 49);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(64, 15);
            label21.TabIndex = 4;
            label21.Text = "%label21%";
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(188, 49);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(64, 15);
            label22.TabIndex = 6;
            label22.Text = "%label22%";
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(7, 99);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(64, 15);
            label23.TabIndex = 8;
            label23.Text = "%label23%";
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new System.Drawing.Point(166, 99);
            label24.Name = "label24";
            label24.Size = new System.Drawing.Size(64, 15);
            label24.TabIndex = 10;
            label24.Text = "%label24%";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(7, 47);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(58, 15);
            label2.TabIndex = 12;
            label2.Text = "%label2%";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(7, 73);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(58, 15);
            label3.TabIndex = 13;
            label3.Text = "%label3%";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(281, 73);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(58, 15);
            label4.TabIndex = 15;
            label4.Text = "%label4%";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(-1, 37);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(58, 15);
            label9.TabIndex = 6;
            label9.Text = "%label9%";
            // 
            // label7
            // 
            label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(352, 52);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(58, 15);
            label7.TabIndex = 3;
            label7.Text = "%label7%";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(6, 52);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(58, 15);
            label6.TabIndex = 2;
            label6.Text = "%label6%";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(6, 19);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(58, 15);
            label5.TabIndex = 1;
            label5.Text = "%label5%";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(7, 123);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(58, 15);
            label1.TabIndex = 17;
            label1.Text = "%label1%";
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(6, 19);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(123, 15);
            label16.TabIndex = 42;
            label16.Text = "%MinPlateSimilarity%";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(3, 107);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(64, 15);
            label10.TabIndex = 31;
            label10.Text = "%label10%";
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(-1, 7);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(64, 15);
            label17.TabIndex = 44;
            label17.Text = "%label17%";
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Location = new System.Drawing.Point(6, 22);
            label25.Name = "label25";
            label25.Size = new System.Drawing.Size(64, 15);
            label25.TabIndex = 54;
            label25.Text = "%label25%";
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Location = new System.Drawing.Point(249, 22);
            label26.Name = "label26";
            label26.Size = new System.Drawing.Size(64, 15);
            label26.TabIndex = 52;
            label26.Text = "%label26%";
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(6, 48);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(64, 15);
            label14.TabIndex = 50;
            label14.Text = "%label14%";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(127, 49);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(58, 15);
            label8.TabIndex = 45;
            label8.Text = "%label8%";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(127, 76);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(64, 15);
            label11.TabIndex = 48;
            label11.Text = "%label11%";
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(6, 76);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(64, 15);
            label13.TabIndex = 46;
            label13.Text = "%label13%";
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(177, 47);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(64, 15);
            label18.TabIndex = 21;
            label18.Text = "%label18%";
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Location = new System.Drawing.Point(312, 47);
            label27.Name = "label27";
            label27.Size = new System.Drawing.Size(64, 15);
            label27.TabIndex = 22;
            label27.Text = "%label27%";
            // 
            // _txtDecisionTimeout
            // 
            this._txtDecisionTimeout.AltBackColor = System.Drawing.Color.Bisque;
            this._txtDecisionTimeout.BackColor = System.Drawing.Color.Empty;
            this._txtDecisionTimeout.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtDecisionTimeout.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this._txtDecisionTimeout.Location = new System.Drawing.Point(193, 21);
            this._txtDecisionTimeout.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this._txtDecisionTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtDecisionTimeout.Name = "_txtDecisionTimeout";
            this._txtDecisionTimeout.Size = new System.Drawing.Size(70, 23);
            this._txtDecisionTimeout.TabIndex = 10;
            this._txtDecisionTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtDecisionTimeout.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtDecisionTimeout.ValueChanged += new System.EventHandler(this.SettingsChanged);
            this._txtDecisionTimeout.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingsChanged);
            this._txtDecisionTimeout.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SettingsChanged);
            // 
            // _txtMaxFrames
            // 
            this._txtMaxFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMaxFrames.BackColor = System.Drawing.Color.Empty;
            this._txtMaxFrames.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMaxFrames.Location = new System.Drawing.Point(136, 47);
            this._txtMaxFrames.Name = "_txtMaxFrames";
            this._txtMaxFrames.Size = new System.Drawing.Size(51, 23);
            this._txtMaxFrames.TabIndex = 11;
            this._txtMaxFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMaxFrames.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._txtMaxFrames.ValueChanged += new System.EventHandler(this.SettingsChanged);
            this._txtMaxFrames.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingsChanged);
            this._txtMaxFrames.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SettingsChanged);
            // 
            // _txtMaxAllowedUnrecognizedChars
            // 
            this._txtMaxAllowedUnrecognizedChars.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMaxAllowedUnrecognizedChars.BackColor = System.Drawing.Color.Empty;
            this._txtMaxAllowedUnrecognizedChars.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMaxAllowedUnrecognizedChars.Location = new System.Drawing.Point(114, 97);
            this._txtMaxAllowedUnrecognizedChars.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._txtMaxAllowedUnrecognizedChars.Name = "_txtMaxAllowedUnrecognizedChars";
            this._txtMaxAllowedUnrecognizedChars.Size = new System.Drawing.Size(51, 23);
            this._txtMaxAllowedUnrecognizedChars.TabIndex = 14;
            this._txtMaxAllowedUnrecognizedChars.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMaxAllowedUnrecognizedChars.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._txtMaxAllowedUnrecognizedChars.ValueChanged += new System.EventHandler(this.SettingsChanged);
            this._txtMaxAllowedUnrecognizedChars.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingsChanged);
            this._txtMaxAllowedUnrecognizedChars.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SettingsChanged);
            // 
            // _txtMinFrames
            // 
            this._txtMinFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMinFrames.BackColor = System.Drawing.Color.Empty;
            this._txtMinFrames.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMinFrames.Location = new System.Drawing.Point(229, 71);
            this._txtMinFrames.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this._txtMinFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMinFrames.Name = "_txtMinFrames";
            this._txtMinFrames.Size = new System.Drawing.Size(51, 23);
            this._txtMinFrames.TabIndex = 13;
            this._txtMinFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMinFrames.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this._txtMinFrames.ValueChanged += new System.EventHandler(this.SettingsChanged);
            this._txtMinFrames.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingsChanged);
            this._txtMinFrames.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SettingsChanged);
            // 
            // _trkProbabilityThreshold
            // 
            this._trkProbabilityThreshold.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._trkProbabilityThreshold.Location = new System.Drawing.Point(6, 33);
            this._trkProbabilityThreshold.Maximum = 1000;
            this._trkProbabilityThreshold.Name = "_trkProbabilityThreshold";
            this._trkProbabilityThreshold.Size = new System.Drawing.Size(397, 45);
            this._trkProbabilityThreshold.TabIndex = 18;
            this._trkProbabilityThreshold.TickFrequency = 500;
            this._trkProbabilityThreshold.Value = 700;
            this._trkProbabilityThreshold.Scroll += new System.EventHandler(this.OnScroll);
            this._trkProbabilityThreshold.ValueChanged += new System.EventHandler(this.OnScroll);
            // 
            // _cmbZoneSearchMethod
            // 
            this._cmbZoneSearchMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._cmbZoneSearchMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbZoneSearchMethod.FormattingEnabled = true;
            this._cmbZoneSearchMethod.Location = new System.Drawing.Point(172, 34);
            this._cmbZoneSearchMethod.Name = "_cmbZoneSearchMethod";
            this._cmbZoneSearchMethod.Size = new System.Drawing.Size(218, 23);
            this._cmbZoneSearchMethod.TabIndex = 19;
            this._cmbZoneSearchMethod.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _txtMinDecisionThreshold
            // 
            this._txtMinDecisionThreshold.AutoSize = true;
            this._txtMinDecisionThreshold.Location = new System.Drawing.Point(245, 18);
            this._txtMinDecisionThreshold.Name = "_txtMinDecisionThreshold";
            this._txtMinDecisionThreshold.Size = new System.Drawing.Size(49, 15);
            this._txtMinDecisionThreshold.TabIndex = 4;
            this._txtMinDecisionThreshold.Text = "[VALUE]";
            // 
            // _grpMakeDecision
            // 
            this._grpMakeDecision.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._grpMakeDecision.Controls.Add(label11);
            this._grpMakeDecision.Controls.Add(this._txtMotionTimeout);
            this._grpMakeDecision.Controls.Add(label13);
            this._grpMakeDecision.Controls.Add(this._txtDecisionTimeout);
            this._grpMakeDecision.Controls.Add(label19);
            this._grpMakeDecision.Controls.Add(label20);
            this._grpMakeDecision.Controls.Add(label21);
            this._grpMakeDecision.Controls.Add(this._txtMaxFrames);
            this._grpMakeDecision.Controls.Add(label22);
            this._grpMakeDecision.Location = new System.Drawing.Point(0, 63);
            this._grpMakeDecision.Name = "_grpMakeDecision";
            this._grpMakeDecision.Size = new System.Drawing.Size(409, 102);
            this._grpMakeDecision.TabIndex = 0;
            this._grpMakeDecision.TabStop = false;
            this._grpMakeDecision.Text = "%MakeDecision%";
            // 
            // _txtMotionTimeout
            // 
            this._txtMotionTimeout.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMotionTimeout.BackColor = System.Drawing.Color.Empty;
            this._txtMotionTimeout.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMotionTimeout.Location = new System.Drawing.Point(70, 74);
            this._txtMotionTimeout.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this._txtMotionTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMotionTimeout.Name = "_txtMotionTimeout";
            this._txtMotionTimeout.Size = new System.Drawing.Size(56, 23);
            this._txtMotionTimeout.TabIndex = 47;
            this._txtMotionTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMotionTimeout.Value = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this._txtMotionTimeout.ValueChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _txtMinUnrecogDecisionFrames
            // 
            this._txtMinUnrecogDecisionFrames.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMinUnrecogDecisionFrames.BackColor = System.Drawing.Color.Empty;
            this._txtMinUnrecogDecisionFrames.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMinUnrecogDecisionFrames.Location = new System.Drawing.Point(192, 20);
            this._txtMinUnrecogDecisionFrames.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this._txtMinUnrecogDecisionFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMinUnrecogDecisionFrames.Name = "_txtMinUnrecogDecisionFrames";
            this._txtMinUnrecogDecisionFrames.Size = new System.Drawing.Size(56, 23);
            this._txtMinUnrecogDecisionFrames.TabIndex = 53;
            this._txtMinUnrecogDecisionFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMinUnrecogDecisionFrames.Value = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this._txtMinUnrecogDecisionFrames.ValueChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _chkMakeUnrecogDecision
            // 
            this._chkMakeUnrecogDecision.AltBackColor = System.Drawing.Color.Bisque;
            this._chkMakeUnrecogDecision.AutoSize = true;
            this._chkMakeUnrecogDecision.Location = new System.Drawing.Point(3, 170);
            this._chkMakeUnrecogDecision.Name = "_chkMakeUnrecogDecision";
            this._chkMakeUnrecogDecision.Size = new System.Drawing.Size(15, 14);
            this._chkMakeUnrecogDecision.TabIndex = 51;
            this._chkMakeUnrecogDecision.UseVisualStyleBackColor = true;
            this._chkMakeUnrecogDecision.CheckedChanged += new System.EventHandler(this._chkMakeUnrecogDecisionByMotion_CheckedChanged);
            // 
            // _txtFrameNumberFromDetectMotion
            // 
            this._txtFrameNumberFromDetectMotion.AltBackColor = System.Drawing.Color.Bisque;
            this._txtFrameNumberFromDetectMotion.BackColor = System.Drawing.Color.Empty;
            this._txtFrameNumberFromDetectMotion.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtFrameNumberFromDetectMotion.Location = new System.Drawing.Point(70, 46);
            this._txtFrameNumberFromDetectMotion.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this._txtFrameNumberFromDetectMotion.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtFrameNumberFromDetectMotion.Name = "_txtFrameNumberFromDetectMotion";
            this._txtFrameNumberFromDetectMotion.Size = new System.Drawing.Size(56, 23);
            this._txtFrameNumberFromDetectMotion.TabIndex = 49;
            this._txtFrameNumberFromDetectMotion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtFrameNumberFromDetectMotion.Value = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this._txtFrameNumberFromDetectMotion.ValueChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // groupBlockDecision
            // 
            this.groupBlockDecision.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBlockDecision.Controls.Add(this._dtDecisionKeepTimeout);
            this.groupBlockDecision.Controls.Add(this._chkFrozenIsBlock);
            this.groupBlockDecision.Controls.Add(label27);
            this.groupBlockDecision.Controls.Add(label18);
            this.groupBlockDecision.Controls.Add(this._cmbBlockFromDecision);
            this.groupBlockDecision.Controls.Add(this._chkDirectionBlockUndefined);
            this.groupBlockDecision.Controls.Add(this._chkDirectionBlockDown);
            this.groupBlockDecision.Controls.Add(label1);
            this.groupBlockDecision.Controls.Add(this._chkDirectionBlockUp);
            this.groupBlockDecision.Controls.Add(label4);
            this.groupBlockDecision.Controls.Add(this._txtMinFrames);
            this.groupBlockDecision.Controls.Add(label23);
            this.groupBlockDecision.Controls.Add(label3);
            this.groupBlockDecision.Controls.Add(this._txtMaxAllowedUnrecognizedChars);
            this.groupBlockDecision.Controls.Add(label2);
            this.groupBlockDecision.Controls.Add(label24);
            this.groupBlockDecision.Location = new System.Drawing.Point(0, 258);
            this.groupBlockDecision.Name = "groupBlockDecision";
            this.groupBlockDecision.Size = new System.Drawing.Size(409, 165);
            this.groupBlockDecision.TabIndex = 1;
            this.groupBlockDecision.TabStop = false;
            this.groupBlockDecision.Text = "%BlockDecision%";
            // 
            // _dtDecisionKeepTimeout
            // 
            this._dtDecisionKeepTimeout.Checked = false;
            this._dtDecisionKeepTimeout.CustomFormat = "mm мин ss сек";
            this._dtDecisionKeepTimeout.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this._dtDecisionKeepTimeout.Location = new System.Drawing.Point(77, 43);
            this._dtDecisionKeepTimeout.Name = "_dtDecisionKeepTimeout";
            this._dtDecisionKeepTimeout.ShowUpDown = true;
            this._dtDecisionKeepTimeout.Size = new System.Drawing.Size(98, 23);
            this._dtDecisionKeepTimeout.TabIndex = 24;
            this._dtDecisionKeepTimeout.ValueChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _chkFrozenIsBlock
            // 
            this._chkFrozenIsBlock.AltBackColor = System.Drawing.Color.Bisque;
            this._chkFrozenIsBlock.AutoSize = true;
            this._chkFrozenIsBlock.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._chkFrozenIsBlock.Location = new System.Drawing.Point(6, 20);
            this._chkFrozenIsBlock.Name = "_chkFrozenIsBlock";
            this._chkFrozenIsBlock.Size = new System.Drawing.Size(118, 19);
            this._chkFrozenIsBlock.TabIndex = 23;
            this._chkFrozenIsBlock.Text = "%FrozenIsBlock%";
            this._chkFrozenIsBlock.UseVisualStyleBackColor = true;
            this._chkFrozenIsBlock.CheckedChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _cmbBlockFromDecision
            // 
            this._cmbBlockFromDecision.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbBlockFromDecision.Location = new System.Drawing.Point(242, 43);
            this._cmbBlockFromDecision.Name = "_cmbBlockFromDecision";
            this._cmbBlockFromDecision.Size = new System.Drawing.Size(69, 23);
            this._cmbBlockFromDecision.TabIndex = 20;
            this._cmbBlockFromDecision.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _chkDirectionBlockUndefined
            // 
            this._chkDirectionBlockUndefined.AltBackColor = System.Drawing.Color.Bisque;
            this._chkDirectionBlockUndefined.AutoSize = true;
            this._chkDirectionBlockUndefined.Location = new System.Drawing.Point(218, 142);
            this._chkDirectionBlockUndefined.Name = "_chkDirectionBlockUndefined";
            this._chkDirectionBlockUndefined.Size = new System.Drawing.Size(136, 19);
            this._chkDirectionBlockUndefined.TabIndex = 17;
            this._chkDirectionBlockUndefined.Text = "%MotionUnknown%";
            this._chkDirectionBlockUndefined.UseVisualStyleBackColor = true;
            this._chkDirectionBlockUndefined.CheckedChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _chkDirectionBlockDown
            // 
            this._chkDirectionBlockDown.AltBackColor = System.Drawing.Color.Bisque;
            this._chkDirectionBlockDown.AutoSize = true;
            this._chkDirectionBlockDown.Location = new System.Drawing.Point(120, 142);
            this._chkDirectionBlockDown.Name = "_chkDirectionBlockDown";
            this._chkDirectionBlockDown.Size = new System.Drawing.Size(116, 19);
            this._chkDirectionBlockDown.TabIndex = 16;
            this._chkDirectionBlockDown.Text = "%MotionDown%";
            this._chkDirectionBlockDown.UseVisualStyleBackColor = true;
            this._chkDirectionBlockDown.CheckedChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _chkDirectionBlockUp
            // 
            this._chkDirectionBlockUp.AltBackColor = System.Drawing.Color.Bisque;
            this._chkDirectionBlockUp.AutoSize = true;
            this._chkDirectionBlockUp.Location = new System.Drawing.Point(22, 142);
            this._chkDirectionBlockUp.Name = "_chkDirectionBlockUp";
            this._chkDirectionBlockUp.Size = new System.Drawing.Size(100, 19);
            this._chkDirectionBlockUp.TabIndex = 15;
            this._chkDirectionBlockUp.Text = "%MotionUp%";
            this._chkDirectionBlockUp.UseVisualStyleBackColor = true;
            this._chkDirectionBlockUp.CheckedChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _grpCommon
            // 
            this._grpCommon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._grpCommon.Controls.Add(label16);
            this._grpCommon.Controls.Add(this._txtMinPlateSimilarity);
            this._grpCommon.Location = new System.Drawing.Point(0, 428);
            this._grpCommon.Name = "_grpCommon";
            this._grpCommon.Size = new System.Drawing.Size(409, 53);
            this._grpCommon.TabIndex = 34;
            this._grpCommon.TabStop = false;
            this._grpCommon.Text = "%grpCommon%";
            // 
            // _txtMinPlateSimilarity
            // 
            this._txtMinPlateSimilarity.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMinPlateSimilarity.BackColor = System.Drawing.Color.Empty;
            this._txtMinPlateSimilarity.DecimalPlaces = 2;
            this._txtMinPlateSimilarity.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMinPlateSimilarity.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this._txtMinPlateSimilarity.Location = new System.Drawing.Point(274, 17);
            this._txtMinPlateSimilarity.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMinPlateSimilarity.Name = "_txtMinPlateSimilarity";
            this._txtMinPlateSimilarity.Size = new System.Drawing.Size(55, 23);
            this._txtMinPlateSimilarity.TabIndex = 41;
            this._txtMinPlateSimilarity.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMinPlateSimilarity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMinPlateSimilarity.ValueChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _chkIgnoreMovementDirection
            // 
            this._chkIgnoreMovementDirection.AltBackColor = System.Drawing.Color.Bisque;
            this._chkIgnoreMovementDirection.AutoSize = true;
            this._chkIgnoreMovementDirection.BackColor = System.Drawing.Color.Empty;
            this._chkIgnoreMovementDirection.Checked = true;
            this._chkIgnoreMovementDirection.CheckState = System.Windows.Forms.CheckState.Checked;
            this._chkIgnoreMovementDirection.Location = new System.Drawing.Point(9, 70);
            this._chkIgnoreMovementDirection.Name = "_chkIgnoreMovementDirection";
            this._chkIgnoreMovementDirection.Size = new System.Drawing.Size(186, 19);
            this._chkIgnoreMovementDirection.TabIndex = 44;
            this._chkIgnoreMovementDirection.Text = "%IgnoreMovementDirection%";
            this._chkIgnoreMovementDirection.UseVisualStyleBackColor = true;
            this._chkIgnoreMovementDirection.CheckedChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _txtMaxProbabilityDifference
            // 
            this._txtMaxProbabilityDifference.AltBackColor = System.Drawing.Color.Bisque;
            this._txtMaxProbabilityDifference.BackColor = System.Drawing.Color.Empty;
            this._txtMaxProbabilityDifference.DecimalPlaces = 2;
            this._txtMaxProbabilityDifference.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtMaxProbabilityDifference.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this._txtMaxProbabilityDifference.Location = new System.Drawing.Point(317, 105);
            this._txtMaxProbabilityDifference.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMaxProbabilityDifference.Name = "_txtMaxProbabilityDifference";
            this._txtMaxProbabilityDifference.Size = new System.Drawing.Size(71, 23);
            this._txtMaxProbabilityDifference.TabIndex = 30;
            this._txtMaxProbabilityDifference.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtMaxProbabilityDifference.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtMaxProbabilityDifference.ValueChanged += new System.EventHandler(this.SettingsChanged);
            this._txtMaxProbabilityDifference.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingsChanged);
            this._txtMaxProbabilityDifference.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SettingsChanged);
            // 
            // _txtFrameQueueSize
            // 
            this._txtFrameQueueSize.AltBackColor = System.Drawing.Color.Bisque;
            this._txtFrameQueueSize.BackColor = System.Drawing.Color.Empty;
            this._txtFrameQueueSize.DefaultValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._txtFrameQueueSize.Location = new System.Drawing.Point(172, 5);
            this._txtFrameQueueSize.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this._txtFrameQueueSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._txtFrameQueueSize.Name = "_txtFrameQueueSize";
            this._txtFrameQueueSize.Size = new System.Drawing.Size(57, 23);
            this._txtFrameQueueSize.TabIndex = 42;
            this._txtFrameQueueSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._txtFrameQueueSize.Value = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this._txtFrameQueueSize.ValueChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _grpMakeUnrecogDecision
            // 
            this._grpMakeUnrecogDecision.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._grpMakeUnrecogDecision.Controls.Add(this._txtMinUnrecogDecisionFrames);
            this._grpMakeUnrecogDecision.Controls.Add(label25);
            this._grpMakeUnrecogDecision.Controls.Add(label8);
            this._grpMakeUnrecogDecision.Controls.Add(label26);
            this._grpMakeUnrecogDecision.Controls.Add(this._txtFrameNumberFromDetectMotion);
            this._grpMakeUnrecogDecision.Controls.Add(label14);
            this._grpMakeUnrecogDecision.Location = new System.Drawing.Point(0, 169);
            this._grpMakeUnrecogDecision.Name = "_grpMakeUnrecogDecision";
            this._grpMakeUnrecogDecision.Size = new System.Drawing.Size(409, 83);
            this._grpMakeUnrecogDecision.TabIndex = 45;
            this._grpMakeUnrecogDecision.TabStop = false;
            this._grpMakeUnrecogDecision.Text = "%MakeUnrecogDecision%";
            // 
            // _grpAdvanced
            // 
            this._grpAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._grpAdvanced.Controls.Add(this._chkKnownPlateListEnabled);
            this._grpAdvanced.Controls.Add(label7);
            this._grpAdvanced.Controls.Add(this._chkIgnoreMovementDirection);
            this._grpAdvanced.Controls.Add(label6);
            this._grpAdvanced.Controls.Add(this._txtMaxProbabilityDifference);
            this._grpAdvanced.Controls.Add(this._trkProbabilityThreshold);
            this._grpAdvanced.Controls.Add(label10);
            this._grpAdvanced.Controls.Add(this._txtMinDecisionThreshold);
            this._grpAdvanced.Controls.Add(label5);
            this._grpAdvanced.Location = new System.Drawing.Point(0, 487);
            this._grpAdvanced.Name = "_grpAdvanced";
            this._grpAdvanced.Size = new System.Drawing.Size(409, 160);
            this._grpAdvanced.TabIndex = 52;
            this._grpAdvanced.TabStop = false;
            this._grpAdvanced.Text = "%grpAdvanced%";
            // 
            // _chkKnownPlateListEnabled
            // 
            this._chkKnownPlateListEnabled.AltBackColor = System.Drawing.Color.Bisque;
            this._chkKnownPlateListEnabled.AutoSize = true;
            this._chkKnownPlateListEnabled.Location = new System.Drawing.Point(9, 134);
            this._chkKnownPlateListEnabled.Name = "_chkKnownPlateListEnabled";
            this._chkKnownPlateListEnabled.Size = new System.Drawing.Size(146, 19);
            this._chkKnownPlateListEnabled.TabIndex = 45;
            this._chkKnownPlateListEnabled.Text = "%UseKnownPlateList%";
            this._chkKnownPlateListEnabled.UseVisualStyleBackColor = true;
            this._chkKnownPlateListEnabled.CheckedChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _cmbLocalizationStrategy
            // 
            this._cmbLocalizationStrategy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._cmbLocalizationStrategy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbLocalizationStrategy.FormattingEnabled = true;
            this._cmbLocalizationStrategy.Location = new System.Drawing.Point(172, 29);
            this._cmbLocalizationStrategy.Name = "_cmbLocalizationStrategy";
            this._cmbLocalizationStrategy.Size = new System.Drawing.Size(218, 23);
            this._cmbLocalizationStrategy.TabIndex = 54;
            this._cmbLocalizationStrategy.SelectedIndexChanged += new System.EventHandler(this.OnLocalizationStrategyChanged);
            // 
            // _lblLocalizationStrategy
            // 
            this._lblLocalizationStrategy.AutoSize = true;
            this._lblLocalizationStrategy.Location = new System.Drawing.Point(0, 32);
            this._lblLocalizationStrategy.Name = "_lblLocalizationStrategy";
            this._lblLocalizationStrategy.Size = new System.Drawing.Size(133, 15);
            this._lblLocalizationStrategy.TabIndex = 55;
            this._lblLocalizationStrategy.Text = "%LocalizationStrategy%";
            // 
            // _pnlComposite
            // 
            this._pnlComposite.Controls.Add(this._cbxDetectionStrategy);
            this._pnlComposite.Controls.Add(this.label12);
            this._pnlComposite.Controls.Add(this._cmbRecognitionMethod);
            this._pnlComposite.Controls.Add(this._lblRecognitionMethod);
            this._pnlComposite.Controls.Add(this._lblLocalizationStrategy);
            this._pnlComposite.Controls.Add(this._cmbLocalizationStrategy);
            this._pnlComposite.Location = new System.Drawing.Point(0, 649);
            this._pnlComposite.Margin = new System.Windows.Forms.Padding(0);
            this._pnlComposite.Name = "_pnlComposite";
            this._pnlComposite.Size = new System.Drawing.Size(409, 88);
            this._pnlComposite.TabIndex = 56;
            // 
            // _cbxDetectionStrategy
            // 
            this._cbxDetectionStrategy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._cbxDetectionStrategy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxDetectionStrategy.FormattingEnabled = true;
            this._cbxDetectionStrategy.Location = new System.Drawing.Point(172, 0);
            this._cbxDetectionStrategy.Name = "_cbxDetectionStrategy";
            this._cbxDetectionStrategy.Size = new System.Drawing.Size(218, 23);
            this._cbxDetectionStrategy.TabIndex = 59;
            this._cbxDetectionStrategy.SelectedIndexChanged += new System.EventHandler(this.OnDetectionStrategyChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(0, 3);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(121, 15);
            this.label12.TabIndex = 58;
            this.label12.Text = "%DetectionStrategy%";
            // 
            // _cmbRecognitionMethod
            // 
            this._cmbRecognitionMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._cmbRecognitionMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbRecognitionMethod.FormattingEnabled = true;
            this._cmbRecognitionMethod.Location = new System.Drawing.Point(172, 58);
            this._cmbRecognitionMethod.Name = "_cmbRecognitionMethod";
            this._cmbRecognitionMethod.Size = new System.Drawing.Size(218, 23);
            this._cmbRecognitionMethod.TabIndex = 57;
            this._cmbRecognitionMethod.SelectedIndexChanged += new System.EventHandler(this.SettingsChanged);
            // 
            // _lblRecognitionMethod
            // 
            this._lblRecognitionMethod.AutoSize = true;
            this._lblRecognitionMethod.Location = new System.Drawing.Point(0, 61);
            this._lblRecognitionMethod.Name = "_lblRecognitionMethod";
            this._lblRecognitionMethod.Size = new System.Drawing.Size(133, 15);
            this._lblRecognitionMethod.TabIndex = 56;
            this._lblRecognitionMethod.Text = "%RecognitionMethod%";
            // 
            // GeneralAlgSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._pnlComposite);
            this.Controls.Add(label9);
            this.Controls.Add(this._cmbZoneSearchMethod);
            this.Controls.Add(this._grpAdvanced);
            this.Controls.Add(this._chkMakeUnrecogDecision);
            this.Controls.Add(this._grpMakeUnrecogDecision);
            this.Controls.Add(this._txtFrameQueueSize);
            this.Controls.Add(this._grpCommon);
            this.Controls.Add(label17);
            this.Controls.Add(this.groupBlockDecision);
            this.Controls.Add(this._grpMakeDecision);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "GeneralAlgSetup";
            this.Size = new System.Drawing.Size(409, 743);
            ((System.ComponentModel.ISupportInitialize)(this._txtDecisionTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMaxFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMaxAllowedUnrecognizedChars)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMinFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._trkProbabilityThreshold)).EndInit();
            this._grpMakeDecision.ResumeLayout(false);
            this._grpMakeDecision.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._txtMotionTimeout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMinUnrecogDecisionFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtFrameNumberFromDetectMotion)).EndInit();
            this.groupBlockDecision.ResumeLayout(false);
            this.groupBlockDecision.PerformLayout();
            this._grpCommon.ResumeLayout(false);
            this._grpCommon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._txtMinPlateSimilarity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMaxProbabilityDifference)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtFrameQueueSize)).EndInit();
            this._grpMakeUnrecogDecision.ResumeLayout(false);
            this._grpMakeUnrecogDecision.PerformLayout();
            this._grpAdvanced.ResumeLayout(false);
            this._grpAdvanced.PerformLayout();
            this._pnlComposite.ResumeLayout(false);
            this._pnlComposite.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        [Mallenom.NotNull]
        private static Mallenom.Localization.LocalizationScope LocalizationScope { get; } = new("Recar2.Core.GeneralAlgSetup");
    }
}
