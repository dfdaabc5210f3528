/*
 * Provides the setup page for one channel's recognition zone and plate width limits. The
 * constructor builds the source selector, the optional pause box, the number boxes and the
 * preview, then calls UpdateControl, which loads the zone from the convenient configuration and
 * the widths from the recognition configuration. Dragging on the preview and typing in the zone
 * boxes both go through SetArea, which keeps _area, the boxes and the drawing in step. Apply
 * checks the widths and only then writes both values back. When the page is disposed it restores
 * the pause state it found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Mallenom.IPL;
using Mallenom.Localization;
using Mallenom.Setup;
using Recar2.Core.Settings;
using static Mallenom.Verify;

namespace Recar2.Algorithms.UI
{
    /// <summary>Lets a setup page pause the channel's recognition while it is open.</summary>
    public interface IExternalProcessing
    {
        bool IsSuspendProcessing { get; set; }
    }

    /// <summary>The frame size of the channel's video.</summary>
    public interface IVideoResolutionInfo
    {
        int Width { get; }
        int Height { get; }
    }

    /// <summary>What the recognition zone and plate size page edits and previews.</summary>
    public sealed class ConvenientAlgorithmSetupContext
    {
        public ConvenientAlgorithmSetupContext(string channelName)
        {
            ChannelName = channelName;
        }

        public string ChannelName { get; }
        public ConvenientAlgorithmConfiguration Configuration { get; set; }
        public PlateRecognitionPhaseConfiguration RecogConfiguration { get; set; }
        public ConvenientSetupUIConfiguration UIConfiguration { get; set; }
        public bool IsAdvanced { get; set; }
        public PPAPhasesFactory PhasesFactory { get; set; }
        public IExternalProcessing ExternalProcessing { get; set; }
        public IVideoResolutionInfo VideoResolutionInfo { get; set; }
        public IReadOnlyList<IPreviewImageSourceFactory> ImageSourceFactories { get; set; }
    }

    /// <summary>
    /// The recognition zone and plate size page: the user drags the zone on the live picture and
    /// sets the smallest and largest plate width, drawn as sample plates in the zone.
    /// </summary>
    public class ConvenientAlgorithmSetupControl : UserControl, ISetupControl
    {
        /// <summary>
        /// This is the width-to-height ratio of the sample plates. A 520-pixel sample is drawn 112
        /// pixels high, and a 60-pixel one is drawn 13 pixels high.
        /// </summary>
        private const float PlateAspect = 520f / 112f;
        private static readonly LocalizationScope Scope = new LocalizationScope("Recar2.Algorithms.UI.ConvenientAlgorithmSetupControl");

        private readonly ConvenientAlgorithmSetupContext _context;
        private readonly ZonePreview _preview = new ZonePreview { Name = "preview" };
        /// <summary>
        /// Read once in the constructor, before the pause box can change it, so that Dispose can
        /// restore it.
        /// </summary>
        private readonly bool _suspendedBefore;
        private Rectangle _area;
        /// <summary>
        /// Holds the drag's start in frame pixels; null while no drag is under way.
        /// </summary>
        private Point? _dragStart;
        /// <summary>
        /// SetArea writes the zone boxes, and their ValueChanged handlers would call SetArea again
        /// with clamped values. This flag stops that loop, so _area keeps the rectangle exactly as
        /// it was set.
        /// </summary>
        private bool _showingArea;

        public ConvenientAlgorithmSetupControl(ConvenientAlgorithmSetupContext context)
        {
            Argument.IsNotNull(context, nameof(context));
            // Both configurations are required because UpdateControl reads them at the end of this
            // constructor. The other context members may be null.
            Argument.IsNotNull(context.Configuration, nameof(context));
            Argument.IsNotNull(context.RecogConfiguration, nameof(context));
            _context = context;

            Text = Locale.Current.GetString(Scope + "Title", "Recognition zone and plate size") + " " + context.ChannelName;
            Size = new Size(820, 460);

            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            top.Controls.Add(new Label { Text = Locale.Current.GetString(Scope + "Preview", "Preview"), AutoSize = true, Margin = new Padding(3, 7, 3, 0) });
            SourceBox = new ComboBox { Name = "sourceBox", DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
            // A null list of sources counts as empty: the selector then has no items and the
            // preview shows nothing.
            foreach (var factory in context.ImageSourceFactories ?? new IPreviewImageSourceFactory[0]) SourceBox.Items.Add(factory.Description);
            top.Controls.Add(SourceBox);
            // Without ExternalProcessing no pause box is made, and SuspendBox stays null.
            if (context.ExternalProcessing != null)
            {
                _suspendedBefore = context.ExternalProcessing.IsSuspendProcessing;
                SuspendBox = new CheckBox { Name = "suspendBox", AutoSize = true, Checked = _suspendedBefore, Margin = new Padding(12, 6, 3, 0),
                    Text = Locale.Current.GetString(Scope + "SuspendProcessing", "Pause recognition while setting up") };
                // A toggle pauses or resumes recognition at once, without waiting for Apply.
                SuspendBox.CheckedChanged += (s, e) => context.ExternalProcessing.IsSuspendProcessing = SuspendBox.Checked;
                top.Controls.Add(SuspendBox);
            }

            var side = new TableLayoutPanel { Dock = DockStyle.Right, Width = 260, ColumnCount = 2, Padding = new Padding(6) };
            MinWidthBox = AddNumber(side, "MinPlateWidth", "Smallest plate, px", "minWidthBox", 1, 4000);
            MaxWidthBox = AddNumber(side, "MaxPlateWidth", "Largest plate, px", "maxWidthBox", 1, 4000);
            // The frame size falls back to at least 1 when unknown, so the box maximums below are
            // always positive.
            int frameWidth = Math.Max(1, context.VideoResolutionInfo?.Width ?? 0), frameHeight = Math.Max(1, context.VideoResolutionInfo?.Height ?? 0);
            // Each zone box allows at least 10000. Example: a 1920-pixel-wide frame gives a 10000
            // limit, while a 12000-pixel frame gives 12000.
            AreaBoxes = new[]
            {
                AddNumber(side, "AreaLeft", "Zone left", "areaLeftBox", 0, Math.Max(frameWidth, 10000)),
                AddNumber(side, "AreaTop", "Zone top", "areaTopBox", 0, Math.Max(frameHeight, 10000)),
                AddNumber(side, "AreaWidth", "Zone width", "areaWidthBox", 0, Math.Max(frameWidth, 10000)),
                AddNumber(side, "AreaHeight", "Zone height", "areaHeightBox", 0, Math.Max(frameHeight, 10000)),
            };
            // The zone's numbers are for advanced users; everyone else drags the zone on the picture.
            foreach (var box in AreaBoxes)
            {
                // AddNumber stores the label in Tag, so the label hides together with its box.
                // Hidden boxes are still written by SetArea.
                box.Visible = ((Control) box.Tag).Visible = context.IsAdvanced;
                box.ValueChanged += (s, e) => { if (!_showingArea) SetArea(AreaFromBoxes()); };
            }
            var whole = new Button { Name = "wholeFrameButton", AutoSize = true, Text = Locale.Current.GetString(Scope + "WholeFrame", "Whole frame") };
            // The empty rectangle means the whole frame, both when painting and in the saved
            // configuration.
            whole.Click += (s, e) => SetArea(Rectangle.Empty);
            side.Controls.Add(whole);
            side.SetColumnSpan(whole, 2);
            MinWidthBox.ValueChanged += (s, e) => _preview.Invalidate();
            MaxWidthBox.ValueChanged += (s, e) => _preview.Invalidate();

            // Docked controls are laid out in reverse order of adding. The preview is added first
            // so it fills only the space left by the side panel and the top bar.
            Controls.Add(_preview);
            Controls.Add(side);
            Controls.Add(top);

            _preview.Paint += OnPreviewPaint;
            _preview.MouseDown += OnPreviewMouseDown;
            _preview.MouseMove += OnPreviewMouseMove;
            _preview.MouseUp += (s, e) => _dragStart = null;
            SourceBox.SelectedIndexChanged += (s, e) => ShowSource();
            // Choosing the first item raises SelectedIndexChanged, which shows that source at
            // once.
            if (SourceBox.Items.Count > 0) SourceBox.SelectedIndex = 0;

            // Runs last because it needs every box to exist.
            UpdateControl();
        }

        /// <summary>The zone as edited, in frame pixels; empty means the whole frame.</summary>
        public Rectangle EditedArea => _area;

        public bool SupportsSetDefaults => true;

        internal ZonePreview Preview => _preview;
        protected ComboBox SourceBox { get; }
        protected CheckBox SuspendBox { get; }
        protected NumericUpDown MinWidthBox { get; }
        protected NumericUpDown MaxWidthBox { get; }
        protected NumericUpDown[] AreaBoxes { get; }

        public void UpdateControl()
        {
            SetArea(_context.Configuration.CaptureArea);
            // The stored widths must lie within 1 to 4000, because setting NumericUpDown.Value
            // outside Minimum and Maximum throws.
            MinWidthBox.Value = _context.RecogConfiguration.MinPlateWidth;
            MaxWidthBox.Value = _context.RecogConfiguration.MaxPlateWidth;
        }

        public bool Apply()
        {
            // Equal widths are accepted. Only a smallest width above the largest is refused, and
            // then nothing is written.
            if (MinWidthBox.Value > MaxWidthBox.Value)
            {
                MessageBox.Show(this, Locale.Current.GetString(Scope + "PlateSizesSwapped", "The smallest plate is wider than the largest."), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // The widths and the zone are written only after the check passes, so Apply never
            // stores half of the edit.
            _context.RecogConfiguration.SetPlateWidths((int) MinWidthBox.Value, (int) MaxWidthBox.Value);
            _context.Configuration.CaptureArea = _area;
            return true;
        }

        public void SetDefaults()
        {
            // The defaults change only the page. The configurations stay unchanged until Apply.
            SetArea(Rectangle.Empty);
            MinWidthBox.Value = RecogStencilAlgParameters.Defaults.MinPlateWidth;
            MaxWidthBox.Value = RecogStencilAlgParameters.Defaults.MaxPlateWidth;
        }

        /// <summary>
        /// The label and the box fill the panel's two columns, so each pair takes one row.
        /// </summary>
        private NumericUpDown AddNumber(TableLayoutPanel panel, string labelId, string labelText, string name, int min, int max)
        {
            var label = new Label { Text = Locale.Current.GetString(Scope + labelId, labelText), AutoSize = true, Margin = new Padding(3, 6, 3, 0) };
            var box = new NumericUpDown { Name = name, Minimum = min, Maximum = max, Width = 70, Tag = label };
            panel.Controls.Add(label);
            panel.Controls.Add(box);
            return box;
        }

        /// <summary>
        /// The box order is left, top, width, height, the same order in which AreaBoxes was built.
        /// </summary>
        private Rectangle AreaFromBoxes() =>
            new Rectangle((int) AreaBoxes[0].Value, (int) AreaBoxes[1].Value, (int) AreaBoxes[2].Value, (int) AreaBoxes[3].Value);

        private void SetArea(Rectangle area)
        {
            _area = area;
            _showingArea = true;
            var values = new[] { area.X, area.Y, area.Width, area.Height };
            // Each value is clamped to its box's range, because NumericUpDown throws outside it. A
            // value above a box's maximum shows as the maximum while _area keeps the full value.
            for (var i = 0; i < 4; i++) AreaBoxes[i].Value = Math.Max(AreaBoxes[i].Minimum, Math.Min(AreaBoxes[i].Maximum, values[i]));
            _showingArea = false;
            _preview.Invalidate();
        }

        private void ShowSource()
        {
            // Each selection creates a new source from its factory.
            var source = _context.ImageSourceFactories[SourceBox.SelectedIndex].Create();
            // A still image source made without a picture keeps the frame the preview shows now.
            if (source is StillImagePreviewSource still && still.Matrix == null && _preview.LastFrame != null)
            {
                still.Matrix = _preview.LastFrame;
            }
            _preview.Show(source.Images);
        }

        private void OnPreviewMouseDown(object sender, MouseEventArgs e)
        {
            // A drag starts only with the left button and only once a frame is shown.
            if (e.Button != MouseButtons.Left || _preview.FrameSize.IsEmpty) return;
            _dragStart = _preview.ToFrame(e.Location);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStart is not Point start) return;
            var end = _preview.ToFrame(e.Location);
            // The corners are sorted so the drag may go any way. Example: a drag from (300,200) to
            // (100,50) gives X 100, Y 50, width 200, height 150. Every move replaces the whole
            // zone.
            SetArea(Rectangle.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y)));
        }

        private void OnPreviewPaint(object sender, PaintEventArgs e)
        {
            if (_preview.FrameSize.IsEmpty) return;
            // Without a UI configuration the page draws with a default one.
            var ui = _context.UIConfiguration ?? new ConvenientSetupUIConfiguration();
            var area = _area.IsEmpty ? new Rectangle(Point.Empty, _preview.FrameSize) : _area;
            var zone = _preview.ToClient(area);
            // Everything in the frame outside the zone is shaded, which leaves the zone at full
            // brightness.
            using (var outside = new Region(_preview.FrameBounds))
            using (var shade = new SolidBrush(Color.FromArgb(110, Color.Black)))
            {
                outside.Exclude(zone);
                e.Graphics.FillRegion(shade, outside);
            }
            using (var pen = new Pen(ui.AreaColor, 2))
                e.Graphics.DrawRectangle(pen, zone.X, zone.Y, zone.Width, zone.Height);
            // The zone is drawn either way; only the sample plates depend on this option.
            if (!ui.ShowPlateSamples) return;
            using (var pen = new Pen(ui.PlateColor, 1) { DashStyle = DashStyle.Dash })
            {
                // One sample is drawn for the smallest width and one for the largest, both centred
                // in the zone.
                foreach (var width in new[] { (int) MinWidthBox.Value, (int) MaxWidthBox.Value })
                {
                    var height = (int) Math.Round(width / PlateAspect);
                    // Example: zone 0,0,1920,1080 and width 300 give height round(64.6) = 65. The
                    // sample sits at X (1920-300)/2 = 810 and Y (1080-65)/2 = 507 by integer
                    // division.
                    var plate = _preview.ToClient(new Rectangle(area.X + (area.Width - width) / 2, area.Y + (area.Height - height) / 2, width, height));
                    e.Graphics.DrawRectangle(pen, plate.X, plate.Y, plate.Width, plate.Height);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Recognition runs again as it did before the page was opened.
            if (disposing && _context.ExternalProcessing != null)
            {
                _context.ExternalProcessing.IsSuspendProcessing = _suspendedBefore;
            }
            base.Dispose(disposing);
        }
    }
}
