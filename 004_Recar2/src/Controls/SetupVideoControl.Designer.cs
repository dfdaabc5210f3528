namespace Recar2.Controls
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using Mallenom;
    using Mallenom.Localization;
    using Mallenom.Localization.WinForms;
    using Mallenom.Setup;

    internal class SetupVideoControl : CommonSetupControl
    {
        private readonly List<VideoChannelControl> _subControls;

        /// <summary>
        /// Представление управляемого окна настроек видеоканалов.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Called in Register method.")]
        public SetupVideoControl(
            Recar2.Core.Kernel kernel,
            Recar2.Core.UI.KernelUIConfiguration configuration,
            [CanBeNull]HelpProvider helpProvider)
        {
            Verify.Argument.IsNotNull(kernel, nameof(kernel));

            this.InitializeComponent();

            this.Text = "%Title%";
            this.Localize(LocalizationScope);

            if (helpProvider != null)
            {
                helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
                helpProvider.SetHelpKeyword(this, "settings.html");
                helpProvider.SetShowHelp(this, true);
            }

            _subControls = new List<VideoChannelControl>();

            int offset = 0;
            int ctrlWidth = _pnlCameras.ClientSize.Width;

            _pnlCameras.SuspendLayout();

            foreach (var sensor in kernel.VideoChannels)
            {
                VideoChannelControl control = new VideoChannelControl(sensor, configuration);
                control.Anchor |= AnchorStyles.Right;
                control.Location = new System.Drawing.Point(0, offset);
                control.Width = ctrlWidth;

                control.Modified += this.CameraControl_Modified;

                control.Visible = false;
                control.Parent = _pnlCameras;

                _subControls.Add(control);

                _cmbVideoChannels.Items.Add(sensor);
            }

            _pnlCameras.ResumeLayout();

            if (_cmbVideoChannels.Items.Count > 0)
            {
                _cmbVideoChannels.SelectedIndex = 0;
                _subControls[0].Visible = true;
            }
        }

        public override bool SupportsSetDefaults
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Применение настроек на сервере.
        /// </summary>
        /// <returns>
        /// True, если операция выполнена успешно,
        /// false в противном случае.
        /// </returns>
        protected override bool InternalApply()
        {
            if (_subControls == null)
                return true;

            foreach (VideoChannelControl control in _subControls)
            {
                if (control.IsModify)
                    control.Apply();
            }

            return true;
        }

        protected override void InternalSetDefaults()
        {
            foreach (VideoChannelControl control in _subControls)
            {
                if (control.SupportsSetDefaults)
                    control.SetDefaults();
            }
        }

        private void CameraControl_Modified(object sender, ValueModifiedEventArg args)
        {
            this.Modify();
        }

        private void _cmbVideoChannels_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            _pnlCameras.SuspendLayout();

            var selected = (Core.VideoChannel)_cmbVideoChannels.SelectedItem;
            foreach (VideoChannelControl control in _subControls)
            {
                if (selected == control.VideoChannel)
                {
                    control.Visible = true;
                    break;
                }
            }

            foreach (VideoChannelControl control in _subControls)
            {
                if (selected != control.VideoChannel)
                    control.Visible = false;
            }

            _pnlCameras.ResumeLayout();
        }

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this._cmbVideoChannels = new System.Windows.Forms.ComboBox();
            this._pnlCameras = new System.Windows.Forms.Panel();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(0, 13);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(89, 13);
            label1.TabIndex = 2;
            label1.Text = "%VideoChannel%";
            // 
            // _cmbVideoChannels
            // 
            this._cmbVideoChannels.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this._cmbVideoChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbVideoChannels.FormattingEnabled = true;
            this._cmbVideoChannels.Location = new System.Drawing.Point(109, 10);
            this._cmbVideoChannels.Name = "_cmbVideoChannels";
            this._cmbVideoChannels.Size = new System.Drawing.Size(309, 21);
            this._cmbVideoChannels.TabIndex = 0;
            this._cmbVideoChannels.SelectedIndexChanged += new System.EventHandler(this._cmbVideoChannels_SelectedIndexChanged);
            // 
            // _pnlCameras
            // 
            this._pnlCameras.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this._pnlCameras.AutoScroll = true;
            this._pnlCameras.Location = new System.Drawing.Point(3, 37);
            this._pnlCameras.Name = "_pnlCameras";
            this._pnlCameras.Size = new System.Drawing.Size(415, 418);
            this._pnlCameras.TabIndex = 0;
            // 
            // SetupVideoControl
            // 
            this.Controls.Add(this._cmbVideoChannels);
            this.Controls.Add(label1);
            this.Controls.Add(this._pnlCameras);
            this.Name = "SetupVideoControl";
            this.Size = new System.Drawing.Size(421, 458);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private static LocalizationScope LocalizationScope { get; } =
            new LocalizationScope("Recar2.Core.SetupVideoControl");

        private System.ComponentModel.IContainer components = null;
        private Panel _pnlCameras;
        private ComboBox _cmbVideoChannels;
    }
}
