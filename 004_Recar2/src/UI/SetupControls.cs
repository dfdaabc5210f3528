/*
 * Up-down and check-box controls tint their background with AltBackColor while the shown value
 * differs from a stored default, and extension methods load a RangeSetting's limits and default
 * into such an up-down box. The tint is recomputed both when the default is assigned and when the
 * value changes, so either one may be set first.
 */
using System;
using System.Drawing;
using Mallenom.Setup.Settings;

namespace Recar2.UI
{
    /// <summary>An up-down box that shows a value other than its default in AltBackColor.</summary>
    public class NumericUpDown : System.Windows.Forms.NumericUpDown
    {
        private decimal _defaultValue;

        public Color AltBackColor { get; set; } = Color.Bisque;

        public decimal DefaultValue
        {
            get => _defaultValue;
            set
            {
                _defaultValue = value;
                UpdateBackColor();
            }
        }

        /// <summary>Shows the default value, kept within Minimum..Maximum.</summary>
        public void SetDefault() => Value = Math.Max(Minimum, Math.Min(Maximum, DefaultValue));

        protected override void OnValueChanged(EventArgs e)
        {
            // Recolours before the base class raises ValueChanged, so handlers already see the new
            // tint.
            UpdateBackColor();
            base.OnValueChanged(e);
        }

        /// <summary>
        /// Color.Empty returns the control to its inherited colour. The comparison uses the raw
        /// default, so a default of 150 with a Maximum of 100 makes SetDefault show 100, and the
        /// box stays tinted.
        /// </summary>
        private void UpdateBackColor() => BackColor = Value != DefaultValue ? AltBackColor : Color.Empty;
    }

    /// <summary>A check box that shows a state other than its default in AltBackColor.</summary>
    public class CheckBox : System.Windows.Forms.CheckBox
    {
        private bool _defaultChecked;

        public Color AltBackColor { get; set; } = Color.Bisque;

        public bool DefaultChecked
        {
            get => _defaultChecked;
            set
            {
                _defaultChecked = value;
                UpdateBackColor();
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            UpdateBackColor();
            base.OnCheckedChanged(e);
        }

        /// <summary>
        /// Same rule as the up-down box: an unchecked default with a checked box is tinted, and
        /// Color.Empty restores the inherited colour.
        /// </summary>
        private void UpdateBackColor() => BackColor = Checked != DefaultChecked ? AltBackColor : Color.Empty;
    }

    public static class UIUtils
    {
        /// <summary>A track bar on a tab page takes the page's colour.</summary>
        public static Color TrackBarOnTabBackColor => SystemColors.Window;
    }
}

namespace Recar2
{
    /// <summary>Gives an up-down box a setting's limits and default.</summary>
    internal static class SettingControlExtensions
    {
        public static void SetupControl(this RangeSetting<int> setting, UI.NumericUpDown control) =>
            Setup(control, setting.Minimum, setting.Maximum, setting.Default);

        /// <summary>
        /// An explicit double-to-decimal cast throws OverflowException on NaN, on infinity and on
        /// magnitudes beyond decimal's range.
        /// </summary>
        public static void SetupControl(this RangeSetting<double> setting, UI.NumericUpDown control) =>
            Setup(control, (decimal) setting.Minimum, (decimal) setting.Maximum, (decimal) setting.Default);

        public static void SetupControlInMs(this RangeSetting<TimeSpan> setting, UI.NumericUpDown control) =>
            Setup(control, (decimal) setting.Minimum.TotalMilliseconds, (decimal) setting.Maximum.TotalMilliseconds, (decimal) setting.Default.TotalMilliseconds);

        /// <summary>
        /// Fractional seconds are kept, so a 250 ms default gives 0.25. How many digits are shown
        /// depends on the control's DecimalPlaces.
        /// </summary>
        public static void SetupControlInSec(this RangeSetting<TimeSpan> setting, UI.NumericUpDown control) =>
            Setup(control, (decimal) setting.Minimum.TotalSeconds, (decimal) setting.Maximum.TotalSeconds, (decimal) setting.Default.TotalSeconds);

        /// <summary>
        /// Minimum is set first. WinForms raises Maximum if Minimum exceeds it and clamps Value
        /// into the new range, but otherwise leaves Value alone, so the box shows the default only
        /// after SetDefault.
        /// </summary>
        private static void Setup(UI.NumericUpDown control, decimal minimum, decimal maximum, decimal defaultValue)
        {
            control.Minimum = minimum;
            control.Maximum = maximum;
            control.DefaultValue = defaultValue;
        }
    }
}
