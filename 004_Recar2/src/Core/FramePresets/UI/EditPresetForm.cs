/*
 * A modal dialog for editing one preset's capture parameters: frame count, the motion detection
 * switch and its delay, exposure time, and gain. The constructor rejects a null argument, builds
 * and localizes the controls, and then replaces the designer's ranges on the two trackbar
 * controls. Each parameter property reads and writes one control. Preset assembles a new
 * PresetParameters from those properties, or spreads a given one into them. The designer ties the
 * OK and Cancel buttons to DialogResult and to the Enter and Esc keys.
 */
using Mallenom;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Core.FramePresets.UI {
    /// <summary>
    /// Форма редактирования параметров пресета
    /// </summary>
    internal class EditPresetForm : Form {
        /// <summary>
        /// Области локализации
        /// </summary>
        private static readonly LocalizationScope LocalizationScope = 
            new LocalizationScope("Recar2.Core.FramePresets.UI.EditPresetForm");
        /// <summary>
        /// Возвращает локализованную строку для указанного идентификатора
        /// </summary>
        /// <param name="stringId">Идентификатор строки</param>
        /// <param name="fallback">Запасная строка в случае, если не удалось найти локализованную строку</param>
        /// <returns>Локализованная строка</returns>
        private static string GetLocalizedString(string stringId, string fallback = null) =>
            Locale.Current.GetString(LocalizationScope + stringId, fallback);
        /// <summary>
        /// Компоненты формы
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Инициализирует форму
        /// </summary>
        public EditPresetForm(PresetParameters presetParameters) {
            Verify.Argument.IsNotNull(presetParameters, nameof(presetParameters));

            this.InitializeComponent();

            // Runs after InitializeComponent, so that every control it localizes already exists.
            this.Localize(LocalizationScope);
            // Set after InitializeComponent, so it replaces the designer's Segoe UI 9 pt font.
            this.Font = SystemFonts.MessageBoxFont;

            if (presetParameters is not null) {
                double etMaximum = 2000;
                double etMinimum = 0;
                // Replaces the designer range of 10..10000 with 0..2000. The designer value of 10
                // lies inside both ranges.
                _tbExposureTime.Minimum = Convert.ToDecimal(etMinimum);
                _tbExposureTime.Maximum = Convert.ToDecimal(etMaximum);
                // Each step moves the exposure by 100. For example, 0 goes to 100, then to 200, up
                // to 2000.
                _tbExposureTime.Step = 100;
            }
            if (presetParameters is not null) {
                float gainMaximum = 100f;
                float gainMinimum = 0f;
                // Replaces the designer range of 0..18 with step 1 by 0..100 with step 0.1.
                _tbGain.Minimum = Convert.ToDecimal(gainMinimum);
                _tbGain.Maximum = Convert.ToDecimal(gainMaximum);
                _tbGain.Step = 0.1M;
            }
        }
        /// <summary>
        /// Количество кадров, чтобы сработал кадр
        /// </summary>
        public int DuringFrames {
            // Casts the control's decimal value to int. The designer limits it to 0..60, so the
            // setter throws ArgumentOutOfRangeException for 61 or for -1.
            get => (int)_txtDuringFrames.Value;
            set => _txtDuringFrames.Value = value;
        }

        /// <summary>
        /// Признак использования детектора движения
        /// </summary>
        public bool UseMotionDetection {
            get => _chkUseMotionDetection.Checked;
            set => _chkUseMotionDetection.Checked = value;
        }

        /// <summary>
        /// Количество кадров задержки перед включением детектора движения
        /// </summary>
        public int MotionDetectionDelayFrames {
            // The range is 0..1000. As with DuringFrames, a value outside it throws on set.
            get => (int)_txtMotionDetectionDelayFrames.Value;
            set => _txtMotionDetectionDelayFrames.Value = value;
        }
        /// <summary>
        /// Время экспозиции
        /// </summary>
        public double ExposureTime {
            get => Convert.ToDouble(_tbExposureTime.Value);
            set {
                // Convert.ToDecimal throws OverflowException for NaN, for infinity and for values
                // beyond the decimal range.
                var newValue = Convert.ToDecimal(value);
                // Writes to the control only when the value differs, so setting the value it
                // already shows leaves the control untouched.
                if (newValue != _tbExposureTime.Value) {
                    _tbExposureTime.Value = newValue;
                }
            }
        }
        /// <summary>
        /// Усиление
        /// </summary>
        public double Gain {
            get => Convert.ToDouble(_tbGain.Value);
            set {
                var newValue = Convert.ToDecimal(value);
                if (newValue != _tbGain.Value) {
                    _tbGain.Value = newValue;
                }
            }
        }
        /// <summary>
        /// Параметры захвата кадра
        /// </summary>
        public PresetParameters Preset {
            // Each read builds a new object from the current control values, so later edits in the
            // dialog do not change an object that was returned earlier.
            get => new PresetParameters(
                DuringFrames,
                UseMotionDetection,
                MotionDetectionDelayFrames,
                ExposureTime,
                Gain);
            set {
                // Null is rejected before any control changes. After that, if a range check throws
                // partway, the fields copied before it keep their new values.
                Verify.Argument.IsNotNull(value, nameof(value));
                DuringFrames = value.DuringFrames;
                UseMotionDetection = value.UseMotionDetection;
                MotionDetectionDelayFrames = value.MotionDetectionDelayFrames;
                ExposureTime = value.ExposureTime;
                Gain = value.Gain;
            }
        }
        /// <summary>
        /// Вызывается при загрузке формы
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Runs after the base load and layout, so the opening size becomes the smallest size
            // allowed.
            this.MinimumSize = this.Size;
        }
        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            // Only the components container is disposed here. The base call disposes the child
            // controls.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this._footer = new System.Windows.Forms.Panel();
            this._panelControlLight = new System.Windows.Forms.Panel();
            this._btnCancel = new System.Windows.Forms.Button();
            this._btnOk = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._pnlParameters = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this._txtDuringFrames = new System.Windows.Forms.NumericUpDown();
            this._lblFrameCountWithoutPresets = new System.Windows.Forms.Label();
            this._txtMotionDetectionDelayFrames = new System.Windows.Forms.NumericUpDown();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this._tbGain = new Mallenom.Setup.Controls.TrackBarUpDownControl();
            this._lblGain = new System.Windows.Forms.Label();
            this._chkUseMotionDetection = new System.Windows.Forms.CheckBox();
            this._tbExposureTime = new Mallenom.Setup.Controls.TrackBarUpDownControl();
            this._lblExposureTime = new System.Windows.Forms.Label();
            this._footer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this._pnlParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._txtDuringFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMotionDetectionDelayFrames)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(187, 31);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(192, 18);
            label1.TabIndex = 7;
            label1.Text = "%MotionDetectionDelayFrames%";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _footer
            // 
            this._footer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._footer.BackColor = System.Drawing.SystemColors.Control;
            this._footer.Controls.Add(this._panelControlLight);
            this._footer.Controls.Add(this._btnCancel);
            this._footer.Controls.Add(this._btnOk);
            this._footer.Location = new System.Drawing.Point(0, 118);
            this._footer.Margin = new System.Windows.Forms.Padding(0);
            this._footer.Name = "_footer";
            this._footer.Size = new System.Drawing.Size(457, 40);
            this._footer.TabIndex = 0;
            // 
            // _panelControlLight
            // 
            this._panelControlLight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._panelControlLight.BackColor = System.Drawing.SystemColors.ControlLight;
            this._panelControlLight.Location = new System.Drawing.Point(0, 0);
            this._panelControlLight.Name = "_panelControlLight";
            this._panelControlLight.Size = new System.Drawing.Size(457, 1);
            this._panelControlLight.TabIndex = 0;
            // 
            // _btnCancel
            // 
            this._btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnCancel.Location = new System.Drawing.Point(375, 9);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(75, 23);
            this._btnCancel.TabIndex = 2;
            this._btnCancel.Text = "%Cancel%";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // _btnOk
            // 
            this._btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._btnOk.Location = new System.Drawing.Point(294, 9);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(75, 23);
            this._btnOk.TabIndex = 1;
            this._btnOk.Text = "%OK%";
            this._btnOk.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this._footer, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._pnlParameters, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(457, 158);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // _pnlParameters
            // 
            this._pnlParameters.Controls.Add(this.label2);
            this._pnlParameters.Controls.Add(this._txtDuringFrames);
            this._pnlParameters.Controls.Add(this._lblFrameCountWithoutPresets);
            this._pnlParameters.Controls.Add(this._txtMotionDetectionDelayFrames);
            this._pnlParameters.Controls.Add(label1);
            this._pnlParameters.Controls.Add(this._tbGain);
            this._pnlParameters.Controls.Add(this._lblGain);
            this._pnlParameters.Controls.Add(this._chkUseMotionDetection);
            this._pnlParameters.Controls.Add(this._tbExposureTime);
            this._pnlParameters.Controls.Add(this._lblExposureTime);
            this._pnlParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlParameters.Location = new System.Drawing.Point(0, 0);
            this._pnlParameters.Margin = new System.Windows.Forms.Padding(0);
            this._pnlParameters.Name = "_pnlParameters";
            this._pnlParameters.Size = new System.Drawing.Size(457, 118);
            this._pnlParameters.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(173, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 15);
            this.label2.TabIndex = 11;
            this.label2.Text = "%Frames%";
            // 
            // _txtDuringFrames
            // 
            this._txtDuringFrames.Location = new System.Drawing.Point(114, 5);
            this._txtDuringFrames.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this._txtDuringFrames.Name = "_txtDuringFrames";
            this._txtDuringFrames.Size = new System.Drawing.Size(53, 23);
            this._txtDuringFrames.TabIndex = 10;
            this._txtDuringFrames.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _lblFrameCountWithoutPresets
            // 
            this._lblFrameCountWithoutPresets.AutoSize = true;
            this._lblFrameCountWithoutPresets.Location = new System.Drawing.Point(7, 7);
            this._lblFrameCountWithoutPresets.Name = "_lblFrameCountWithoutPresets";
            this._lblFrameCountWithoutPresets.Size = new System.Drawing.Size(101, 15);
            this._lblFrameCountWithoutPresets.TabIndex = 9;
            this._lblFrameCountWithoutPresets.Text = "%DuringFrames%";
            // 
            // _txtMotionDetectionDelayFrames
            // 
            this._txtMotionDetectionDelayFrames.Location = new System.Drawing.Point(385, 30);
            this._txtMotionDetectionDelayFrames.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._txtMotionDetectionDelayFrames.Name = "_txtMotionDetectionDelayFrames";
            this._txtMotionDetectionDelayFrames.Size = new System.Drawing.Size(65, 23);
            this._txtMotionDetectionDelayFrames.TabIndex = 8;
            // 
            // _tbGain
            // 
            this._tbGain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._tbGain.BackColor = System.Drawing.SystemColors.Window;
            this._tbGain.Hexadecimal = false;
            this._tbGain.Location = new System.Drawing.Point(117, 88);
            this._tbGain.Maximum = new decimal(new int[] {
            18,
            0,
            0,
            0});
            this._tbGain.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._tbGain.Name = "_tbGain";
            this._tbGain.Size = new System.Drawing.Size(333, 23);
            this._tbGain.Step = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._tbGain.TabIndex = 5;
            this._tbGain.ThousandsSeparator = false;
            this._tbGain.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // _lblGain
            // 
            this._lblGain.AutoSize = true;
            this._lblGain.Location = new System.Drawing.Point(7, 92);
            this._lblGain.Name = "_lblGain";
            this._lblGain.Size = new System.Drawing.Size(51, 15);
            this._lblGain.TabIndex = 4;
            this._lblGain.Text = "%Gain%";
            // 
            // _chkUseMotionDetection
            // 
            this._chkUseMotionDetection.AutoSize = true;
            this._chkUseMotionDetection.Location = new System.Drawing.Point(10, 31);
            this._chkUseMotionDetection.Name = "_chkUseMotionDetection";
            this._chkUseMotionDetection.Size = new System.Drawing.Size(155, 19);
            this._chkUseMotionDetection.TabIndex = 3;
            this._chkUseMotionDetection.Text = "%UseMotionDetection%";
            this._chkUseMotionDetection.UseVisualStyleBackColor = true;
            // 
            // _tbExposureTime
            // 
            this._tbExposureTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._tbExposureTime.BackColor = System.Drawing.SystemColors.Window;
            this._tbExposureTime.Hexadecimal = false;
            this._tbExposureTime.Location = new System.Drawing.Point(117, 59);
            this._tbExposureTime.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._tbExposureTime.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._tbExposureTime.Name = "_tbExposureTime";
            this._tbExposureTime.Size = new System.Drawing.Size(333, 23);
            this._tbExposureTime.Step = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._tbExposureTime.TabIndex = 2;
            this._tbExposureTime.ThousandsSeparator = false;
            this._tbExposureTime.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // _lblExposureTime
            // 
            this._lblExposureTime.AutoSize = true;
            this._lblExposureTime.Location = new System.Drawing.Point(7, 62);
            this._lblExposureTime.Name = "_lblExposureTime";
            this._lblExposureTime.Size = new System.Drawing.Size(101, 15);
            this._lblExposureTime.TabIndex = 0;
            this._lblExposureTime.Text = "%ExposureTime%";
            // 
            // EditPresetForm
            // 
            this.AcceptButton = this._btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(457, 158);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPresetForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "%Title%";
            this._footer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this._pnlParameters.ResumeLayout(false);
            this._pnlParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._txtDuringFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._txtMotionDetectionDelayFrames)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel _footer;
        private System.Windows.Forms.Panel _panelControlLight;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel _pnlParameters;
        private System.Windows.Forms.Label _lblExposureTime;
        /// <summary>
        /// The constructor overrides the designer's Minimum, Maximum and Step on this control and
        /// on _tbGain.
        /// </summary>
        private Mallenom.Setup.Controls.TrackBarUpDownControl _tbExposureTime;
        private System.Windows.Forms.CheckBox _chkUseMotionDetection;
        private Mallenom.Setup.Controls.TrackBarUpDownControl _tbGain;
        private System.Windows.Forms.Label _lblGain;
        private System.Windows.Forms.NumericUpDown _txtMotionDetectionDelayFrames;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown _txtDuringFrames;
        private System.Windows.Forms.Label _lblFrameCountWithoutPresets;
    }
}
