// Stand-in for the outside Mallenom framework: the base of setup pages and the track bar with an
// up-down box they use, only the members Recar2 calls, written from its callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mallenom.Setup
{
    /// <summary>Tells that a value shown on a setup page was changed.</summary>
    public class ValueModifiedEventArg : EventArgs
    {
    }

    /// <summary>
    /// A setup page: Apply, UpdateControl, SetDefaults and the setup steps call the Internal...
    /// methods a page overrides; Modify marks the page changed and raises Modified.
    /// </summary>
    public class CommonSetupControl : UserControl, ISetupControl
    {
        public event EventHandler<ValueModifiedEventArg> Modified;

        /// <summary>Whether a value was changed since the page was shown or applied.</summary>
        public bool IsModified { get; private set; }

        public virtual bool SupportsSetDefaults => false;

        public void Modify()
        {
            IsModified = true;
            Modified?.Invoke(this, new ValueModifiedEventArg());
        }

        public bool Apply()
        {
            if (!InternalApply()) return false;
            IsModified = false;
            return true;
        }

        public void UpdateControl()
        {
            InternalUpdateControl();
            IsModified = false;
        }

        public void SetDefaults() => InternalSetDefaults();

        public void BeforeSetup() => InternalBeforeSetup();

        public void AfterSetup() => InternalAfterSetup();

        public void ControlShow() => InternalControlShow();

        public void ControlHide() => InternalControlHide();

        protected virtual bool InternalApply() => true;

        protected virtual void InternalUpdateControl()
        {
        }

        protected virtual void InternalSetDefaults()
        {
        }

        protected virtual void InternalBeforeSetup()
        {
        }

        protected virtual void InternalAfterSetup()
        {
        }

        protected virtual void InternalControlShow()
        {
        }

        protected virtual void InternalControlHide()
        {
        }
    }
}

namespace Mallenom.Setup.Controls
{
    /// <summary>A track bar and an up-down box showing one decimal value in [Minimum, Maximum], moved by Step.</summary>
    public class TrackBarUpDownControl : UserControl
    {
        private readonly TrackBar _trackBar = new TrackBar { TickStyle = TickStyle.None, Dock = DockStyle.Fill, AutoSize = false };
        private readonly NumericUpDown _upDown = new NumericUpDown { Dock = DockStyle.Right, Width = 80 };
        private decimal _step = 1;
        private bool _syncing;

        public TrackBarUpDownControl()
        {
            Controls.Add(_trackBar);
            Controls.Add(_upDown);
            _upDown.ValueChanged += (s, e) => Sync(fromUpDown: true);
            _trackBar.Scroll += (s, e) => Sync(fromUpDown: false);
        }

        public event EventHandler ValueChanged;

        public decimal Minimum
        {
            get => _upDown.Minimum;
            set
            {
                _upDown.Minimum = value;
                Sync(fromUpDown: true);
            }
        }

        public decimal Maximum
        {
            get => _upDown.Maximum;
            set
            {
                _upDown.Maximum = value;
                Sync(fromUpDown: true);
            }
        }

        public decimal Step
        {
            get => _step;
            set
            {
                if (value <= 0) throw new ArgumentOutOfRangeException(nameof(value));
                _step = value;
                _upDown.Increment = value;
                _upDown.DecimalPlaces = BitConverter.GetBytes(decimal.GetBits(value)[3])[2];
                Sync(fromUpDown: true);
            }
        }

        /// <summary>Out of range values throw, as with NumericUpDown.</summary>
        public decimal Value
        {
            get => _upDown.Value;
            set => _upDown.Value = value;
        }

        public bool Hexadecimal
        {
            get => _upDown.Hexadecimal;
            set => _upDown.Hexadecimal = value;
        }

        public bool ThousandsSeparator
        {
            get => _upDown.ThousandsSeparator;
            set => _upDown.ThousandsSeparator = value;
        }

        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                _upDown.BackColor = value;
            }
        }

        private void Sync(bool fromUpDown)
        {
            if (_syncing) return;
            _syncing = true;
            try
            {
                _trackBar.Minimum = 0;
                _trackBar.Maximum = (int) Math.Max(0, Math.Ceiling((Maximum - Minimum) / _step));
                if (fromUpDown)
                {
                    _trackBar.Value = (int) Math.Min(_trackBar.Maximum, Math.Round((Value - Minimum) / _step));
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    _upDown.Value = Math.Min(Maximum, Minimum + _trackBar.Value * _step);
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            finally { _syncing = false; }
        }
    }
}
