/*
 * Edits the settings of a preset image source on a Windows Forms setup page: a list of exposure
 * presets and an automatic adjustment group (interval, frame count, active preset count and
 * brightness limits). The constructor copies the source's preset parameters into a BindingList of
 * wrappers shown in the list box, then loads the adjustment controls. Adding, editing and removing
 * presets change only that list and the controls, and each change calls Modify. InternalApply
 * reads everything back, checks the preset count and assigns a new parameters object to the image
 * source. Value-change handlers keep the active preset count within the list size and the lower
 * brightness limit below the upper one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mallenom;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using Mallenom.Setup;
using Mallenom.Video;
using static Mallenom.Verify;
using Recar2.Core;

namespace Recar2.Core.FramePresets.UI
{
    public class PresetsSetupControl<T> : CommonSetupControl where T : class, IImageSource
    {
        /// <summary>
        /// Serves as the prefix of every key looked up in GetLocalizedString, and is also passed to
        /// this.Localize at the end of the constructor.
        /// </summary>
        private static readonly LocalizationScope LocalizationScope =
            new LocalizationScope("Recar2.Core.FramePresets.UI.PresetsSetupControl");

        /// <summary>
        /// Working copy of the presets and the list box's DataSource, so adding or removing items
        /// refreshes the list. ImageSource.Parameters is reassigned only in InternalApply.
        /// </summary>
        private readonly BindingList<PresetController> _controllers;

        /// <summary>
        /// Wraps one Preset so the list box has an item to show. With no DisplayMember set, the
        /// list box displays each item through ToString.
        /// </summary>
        private sealed class PresetController
        {
            private Preset _preset;

            public PresetController(Preset preset)
            {
                Preset = preset;
            }

            public Preset Preset
            {
                get => _preset;
                set
                {
                    Argument.IsNotNull(value, nameof(value));
                    if (!ReferenceEquals(_preset, value))
                    {
                        _preset = value;
                    }
                }
            }

            /// <summary>
            /// Builds the list row text. For example, with motion detection off, ExposureTime 500
            /// and Gain 3, it appends the localized frame text, then " &lt;ExposureTime&gt; 500
            /// &lt;Mks&gt;." and " &lt;Gain&gt; 3.". The numbers are formatted in the current
            /// locale's culture.
            /// </summary>
            public override string ToString()
            {
                var result = new StringBuilder();

                result.Append(string.Format(GetLocalizedString("DuringFrames"), Preset.Parameters.DuringFrames));

                if (Preset.Parameters.UseMotionDetection)
                {
                    result.Append(string.Format(GetLocalizedString("MotionDetectionFormat"),
                        Preset.Parameters.MotionDetectionDelayFrames));
                }

                result.Append(" " + GetLocalizedString("ExposureTime") + ' ' +
                              Preset.Parameters.ExposureTime.ToString(Locale.Current.Culture) + ' ' +
                              GetLocalizedString("Mks") + '.');
                result.Append($" {GetLocalizedString("Gain")} {Preset.Parameters.Gain.ToString(Locale.Current.Culture)}.");

                return result.ToString();
            }
        }

        /// <summary>
        /// The lookup key joins the scope with stringId. The fallback is passed to the lookup
        /// unchanged.
        /// </summary>
        private static string GetLocalizedString(string stringId, string fallback = null)
        {
            return Locale.Current.GetString(LocalizationScope + stringId, fallback);
        }

        public PresetsSetupControl(PresetImageSource<T> imageSource)
        {
            Argument.IsNotNull(imageSource, nameof(imageSource));
            ImageSource = imageSource;

            // Must run before the list and the numeric boxes are touched, because it creates them.
            InitializeComponent();

            var presets = ImageSource.Parameters.PresetParametersList;
            Argument.IsNotNull(presets, nameof(presets));
            // Only manual mode needs between 1 and 20 presets. In auto adjustment mode the list is
            // accepted as it is.
            if (!imageSource.Parameters.IsAutoAdjustment)
            {
                Argument.IsTrue(presets.Count >= 1, nameof(presets.Count),
                    PresetImageSourceParameters.MinPresetCountErrorMessage);
                Argument.IsTrue(presets.Count <= 20, nameof(presets.Count),
                    PresetImageSourceParameters.MaxPresetCountErrorMessage);
            }

            // Built before ConfigurePresetsConfiguration on purpose: setting the active preset box
            // runs OnNumNumberOfPresetsValueChanged, which reads _controllers.Count.
            _controllers = new BindingList<PresetController>(
                presets.Select(x => new PresetController(new Preset(x))).ToList());
            _lstPresets.DataSource = _controllers;

            ConfigurePresetsConfiguration(ImageSource.Parameters);

            this.Localize(LocalizationScope);
        }

        [NotNull]
        private PresetImageSource<T> ImageSource { get; }

        public override bool SupportsSetDefaults => true;

        /// <summary>
        /// Replaces the working list with the default presets. UpdateButtonsStatus then brings the
        /// button states and the active preset count in line with the new list.
        /// </summary>
        protected override void InternalSetDefaults()
        {
            base.InternalSetDefaults();
            _controllers.Clear();

            foreach (var p in PresetImageSourceParameters.Defaults.PresetParametersList)
            {
                _controllers.Add(new PresetController(new Preset(p)));
            }

            UpdateButtonsStatus();
        }

        /// <summary>
        /// Refreshes the button states whenever the base class asks for the control to be updated.
        /// </summary>
        protected override void InternalUpdateControl()
        {
            base.InternalUpdateControl();
            UpdateButtonsStatus();
        }

        protected override bool InternalApply()
        {
            // Presets are stored in list order, so the order shown on screen is the order that
            // gets applied.
            var presets = Array.AsReadOnly(_controllers
                .Select(x => x.Preset.Parameters)
                .ToArray());
            bool isAutoAdjustment = _chkAutoAdjustment.Checked;
            // The box holds seconds, so a value of 30 becomes a 30-second TimeSpan.
            var autoAdjustmentInterval = TimeSpan.FromSeconds((double)_numAutoAdjustmentInterval.Value);
            // The designer ranges keep these casts in range: frames 1..1000 fit a ushort, active
            // presets 1..10 and brightness 0..255 fit a byte.
            var numberOfCheckFrames = (ushort)_numNumberOfFrames.Value;
            var numberOfPresets = (byte)_numNumberOfPresets.Value;
            var lowerLimitBrightness = (byte)_numLowerLimit.Value;
            var upperLimitBrightness = (byte)_numUpperLimit.Value;

            // Repeats the constructor's manual-mode bounds, so an invalid list throws here before
            // any parameters are replaced.
            if (!isAutoAdjustment)
            {
                Argument.IsTrue(presets.Count >= 1, nameof(presets.Count),
                    PresetImageSourceParameters.MinPresetCountErrorMessage);
                Argument.IsTrue(presets.Count <= 20, nameof(presets.Count),
                    PresetImageSourceParameters.MaxPresetCountErrorMessage);
            }

            ImageSource.Parameters = new PresetImageSourceParameters(presets, isAutoAdjustment, autoAdjustmentInterval,
                numberOfPresets, numberOfCheckFrames, lowerLimitBrightness, upperLimitBrightness);
            return base.InternalApply();
        }

        private void ConfigurePresetsConfiguration(PresetImageSourceParameters parameters)
        {
            // If the stored flag is true, this changes the box's state and raises CheckedChanged,
            // which runs OnChkAutoAdjustmentCheckedChanged.
            _chkAutoAdjustment.Checked = parameters.IsAutoAdjustment;

            // In manual mode the numeric boxes keep their designer values. Any stored value
            // outside a box's Minimum..Maximum makes its Value setter throw.
            if (parameters.IsAutoAdjustment)
            {
                _numAutoAdjustmentInterval.Value = (decimal)parameters.AutoAdjustmentInterval.TotalSeconds;
                _numNumberOfFrames.Value = parameters.NumberOfCheckFrames;
                _numNumberOfPresets.Value = parameters.NumberOfActivePresets;
                // Upper is set before lower. If lower were set first against the designer's upper
                // value of 10, a lower limit of 50 would briefly push upper to 51 through the
                // lower-limit handler.
                _numUpperLimit.Value = parameters.UpperLimitBrightness;
                _numLowerLimit.Value = parameters.LowerLimitBrightness;
            }

            SetEnableStatusControls(parameters.IsAutoAdjustment);
        }

        /// <summary>
        /// Enables or disables the whole adjustment group together. The checkbox itself stays
        /// enabled so the mode can always be switched back.
        /// </summary>
        private void SetEnableStatusControls(bool status)
        {
            _lblAutoAdjustmentIntervalText.Enabled = status;
            _numAutoAdjustmentInterval.Enabled = status;
            _lblAutoAdjustmentIntervalUnits.Enabled = status;
            _lblNumberOfFramesText.Enabled = status;
            _numNumberOfFrames.Enabled = status;
            _lblNumberOfPresetsUnits.Enabled = status;
            _lblNumberOfPresetsText.Enabled = status;
            _numNumberOfPresets.Enabled = status;
            _lblNumberOfFramesUnits.Enabled = status;
            _lblLowerLimitText.Enabled = status;
            _numLowerLimit.Enabled = status;
            _lblLowerLimitUnits.Enabled = status;
            _lblUpperLimitText.Enabled = status;
            _numUpperLimit.Enabled = status;
            _lblUpperLimitUnits.Enabled = status;
        }

        private void AddNewPreset()
        {
            // The form starts from default parameters. When the list is not empty it is preloaded
            // with the last preset's values, so a new preset starts as a copy of the last one.
            using (var form = new EditPresetForm(PresetParameters.Defaults))
            {
                var presetController = _controllers.LastOrDefault();
                if (presetController != null)
                {
                    form.Preset = presetController.Preset.Parameters;
                }

                // A cancelled dialog leaves the list and the modified state unchanged. The using
                // block disposes the form on either path.
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                _controllers.Add(new PresetController(new Preset(form.Preset)));
                UpdateButtonsStatus();
                Modify();
            }
        }

        private void EditSelectedPreset()
        {
            if (_lstPresets.SelectedItem != null)
            {
                var controller = (PresetController)_lstPresets.SelectedItem;
                using (var form = new EditPresetForm(controller.Preset.Parameters))
                {
                    form.Preset = controller.Preset.Parameters;
                    if (form.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // Replaces the parameters on the wrapper already held in _controllers, so
                    // InternalApply picks up the edit.
                    controller.Preset.Parameters = form.Preset;

                    // BindingList cannot see a change made inside an item, so ResetItem makes the
                    // list box redraw that row from ToString.
                    _controllers.ResetItem(_lstPresets.SelectedIndex);
                    UpdateButtonsStatus();
                    Modify();
                }
            }
        }

        private void RemoveSelectedPreset()
        {
            if (_lstPresets.SelectedItem == null)
            {
                return;
            }

            // Removal goes ahead only after the user answers Yes to a warning box.
            if (MessageBox.Show(this, GetLocalizedString("YouAreSure"), GetLocalizedString("MessageBoxCaption"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                _controllers.Remove((PresetController)_lstPresets.SelectedItem);
                UpdateButtonsStatus();
                Modify();
            }
        }

        /// <summary>
        /// Add is allowed only below 20 presets. Remove needs more than one preset and a selection,
        /// so the list cannot be emptied this way.
        /// </summary>
        private void UpdateButtonsStatus()
        {
            _cmdAdd.Enabled = _lstPresets.Items.Count < 20;
            _cmdEdit.Enabled = _lstPresets.SelectedItem != null;
            _cmdRemove.Enabled = _lstPresets.Items.Count > 1 && _lstPresets.SelectedItem != null;

            // Same clamp as OnNumNumberOfPresetsValueChanged. For example, with 2 presets and a
            // value of 5 the value becomes 2; with an empty list Max(0, 1) gives 1. Setting the
            // value runs that handler, which now passes its check and calls Modify.
            if (_numNumberOfPresets.Value > Math.Max(_controllers.Count, _numNumberOfPresets.Minimum))
            {
                _numNumberOfPresets.Value = Math.Max(_controllers.Count, _numNumberOfPresets.Minimum);
            }
        }

        private void OnListBoxPresetsKeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key takes the same confirmed path as the Remove link, and only while that
            // link is enabled.
            if (e.KeyCode == Keys.Delete && _cmdRemove.Enabled)
            {
                RemoveSelectedPreset();
            }
        }

        private void OnChkAutoAdjustmentCheckedChanged(object sender, EventArgs e)
        {
            SetEnableStatusControls(_chkAutoAdjustment.Checked);

            // Leaving auto adjustment mode cuts the list down to its first 20 presets. Removal
            // runs from the end so the lower indices stay valid; with 23 items it removes indices
            // 22, 21 and 20.
            if (!_chkAutoAdjustment.Checked && _lstPresets.Items.Count > 20)
            {
                for (var i = _lstPresets.Items.Count - 1; i >= 20; i--)
                {
                    _controllers.RemoveAt(i);
                }
                _controllers.ResetBindings();
            }

            UpdateButtonsStatus();

            Modify();
        }

        private void OnListBoxPresetsDoubleClick(object sender, EventArgs e)
        {
            EditSelectedPreset();
        }

        private void OnFrameCountWithoutPresetsValueChanged(object sender, EventArgs e)
        {
            Modify();
        }

        private void OnFrameCountWithoutPresetsValueScroll(object sender, ScrollEventArgs e)
        {
            Modify();
        }

        private void OnCmdAddLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AddNewPreset();
        }

        private void OnCmdEditLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditSelectedPreset();
        }

        private void OnCmdRemoveLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            RemoveSelectedPreset();
        }

        private void OnNumAutoAdjustmentIntervalValueChanged(object sender, EventArgs e)
        {
            Modify();
        }

        private void _numNumberOfFrames_ValueChanged(object sender, EventArgs e)
        {
            Modify();
        }

        private void OnNumNumberOfPresetsValueChanged(object sender, EventArgs e)
        {
            // The active preset count may not exceed the number of presets in the list, nor go
            // below the box's minimum of 1 when the list is empty. For example, with 3 presets and
            // a value of 5, the value is set to 3. That re-enters this handler, which then calls
            // Modify.
            if (_numNumberOfPresets.Value > Math.Max(_controllers.Count, _numNumberOfPresets.Minimum))
            {
                _numNumberOfPresets.Value = Math.Max(_controllers.Count, _numNumberOfPresets.Minimum);
            }
            else
                Modify();
        }

        private void OnNumLowerLimitValueChanged(object sender, EventArgs e)
        {
            // Keeps the lower limit strictly below the upper limit. For example, lower 10 and
            // upper 10 moves upper to 11. Setting upper raises its own ValueChanged, whose handler
            // calls Modify. At the upper limit's maximum the lower limit steps back below it.
            if (_numLowerLimit.Value >= _numUpperLimit.Value)
            {
                // Example: upper is 100 and lower is typed as 255. Lower is not below the maximum
                // of 255, so it becomes 254. That re-enters this handler, which now raises upper
                // to 255, and the upper handler calls Modify.
                if (_numLowerLimit.Value < _numUpperLimit.Maximum)
                    _numUpperLimit.Value = _numLowerLimit.Value + 1;
                else
                    _numLowerLimit.Value = _numUpperLimit.Maximum - 1;
            }
            else
                Modify();
        }

        private void OnNumUpperLimitValueChanged(object sender, EventArgs e)
        {
            // Mirror of the lower-limit rule. For example, upper 10 and lower 10 moves lower to 9.
            // The lower handler then runs and calls Modify. At the lower limit's minimum the upper
            // limit steps back above it.
            if (_numUpperLimit.Value <= _numLowerLimit.Value)
            {
                // Example: lower is 50 and upper is typed as 0. Upper is not above lower's minimum
                // of 0, so it becomes 1. That re-enters this handler, which then sets lower to 0,
                // and the lower handler calls Modify.
                if (_numUpperLimit.Value > _numLowerLimit.Minimum)
                    _numLowerLimit.Value = _numUpperLimit.Value - 1;
                else
                    _numUpperLimit.Value = _numLowerLimit.Minimum + 1;
            }
            else
                Modify();
        }


        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when disposing is true. The base
            // class disposes the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this._lstPresets = new System.Windows.Forms.ListBox();
            this._cmdAdd = new System.Windows.Forms.LinkLabel();
            this._cmdEdit = new System.Windows.Forms.LinkLabel();
            this._cmdRemove = new System.Windows.Forms.LinkLabel();
            this._chkAutoAdjustment = new System.Windows.Forms.CheckBox();
            this._lblAutoAdjustmentIntervalText = new System.Windows.Forms.Label();
            this._numAutoAdjustmentInterval = new System.Windows.Forms.NumericUpDown();
            this._lblAutoAdjustmentIntervalUnits = new System.Windows.Forms.Label();
            this._lblNumberOfFramesText = new System.Windows.Forms.Label();
            this._lblNumberOfFramesUnits = new System.Windows.Forms.Label();
            this._numNumberOfFrames = new System.Windows.Forms.NumericUpDown();
            this._lblLowerLimitText = new System.Windows.Forms.Label();
            this._lblLowerLimitUnits = new System.Windows.Forms.Label();
            this._numLowerLimit = new System.Windows.Forms.NumericUpDown();
            this._lblUpperLimitUnits = new System.Windows.Forms.Label();
            this._numUpperLimit = new System.Windows.Forms.NumericUpDown();
            this._lblUpperLimitText = new System.Windows.Forms.Label();
            this._gbAutoAdjustment = new System.Windows.Forms.GroupBox();
            this._lblNumberOfPresetsText = new System.Windows.Forms.Label();
            this._numNumberOfPresets = new System.Windows.Forms.NumericUpDown();
            this._lblNumberOfPresetsUnits = new System.Windows.Forms.Label();
            this._gbPresets = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this._numAutoAdjustmentInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numNumberOfFrames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numLowerLimit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numUpperLimit)).BeginInit();
            this._gbAutoAdjustment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numNumberOfPresets)).BeginInit();
            this._gbPresets.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lstPresets
            // 
            this._lstPresets.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._lstPresets.FormattingEnabled = true;
            this._lstPresets.IntegralHeight = false;
            this._lstPresets.ItemHeight = 15;
            this._lstPresets.Location = new System.Drawing.Point(6, 37);
            this._lstPresets.Name = "_lstPresets";
            this._lstPresets.Size = new System.Drawing.Size(442, 165);
            this._lstPresets.TabIndex = 4;
            this._lstPresets.DoubleClick += new System.EventHandler(this.OnListBoxPresetsDoubleClick);
            this._lstPresets.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnListBoxPresetsKeyDown);
            // 
            // _cmdAdd
            // 
            this._cmdAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this._cmdAdd.Location = new System.Drawing.Point(243, 19);
            this._cmdAdd.Name = "_cmdAdd";
            this._cmdAdd.Size = new System.Drawing.Size(70, 15);
            this._cmdAdd.TabIndex = 8;
            this._cmdAdd.TabStop = true;
            this._cmdAdd.Text = "%Add%";
            this._cmdAdd.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._cmdAdd.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCmdAddLinkClicked);
            // 
            // _cmdEdit
            // 
            this._cmdEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this._cmdEdit.Location = new System.Drawing.Point(312, 19);
            this._cmdEdit.Name = "_cmdEdit";
            this._cmdEdit.Size = new System.Drawing.Size(70, 15);
            this._cmdEdit.TabIndex = 9;
            this._cmdEdit.TabStop = true;
            this._cmdEdit.Text = "%Edit%";
            this._cmdEdit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._cmdEdit.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCmdEditLinkClicked);
            // 
            // _cmdRemove
            // 
            this._cmdRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this._cmdRemove.Location = new System.Drawing.Point(378, 19);
            this._cmdRemove.Name = "_cmdRemove";
            this._cmdRemove.Size = new System.Drawing.Size(70, 15);
            this._cmdRemove.TabIndex = 10;
            this._cmdRemove.TabStop = true;
            this._cmdRemove.Text = "%Remove%";
            this._cmdRemove.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._cmdRemove.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCmdRemoveLinkClicked);
            // 
            // _chkAutoAdjustment
            // 
            this._chkAutoAdjustment.AutoSize = true;
            this._chkAutoAdjustment.Location = new System.Drawing.Point(6, 22);
            this._chkAutoAdjustment.Name = "_chkAutoAdjustment";
            this._chkAutoAdjustment.Size = new System.Drawing.Size(134, 19);
            this._chkAutoAdjustment.TabIndex = 12;
            this._chkAutoAdjustment.Text = "%AutoAdjustment%";
            this._chkAutoAdjustment.UseVisualStyleBackColor = true;
            this._chkAutoAdjustment.CheckedChanged += new System.EventHandler(this.OnChkAutoAdjustmentCheckedChanged);
            // 
            // _lblAutoAdjustmentIntervalText
            // 
            this._lblAutoAdjustmentIntervalText.AutoSize = true;
            this._lblAutoAdjustmentIntervalText.Location = new System.Drawing.Point(26, 47);
            this._lblAutoAdjustmentIntervalText.Name = "_lblAutoAdjustmentIntervalText";
            this._lblAutoAdjustmentIntervalText.Size = new System.Drawing.Size(154, 15);
            this._lblAutoAdjustmentIntervalText.TabIndex = 13;
            this._lblAutoAdjustmentIntervalText.Text = "%AutoAdjustmentInterval%";
            // 
            // _numAutoAdjustmentInterval
            // 
            this._numAutoAdjustmentInterval.Location = new System.Drawing.Point(236, 45);
            this._numAutoAdjustmentInterval.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._numAutoAdjustmentInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numAutoAdjustmentInterval.Name = "_numAutoAdjustmentInterval";
            this._numAutoAdjustmentInterval.Size = new System.Drawing.Size(50, 23);
            this._numAutoAdjustmentInterval.TabIndex = 14;
            this._numAutoAdjustmentInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numAutoAdjustmentInterval.ValueChanged += new System.EventHandler(this.OnNumAutoAdjustmentIntervalValueChanged);
            // 
            // _lblAutoAdjustmentIntervalUnits
            // 
            this._lblAutoAdjustmentIntervalUnits.AutoSize = true;
            this._lblAutoAdjustmentIntervalUnits.Location = new System.Drawing.Point(293, 47);
            this._lblAutoAdjustmentIntervalUnits.Name = "_lblAutoAdjustmentIntervalUnits";
            this._lblAutoAdjustmentIntervalUnits.Size = new System.Drawing.Size(71, 15);
            this._lblAutoAdjustmentIntervalUnits.TabIndex = 15;
            this._lblAutoAdjustmentIntervalUnits.Text = "%Seconds%";
            // 
            // _lblNumberOfFramesText
            // 
            this._lblNumberOfFramesText.AutoSize = true;
            this._lblNumberOfFramesText.Location = new System.Drawing.Point(26, 76);
            this._lblNumberOfFramesText.Name = "_lblNumberOfFramesText";
            this._lblNumberOfFramesText.Size = new System.Drawing.Size(122, 15);
            this._lblNumberOfFramesText.TabIndex = 16;
            this._lblNumberOfFramesText.Text = "%NumberOfFrames%";
            // 
            // _lblNumberOfFramesUnits
            // 
            this._lblNumberOfFramesUnits.AutoSize = true;
            this._lblNumberOfFramesUnits.Location = new System.Drawing.Point(293, 76);
            this._lblNumberOfFramesUnits.Name = "_lblNumberOfFramesUnits";
            this._lblNumberOfFramesUnits.Size = new System.Drawing.Size(65, 15);
            this._lblNumberOfFramesUnits.TabIndex = 18;
            this._lblNumberOfFramesUnits.Text = "%Frames%";
            // 
            // _numNumberOfFrames
            // 
            this._numNumberOfFrames.Location = new System.Drawing.Point(236, 74);
            this._numNumberOfFrames.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._numNumberOfFrames.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numNumberOfFrames.Name = "_numNumberOfFrames";
            this._numNumberOfFrames.Size = new System.Drawing.Size(50, 23);
            this._numNumberOfFrames.TabIndex = 17;
            this._numNumberOfFrames.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numNumberOfFrames.ValueChanged += new System.EventHandler(this._numNumberOfFrames_ValueChanged);
            // 
            // _lblLowerLimitText
            // 
            this._lblLowerLimitText.AutoSize = true;
            this._lblLowerLimitText.Location = new System.Drawing.Point(26, 134);
            this._lblLowerLimitText.Name = "_lblLowerLimitText";
            this._lblLowerLimitText.Size = new System.Drawing.Size(86, 15);
            this._lblLowerLimitText.TabIndex = 19;
            this._lblLowerLimitText.Text = "%LowerLimit%";
            // 
            // _lblLowerLimitUnits
            // 
            this._lblLowerLimitUnits.AutoSize = true;
            this._lblLowerLimitUnits.Location = new System.Drawing.Point(293, 134);
            this._lblLowerLimitUnits.Name = "_lblLowerLimitUnits";
            this._lblLowerLimitUnits.Size = new System.Drawing.Size(76, 15);
            this._lblLowerLimitUnits.TabIndex = 21;
            this._lblLowerLimitUnits.Text = "%Anything%";
            // 
            // _numLowerLimit
            // 
            this._numLowerLimit.Location = new System.Drawing.Point(236, 132);
            this._numLowerLimit.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this._numLowerLimit.Name = "_numLowerLimit";
            this._numLowerLimit.Size = new System.Drawing.Size(50, 23);
            this._numLowerLimit.TabIndex = 20;
            this._numLowerLimit.ValueChanged += new System.EventHandler(this.OnNumLowerLimitValueChanged);
            // 
            // _lblUpperLimitUnits
            // 
            this._lblUpperLimitUnits.AutoSize = true;
            this._lblUpperLimitUnits.Location = new System.Drawing.Point(293, 163);
            this._lblUpperLimitUnits.Name = "_lblUpperLimitUnits";
            this._lblUpperLimitUnits.Size = new System.Drawing.Size(76, 15);
            this._lblUpperLimitUnits.TabIndex = 24;
            this._lblUpperLimitUnits.Text = "%Anything%";
            // 
            // _numUpperLimit
            // 
            this._numUpperLimit.Location = new System.Drawing.Point(236, 161);
            this._numUpperLimit.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this._numUpperLimit.Name = "_numUpperLimit";
            this._numUpperLimit.Size = new System.Drawing.Size(50, 23);
            this._numUpperLimit.TabIndex = 23;
            this._numUpperLimit.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._numUpperLimit.ValueChanged += new System.EventHandler(this.OnNumUpperLimitValueChanged);
            // 
            // _lblUpperLimitText
            // 
            this._lblUpperLimitText.AutoSize = true;
            this._lblUpperLimitText.Location = new System.Drawing.Point(26, 163);
            this._lblUpperLimitText.Name = "_lblUpperLimitText";
            this._lblUpperLimitText.Size = new System.Drawing.Size(86, 15);
            this._lblUpperLimitText.TabIndex = 22;
            this._lblUpperLimitText.Text = "%UpperLimit%";
            // 
            // _gbAutoAdjustment
            // 
            this._gbAutoAdjustment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._gbAutoAdjustment.Controls.Add(this._lblNumberOfPresetsText);
            this._gbAutoAdjustment.Controls.Add(this._numNumberOfPresets);
            this._gbAutoAdjustment.Controls.Add(this._lblNumberOfPresetsUnits);
            this._gbAutoAdjustment.Controls.Add(this._chkAutoAdjustment);
            this._gbAutoAdjustment.Controls.Add(this._lblUpperLimitUnits);
            this._gbAutoAdjustment.Controls.Add(this._lblAutoAdjustmentIntervalText);
            this._gbAutoAdjustment.Controls.Add(this._numUpperLimit);
            this._gbAutoAdjustment.Controls.Add(this._numAutoAdjustmentInterval);
            this._gbAutoAdjustment.Controls.Add(this._lblUpperLimitText);
            this._gbAutoAdjustment.Controls.Add(this._lblAutoAdjustmentIntervalUnits);
            this._gbAutoAdjustment.Controls.Add(this._lblLowerLimitUnits);
            this._gbAutoAdjustment.Controls.Add(this._lblNumberOfFramesText);
            this._gbAutoAdjustment.Controls.Add(this._numLowerLimit);
            this._gbAutoAdjustment.Controls.Add(this._numNumberOfFrames);
            this._gbAutoAdjustment.Controls.Add(this._lblLowerLimitText);
            this._gbAutoAdjustment.Controls.Add(this._lblNumberOfFramesUnits);
            this._gbAutoAdjustment.Location = new System.Drawing.Point(4, 3);
            this._gbAutoAdjustment.Name = "_gbAutoAdjustment";
            this._gbAutoAdjustment.Size = new System.Drawing.Size(454, 195);
            this._gbAutoAdjustment.TabIndex = 25;
            this._gbAutoAdjustment.TabStop = false;
            this._gbAutoAdjustment.Text = "%AutoAdjustmentTitle%";
            // 
            // _lblNumberOfPresetsText
            // 
            this._lblNumberOfPresetsText.AutoSize = true;
            this._lblNumberOfPresetsText.Location = new System.Drawing.Point(26, 105);
            this._lblNumberOfPresetsText.Name = "_lblNumberOfPresetsText";
            this._lblNumberOfPresetsText.Size = new System.Drawing.Size(121, 15);
            this._lblNumberOfPresetsText.TabIndex = 25;
            this._lblNumberOfPresetsText.Text = "%NumberOfPresets%";
            // 
            // _numNumberOfPresets
            // 
            this._numNumberOfPresets.Location = new System.Drawing.Point(236, 103);
            this._numNumberOfPresets.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._numNumberOfPresets.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numNumberOfPresets.Name = "_numNumberOfPresets";
            this._numNumberOfPresets.Size = new System.Drawing.Size(50, 23);
            this._numNumberOfPresets.TabIndex = 26;
            this._numNumberOfPresets.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numNumberOfPresets.ValueChanged += new System.EventHandler(this.OnNumNumberOfPresetsValueChanged);
            // 
            // _lblNumberOfPresetsUnits
            // 
            this._lblNumberOfPresetsUnits.AutoSize = true;
            this._lblNumberOfPresetsUnits.Location = new System.Drawing.Point(293, 105);
            this._lblNumberOfPresetsUnits.Name = "_lblNumberOfPresetsUnits";
            this._lblNumberOfPresetsUnits.Size = new System.Drawing.Size(91, 15);
            this._lblNumberOfPresetsUnits.TabIndex = 27;
            this._lblNumberOfPresetsUnits.Text = "%PresetsUnits%";
            // 
            // _gbPresets
            // 
            this._gbPresets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._gbPresets.Controls.Add(this._lstPresets);
            this._gbPresets.Controls.Add(this._cmdRemove);
            this._gbPresets.Controls.Add(this._cmdAdd);
            this._gbPresets.Controls.Add(this._cmdEdit);
            this._gbPresets.Location = new System.Drawing.Point(4, 204);
            this._gbPresets.Name = "_gbPresets";
            this._gbPresets.Size = new System.Drawing.Size(454, 208);
            this._gbPresets.TabIndex = 26;
            this._gbPresets.TabStop = false;
            this._gbPresets.Text = "%Presets%";
            // 
            // PresetsSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._gbPresets);
            this.Controls.Add(this._gbAutoAdjustment);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "PresetsSetupControl";
            this.Size = new System.Drawing.Size(461, 415);
            ((System.ComponentModel.ISupportInitialize)(this._numAutoAdjustmentInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numNumberOfFrames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numLowerLimit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numUpperLimit)).EndInit();
            this._gbAutoAdjustment.ResumeLayout(false);
            this._gbAutoAdjustment.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numNumberOfPresets)).EndInit();
            this._gbPresets.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Bound to _controllers. Double-clicking an item edits it, and the Delete key removes it.
        /// </summary>
        private System.Windows.Forms.ListBox _lstPresets;

        private System.Windows.Forms.LinkLabel _cmdAdd;

        private System.Windows.Forms.LinkLabel _cmdEdit;

        /// <summary>
        /// Its Enabled state also decides whether the Delete key in the list removes the selected
        /// preset.
        /// </summary>
        private System.Windows.Forms.LinkLabel _cmdRemove;
        private System.Windows.Forms.CheckBox _chkAutoAdjustment;
        private System.Windows.Forms.Label _lblAutoAdjustmentIntervalText;
        private System.Windows.Forms.NumericUpDown _numAutoAdjustmentInterval;
        private System.Windows.Forms.Label _lblAutoAdjustmentIntervalUnits;
        private System.Windows.Forms.Label _lblNumberOfFramesText;
        private System.Windows.Forms.Label _lblNumberOfFramesUnits;
        private System.Windows.Forms.NumericUpDown _numNumberOfFrames;
        private System.Windows.Forms.Label _lblLowerLimitText;
        private System.Windows.Forms.Label _lblLowerLimitUnits;
        /// <summary>
        /// Range 0..255. The handlers keep it strictly below _numUpperLimit.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _numLowerLimit;
        private System.Windows.Forms.Label _lblUpperLimitUnits;
        /// <summary>
        /// Range 0..255 with a designer value of 10. The handlers keep it strictly above
        /// _numLowerLimit.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _numUpperLimit;
        private System.Windows.Forms.Label _lblUpperLimitText;
        private System.Windows.Forms.GroupBox _gbAutoAdjustment;
        private System.Windows.Forms.GroupBox _gbPresets;
        private System.Windows.Forms.Label _lblNumberOfPresetsText;
        /// <summary>
        /// Range 1..10, further capped at the number of presets in the list.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _numNumberOfPresets;
        private System.Windows.Forms.Label _lblNumberOfPresetsUnits;

        #endregion

    }
}
