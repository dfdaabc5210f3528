// Stand-in for the outside Mallenom framework: the video grid, only the members Recar2 calls,
// written from its callers. It lays out N x N slots (an ExtFrameImage each) under a tool bar that
// picks the grid size and starts or stops processing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Imaging;

namespace Mallenom.Video.Controls
{
    /// <summary>One cell of the grid and the control shown in it.</summary>
    public sealed class VideoGridSlot
    {
        public VideoGridSlot(int index, Control control)
        {
            Index = index;
            Control = control;
        }

        public int Index { get; }
        public Control Control { get; }
    }

    public sealed class VideoGridLayoutChangedEventArgs : EventArgs
    {
        public VideoGridLayoutChangedEventArgs(IReadOnlyList<VideoGridSlot> addedSlots, IReadOnlyList<VideoGridSlot> removedSlots)
        {
            AddedSlots = addedSlots;
            RemovedSlots = removedSlots;
        }

        public IReadOnlyList<VideoGridSlot> AddedSlots { get; }
        public IReadOnlyList<VideoGridSlot> RemovedSlots { get; }
    }

    public class VideoGridControl : Control
    {
        private const int Gap = 2;
        private readonly List<VideoGridSlot> _slots = new List<VideoGridSlot>();
        private readonly ToolStrip _toolStrip;
        private readonly ToolStripButton _processingButton;
        private VideoGridSlot _selectedSlot;
        private bool _isProcessing;

        public VideoGridControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.FromArgb(45, 45, 48);

            _toolStrip = new ToolStrip { Name = "videoGridToolStrip", Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            for (var size = 1; size <= 4; size++)
            {
                var gridSize = size;
                _toolStrip.Items.Add(new ToolStripButton($"{size}x{size}", null, (s, e) => GridSize = gridSize) { Name = $"grid{size}Button" });
            }
            _toolStrip.Items.Add(new ToolStripSeparator());
            _processingButton = new ToolStripButton(null, null, OnProcessingButtonClick) { Name = "processingButton" };
            _toolStrip.Items.Add(_processingButton);
            Controls.Add(_toolStrip);

            // The first slot is made here without raising VideoGridLayoutChanged: a derived class
            // takes the slots it starts with from Slots.
            AddSlot(0);
            _selectedSlot = _slots[0];
            UpdateProcessingButton();
        }

        public event EventHandler<VideoGridLayoutChangedEventArgs> VideoGridLayoutChanged;
        public event EventHandler ProcessingStartRequested;
        public event EventHandler ProcessingStopRequested;

        public IReadOnlyList<VideoGridSlot> Slots => _slots;

        public VideoGridSlot SelectedSlot
        {
            get => _selectedSlot;
            set
            {
                _selectedSlot = value;
                Invalidate();
            }
        }

        /// <summary>Rows and columns of the grid; setting it keeps the leading slots and adds or removes the rest.</summary>
        public int GridSize
        {
            get => (int) Math.Round(Math.Sqrt(_slots.Count));
            set
            {
                if (value < 1) throw new ArgumentOutOfRangeException(nameof(value));
                var count = value * value;
                if (count == _slots.Count) return;

                var removed = _slots.Skip(count).ToList();
                foreach (var slot in removed)
                {
                    _slots.Remove(slot);
                    Controls.Remove(slot.Control);
                }
                var added = new List<VideoGridSlot>();
                while (_slots.Count < count) added.Add(AddSlot(_slots.Count));
                if (!_slots.Contains(_selectedSlot)) _selectedSlot = _slots[0];

                OnVideoGridLayoutChanged(new VideoGridLayoutChangedEventArgs(added, removed));
                foreach (var slot in removed) slot.Control.Dispose();
            }
        }

        /// <summary>Whether processing runs; the tool bar button offers the opposite.</summary>
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                _isProcessing = value;
                UpdateProcessingButton();
            }
        }

        /// <summary>This grid has no recording controls; the flag is kept for the callers that hide them.</summary>
        public bool ShowRecordingControls { get; set; }

        protected virtual void OnVideoGridLayoutChanged(VideoGridLayoutChangedEventArgs e) => VideoGridLayoutChanged?.Invoke(this, e);

        protected virtual void OnProcessingStartRequested(EventArgs e) => ProcessingStartRequested?.Invoke(this, e);

        protected virtual void OnProcessingStopRequested(EventArgs e) => ProcessingStopRequested?.Invoke(this, e);

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutSlots();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_selectedSlot != null && _slots.Count > 1)
            {
                var bounds = _selectedSlot.Control.Bounds;
                bounds.Inflate(Gap - 1, Gap - 1);
                using (var pen = new Pen(SystemColors.Highlight, Gap))
                    e.Graphics.DrawRectangle(pen, bounds);
            }
        }

        private VideoGridSlot AddSlot(int index)
        {
            // A new slot shows the lowest channel number that no other slot shows yet.
            var control = new ExtFrameImage { ChannelId = Enumerable.Range(0, _slots.Count + 1).First(id => _slots.All(s => ((ExtFrameImage) s.Control).ChannelId != id)) };
            var slot = new VideoGridSlot(index, control);
            control.MouseDown += (s, e) => SelectedSlot = slot;
            _slots.Add(slot);
            Controls.Add(control);
            return slot;
        }

        private void LayoutSlots()
        {
            var size = GridSize;
            var top = _toolStrip.Height;
            var cellWidth = Math.Max(0, (ClientSize.Width - Gap) / size);
            var cellHeight = Math.Max(0, (ClientSize.Height - top - Gap) / size);
            foreach (var slot in _slots)
            {
                int row = slot.Index / size, column = slot.Index % size;
                slot.Control.SetBounds(Gap + column * cellWidth, top + Gap + row * cellHeight,
                    Math.Max(0, cellWidth - Gap), Math.Max(0, cellHeight - Gap));
            }
            Invalidate();
        }

        private void OnProcessingButtonClick(object sender, EventArgs e)
        {
            if (IsProcessing) OnProcessingStopRequested(EventArgs.Empty);
            else OnProcessingStartRequested(EventArgs.Empty);
        }

        private void UpdateProcessingButton()
        {
            _processingButton.Text = IsProcessing ? "Stop processing" : "Start processing";
            _processingButton.Checked = IsProcessing;
        }
    }
}
