using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mallenom;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;

namespace Recar2.Controls
{
    /// <summary>
    /// Represents control with configuration of maximum input image processing rate (frame rate).
    /// </summary>
    internal sealed class FrameRateControl : UserControl
    {
        #region constants

        /// <summary>
        /// The localization scope.
        /// </summary>
        private static readonly LocalizationScope LocalizationScope = new LocalizationScope("Recar2.Core.VideoChannelControl");

        /// <summary>
        /// The maximum configurable frame rate (FPS / line processing rate).
        /// </summary>
        private static readonly decimal DefaultMaxRate = 60m;

        /// <summary>
        /// The minimum configurable processing period.
        /// </summary>
        private static readonly decimal DefaultMinPeriod = 1m;

        /// <summary>
        /// The minimum configurable frame rate.
        /// </summary>
        private static readonly decimal MinRate = 0.01m;

        /// <summary>
        /// The maximum configurable processing period (seconds per frame).
        /// </summary>
        private static readonly decimal MaxPeriod = 9999m;

        /// <summary>
        /// The default frame processing rate.
        /// </summary>
        private static readonly decimal DefaultRate = 24m;

        /// <summary>
        /// The default frame processing period.
        /// </summary>
        private static readonly decimal DefaultPeriod = 50m;

        #endregion

        #region data

        /// <summary>
        /// The maximum configurable frame rate (FPS / line processing rate).
        /// </summary>
        private decimal _maxRate;

        /// <summary>
        /// The minimum configurable processing period.
        /// </summary> 
        private decimal _minPeriod;

        /// <summary>
        /// The current processing frame rate.
        /// </summary>
        private decimal _rate;

        /// <summary>
        /// The current processing period.
        /// </summary>
        private decimal _period;

        /// <summary>
        /// The designer components container.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The frame rate / period limit input.
        /// </summary>
        private NumericUpDown _numFpsLimit;

        /// <summary>
        /// The limit enable check box.
        /// </summary>
        private CheckBox _chkLimitFps;

        /// <summary>
        /// The seconds unit label.
        /// </summary>
        private Label _lblSeconds;

        #endregion

        #region events

        /// <summary>
        /// Occurs when a setting is modified.
        /// </summary>
        public event EventHandler? Modified;

        /// <summary>
        /// Called when a setting is modified.
        /// </summary>
        private void OnModified()
        {
            // Modified is raised both for a check state change and for a value change of the
            // numeric input.
            Modified?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the control state.
        /// </summary>
        public bool LimitEnabled { get => _chkLimitFps.Enabled; set => _chkLimitFps.Enabled = value; }

        /// <summary>
        /// Gets or sets the limit state.
        /// </summary>
        public bool LimitChecked { get => _chkLimitFps.Checked; set => _chkLimitFps.Checked = value; }

        /// <summary>
        /// Gets the limit mode.
        /// </summary>
        public FrameRateControlMode Mode { get; }

        /// <summary>
        /// Gets or sets the line processing rate limit.
        /// </summary>
        public decimal Rate
        {
            get
            {
                return _rate;
            }
            set
            {
                // Rate and period are stored as reciprocals of each other. Only the quantity shown
                // in the current Mode is clamped, and the other is then derived from the clamped
                // value so the two stay consistent.
                if (_rate != value)
                {
                    switch (Mode)
                    {
                        case FrameRateControlMode.Period:
                            // In Period mode a rate of 0.5 becomes a period of 2. That period is
                            // clamped to [_minPeriod, 9999] before the rate is recomputed from it.
                            // A value of zero throws DivideByZeroException here.
                            _period = ConvertRatio(value);
                            AdjustPeriod();
                            _rate = ConvertRatio(_period);
                            // Setting Value raises ValueChanged, which recomputes _rate and
                            // _period from the input and raises Modified.
                            _numFpsLimit.Value = _period;
                            break;

                        default:
                            _rate = value;
                            AdjustRate();
                            _period = ConvertRatio(_rate);
                            _numFpsLimit.Value = _rate;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the line processing duration limit.
        /// </summary>
        public decimal Period
        {
            get
            {
                return _period;
            }
            set
            {
                // The comparison is against the stored period, so a value that differs only before
                // clamping still triggers a write to the numeric input.
                if (_period != value)
                {
                    switch (Mode)
                    {
                        case FrameRateControlMode.Period:
                            _period = value;
                            AdjustPeriod();
                            _rate = ConvertRatio(_period); // Convert back from maybe adjusted value
                            _numFpsLimit.Value = _period;
                            break;

                        default:
                            // In Rate mode a period of 0.04 becomes a rate of 25, clamped to
                            // [0.01, _maxRate].
                            _rate = ConvertRatio(value);
                            AdjustRate();
                            _period = ConvertRatio(_rate); // Convert back from maybe adjusted value
                            _numFpsLimit.Value = _rate;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum configurable frame rate.
        /// </summary>
        public decimal MaxRate
        {
            get
            {
                return _maxRate;
            }
            set
            {
                if (_maxRate != value)
                {
                    switch (Mode)
                    {
                        case FrameRateControlMode.Period:
                            // In Period mode the minimum period never drops below 1 second. For
                            // example, a MaxRate of 60 gives max(1, 1/60) = 1, so the stored
                            // _maxRate becomes 1 rather than 60.
                            _minPeriod = Math.Max(DefaultMinPeriod, ConvertRatio(value));
                            _maxRate = ConvertRatio(_minPeriod);
                            break;

                        default:
                            _maxRate = value;
                            _minPeriod = ConvertRatio(_maxRate);
                            break;
                    }
                    // The new limits are applied right away, so the current value may be clamped
                    // and Modified raised.
                    SetupLimits();
                }
            }
        }
        #endregion

        #region construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameRateControl"/> class.
        /// </summary>
        /// <param name="mode">The limit mode.</param>
        public FrameRateControl(FrameRateControlMode mode)
        {
            InitializeComponent();
            this.Localize(LocalizationScope);
            Mode = mode;

            switch (Mode)
            {
                case FrameRateControlMode.Period:
                    _minPeriod = DefaultMinPeriod;
                    // In Period mode this gives min(60, 1/1) = 1.
                    _maxRate = Math.Min(DefaultMaxRate, ConvertRatio(_minPeriod));
                    _period = DefaultPeriod;
                    // The default period is 50, so the default rate is 0.02.
                    _rate = ConvertRatio(_period);
                    // Value is assigned after Minimum and Maximum, so that 50 lies within [1,
                    // 9999] when it is set. The designer's maximum of 60 would have already
                    // allowed it, but only by chance.
                    _numFpsLimit.Minimum = _minPeriod;
                    _numFpsLimit.Maximum = MaxPeriod;
                    _numFpsLimit.Value = _period;
                    break;

                default:
                    _maxRate = DefaultMaxRate;
                    // In Rate mode this gives max(1, 1/60) = 1 as the minimum period.
                    _minPeriod = Math.Max(DefaultMinPeriod, ConvertRatio(_maxRate));
                    _rate = DefaultRate;
                    _period = ConvertRatio(_rate);
                    // In this mode the input is limited to [0.01, 60] and starts at the default
                    // rate of 24.
                    _numFpsLimit.Minimum = MinRate;
                    _numFpsLimit.Maximum = _maxRate;
                    _numFpsLimit.Value = _rate;
                    break;
            }

            SetupCaptions();
        }
        #endregion

        #region implementation

        /// <summary>
        /// Converts the specified value from rate to period, and vice versa.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The resulting value.</returns>
        private static decimal ConvertRatio(decimal value)
        {
            // Applying this twice returns the original value, up to decimal rounding: for example
            // 1/24 = 0.041666… and back gives about 24. A value of zero throws
            // DivideByZeroException.
            return 1m / value;
        }

        /// <summary>
        /// Sets up the limit value ranges and values.
        /// </summary>
        private void SetupLimits()
        {
            switch (Mode)
            {
                case FrameRateControlMode.Period:
                    // The value is clamped and written before Minimum and Maximum change. If the
                    // range shrinks, NumericUpDown also clamps its current Value itself when the
                    // new bounds are assigned.
                    AdjustPeriod();
                    _numFpsLimit.Value = _period;
                    _numFpsLimit.Minimum = _minPeriod;
                    _numFpsLimit.Maximum = MaxPeriod;
                    break;

                default:
                    AdjustRate();
                    _numFpsLimit.Value = _rate;
                    _numFpsLimit.Minimum = MinRate;
                    _numFpsLimit.Maximum = _maxRate;
                    break;
            }
        }

        /// <summary>
        /// Adjusts period to limits.
        /// </summary>
        private void AdjustPeriod()
        {
            // The minimum bound is applied first and the maximum second, so if _minPeriod were
            // ever above 9999 the result would be 9999.
            _period = Math.Max(_minPeriod, _period);
            _period = Math.Min(_period, MaxPeriod);
        }

        /// <summary>
        /// Adjusts rate to limits.
        /// </summary>
        private void AdjustRate()
        {
            // The minimum bound is applied first and _maxRate second, so if _maxRate were ever
            // below 0.01 the result would be _maxRate.
            _rate = Math.Max(_rate, MinRate);
            _rate = Math.Min(_maxRate, _rate);
        }

        /// <summary>
        /// Setups control captions according to control mode.
        /// </summary>
        private void SetupCaptions()
        {
            switch (Mode)
            {
                case FrameRateControlMode.Period:
                    _chkLimitFps.Text = Locale.Current.GetString(LocalizationScope + "LimitPeriod", "LimitPeriod");
                    _lblSeconds.Visible = true;
                    break;

                default:
                    _chkLimitFps.Text = Locale.Current.GetString(LocalizationScope + "LimitFrameRate", "LimitFrameRate");
                    _lblSeconds.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Handles limit processing frame rate check state change.
        /// </summary>
        /// <param name="sender">Event initiator.</param>
        /// <param name="e">Event arguments.</param>
        private void OnLimitFpsCheckedChanged(object sender, EventArgs e)
        {
            // The input and the seconds label are usable only while the limit is checked. The
            // designer starts both disabled, matching the unchecked check box.
            _numFpsLimit.Enabled = _chkLimitFps.Checked;
            _lblSeconds.Enabled = _chkLimitFps.Checked;
            OnModified();
        }


        /// <summary>
        /// Handles frame processing limit value change.
        /// </summary>
        /// <param name="sender">Event initiator.</param>
        /// <param name="e">Event arguments.</param>
        private void OnFpsLimitValueChanged(object sender, EventArgs e)
        {
            switch (Mode)
            {
                case FrameRateControlMode.Period:
                    // The input already keeps its value within Minimum and Maximum, so only the
                    // reciprocal is derived here and no further clamping is done.
                    _period = _numFpsLimit.Value;
                    _rate = ConvertRatio(_period);
                    break;

                default:
                    _rate = _numFpsLimit.Value;
                    _period = ConvertRatio(_rate);
                    break;
            }
            OnModified();
        }

        /// <inheritdoc cref="Control.Dispose(bool)"/>
        protected override void Dispose(bool disposing)
        {
            // The child controls are disposed by the base class through the Controls collection.
            // The components container is disposed here only if it was ever created.
            if (disposing && components != null)
                components.Dispose(); 
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            _numFpsLimit = new NumericUpDown();
            _chkLimitFps = new CheckBox();
            _lblSeconds = new Label();
            ((ISupportInitialize)_numFpsLimit).BeginInit();
            SuspendLayout();
            // 
            // _numFpsLimit
            // 
            _numFpsLimit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _numFpsLimit.DecimalPlaces = 2;
            _numFpsLimit.Enabled = false;
            _numFpsLimit.Increment = 0.5m;
            _numFpsLimit.Location = new Point(157, 0);
            _numFpsLimit.Maximum = 60m;
            _numFpsLimit.Minimum = 0.01m;
            _numFpsLimit.Name = "_numFpsLimit";
            _numFpsLimit.Size = new Size(63, 20);
            _numFpsLimit.TabIndex = 1;
            _numFpsLimit.TextAlign = HorizontalAlignment.Right;
            _numFpsLimit.Value = 24m;
            _numFpsLimit.ValueChanged += OnFpsLimitValueChanged;
            // 
            // _chkLimitFps
            // 
            _chkLimitFps.AutoSize = true;
            _chkLimitFps.FlatStyle = FlatStyle.System;
            _chkLimitFps.Location = new Point(0, 1);
            _chkLimitFps.Name = "_chkLimitFps";
            _chkLimitFps.Size = new Size(121, 18);
            _chkLimitFps.TabIndex = 0;
            _chkLimitFps.Text = "%LimitFrameRate%";
            _chkLimitFps.UseVisualStyleBackColor = true;
            _chkLimitFps.CheckedChanged += OnLimitFpsCheckedChanged;
            // 
            // _lblSeconds
            // 
            _lblSeconds.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _lblSeconds.AutoSize = true;
            _lblSeconds.Enabled = false;
            _lblSeconds.Location = new Point(226, 2);
            _lblSeconds.Name = "_lblSeconds";
            _lblSeconds.Size = new Size(65, 13);
            _lblSeconds.TabIndex = 2;
            _lblSeconds.Text = "%Seconds%";
            // 
            // FrameRateControl
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(_lblSeconds);
            Controls.Add(_numFpsLimit);
            Controls.Add(_chkLimitFps);
            Name = "FrameRateControl";
            Size = new Size(294, 20);
            ((ISupportInitialize)_numFpsLimit).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
