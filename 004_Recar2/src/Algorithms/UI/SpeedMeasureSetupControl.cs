/*
 * Provides the speed measuring setup for one stream: an on/off switch, the distance in metres, and
 * two frame rows, the entry and exit lines, placed by clicking or dragging on the preview. The
 * lines are kept in _entryLine and _exitLine. When the two are equal, GetLines substitutes rows at
 * a third and two thirds of the frame height, and painting, dragging and Apply all read the lines
 * through it. Apply refuses equal lines and otherwise writes all four values in one Set call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Localization;
using Mallenom.Setup;
using Mallenom.Video;
using static Mallenom.Verify;

namespace Recar2.Algorithms.UI
{
    /// <summary>
    /// The speed-measure area page: on the live picture the user puts the entry and the exit line
    /// (a click moves the nearer one) and gives their distance on the road.
    /// </summary>
    public class SpeedMeasureSetupControl : UserControl, ISetupControl
    {
        private static readonly LocalizationScope Scope = new LocalizationScope("Recar2.Algorithms.UI.SpeedMeasureSetupControl");

        private readonly SpeedControlConfiguration _parameters;
        private readonly ZonePreview _preview = new ZonePreview { Name = "preview" };
        /// <summary>
        /// Frame rows as set, possibly equal, which means unset. The values actually used come from
        /// GetLines.
        /// </summary>
        private int _entryLine;
        private int _exitLine;
        private bool _dragging;

        public SpeedMeasureSetupControl(IImageSourceImages images, SpeedControlConfiguration parameters)
        {
            Argument.IsNotNull(images, nameof(images));
            Argument.IsNotNull(parameters, nameof(parameters));
            _parameters = parameters;

            Text = Locale.Current.GetString(Scope + "Title", "Speed measure area");
            Size = new Size(720, 440);

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            EnabledBox = new CheckBox { Name = "enabledBox", AutoSize = true, Margin = new Padding(3, 6, 12, 0),
                Text = Locale.Current.GetString(Scope + "Enabled", "Measure speed") };
            top.Controls.Add(EnabledBox);
            top.Controls.Add(new Label { Text = Locale.Current.GetString(Scope + "Distance", "Distance between the lines, m"), AutoSize = true, Margin = new Padding(3, 7, 3, 0) });
            // The distance box allows 0.1 to 1000 m in half-metre steps.
            DistanceBox = new NumericUpDown { Name = "distanceBox", Minimum = 0.1m, Maximum = 1000, DecimalPlaces = 1, Increment = 0.5m, Width = 70 };
            top.Controls.Add(DistanceBox);
            top.Controls.Add(new Label { Text = Locale.Current.GetString(Scope + "Hint", "A click moves the nearer line."), AutoSize = true, Margin = new Padding(12, 7, 3, 0) });

            Controls.Add(_preview);
            Controls.Add(top);
            _preview.Paint += OnPreviewPaint;
            // A press moves the nearer line at once. Only the left button starts dragging; any
            // other button ends it.
            _preview.MouseDown += (s, e) => { _dragging = e.Button == MouseButtons.Left; MoveLine(e.Location); };
            _preview.MouseMove += (s, e) => MoveLine(e.Location);
            _preview.MouseUp += (s, e) => _dragging = false;
            _preview.Show(images);

            UpdateControl();
        }

        public bool SupportsSetDefaults => true;

        /// <summary>The edited entry and exit lines, in frame rows.</summary>
        public int EntryLine => _entryLine;
        public int ExitLine => _exitLine;

        internal ZonePreview Preview => _preview;
        protected CheckBox EnabledBox { get; }
        protected NumericUpDown DistanceBox { get; }

        public void UpdateControl()
        {
            EnabledBox.Checked = _parameters.Enabled;
            // The stored distance is clamped because NumericUpDown throws outside its range.
            // Example: a stored 0 shows as 0.1.
            DistanceBox.Value = Math.Max(DistanceBox.Minimum, Math.Min(DistanceBox.Maximum, (decimal) _parameters.DistanceMeters));
            SetLines(_parameters.EntryLine, _parameters.ExitLine);
        }

        public bool Apply()
        {
            var lines = GetLines();
            // Lines can still be equal here: with no frame shown both come back as stored, and a
            // one-row frame gives 0 and 0.
            if (lines.entry == lines.exit)
            {
                MessageBox.Show(this, Locale.Current.GetString(Scope + "LinesCoincide", "The entry and exit lines must differ."), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Lines that were unset are saved at the substituted thirds.
            _parameters.Set(EnabledBox.Checked, lines.entry, lines.exit, (double) DistanceBox.Value);
            return true;
        }

        public void SetDefaults()
        {
            EnabledBox.Checked = false;
            DistanceBox.Value = 10;
            // Equal rows mark the lines as unset, so the preview shows them at the thirds.
            SetLines(0, 0);
        }

        /// <summary>Puts the lines at these rows; two equal rows stand for "not set yet".</summary>
        public void SetLines(int entryLine, int exitLine)
        {
            _entryLine = entryLine;
            _exitLine = exitLine;
            _preview.Invalidate();
        }

        /// <summary>The lines; unset ones lie at a third and two thirds of the frame height.</summary>
        private (int entry, int exit) GetLines()
        {
            var height = _preview.FrameSize.Height;
            // Example: a 1080-row frame gives rows 360 and 720. Without a frame the stored rows
            // are returned as they are.
            return _entryLine == _exitLine && height > 0 ? (height / 3, height * 2 / 3) : (_entryLine, _exitLine);
        }

        private void MoveLine(Point location)
        {
            if (!_dragging || _preview.FrameSize.IsEmpty) return;
            // The row is capped at the last frame row.
            var row = Math.Min(_preview.FrameSize.Height - 1, _preview.ToFrame(location).Y);
            var (entry, exit) = GetLines();
            // Ties go to the entry line. Example: entry 360, exit 720, click at row 540 gives
            // distances of 180 and 180, so the entry line moves to 540. If the moved line lands on
            // the other's row, the pair counts as unset again and is shown at the thirds.
            if (Math.Abs(row - entry) <= Math.Abs(row - exit)) entry = row;
            else exit = row;
            SetLines(entry, exit);
        }

        private void OnPreviewPaint(object sender, PaintEventArgs e)
        {
            if (_preview.FrameSize.IsEmpty) return;
            var (entry, exit) = GetLines();
            var width = _preview.FrameSize.Width;
            // The band spans the rows between the lines whichever of them is higher.
            var band = _preview.ToClient(Rectangle.FromLTRB(0, Math.Min(entry, exit), width, Math.Max(entry, exit)));
            using (var fill = new SolidBrush(Color.FromArgb(60, Color.DeepSkyBlue)))
                e.Graphics.FillRectangle(fill, band);
            DrawLine(e.Graphics, entry, Color.Lime, Locale.Current.GetString(Scope + "EntryLine", "Entry"));
            DrawLine(e.Graphics, exit, Color.Red, Locale.Current.GetString(Scope + "ExitLine", "Exit"));
        }

        private void DrawLine(Graphics g, int row, Color color, string label)
        {
            // A zero-height rectangle maps the row to client coordinates; only its top edge and
            // horizontal extent are used.
            var line = _preview.ToClient(new Rectangle(0, row, _preview.FrameSize.Width, 0));
            using (var pen = new Pen(color, 2))
                g.DrawLine(pen, line.Left, line.Top, line.Right, line.Top);
            using (var brush = new SolidBrush(color))
                g.DrawString(label, Font, brush, line.Left + 4, line.Top - Font.Height - 1);
        }
    }
}
