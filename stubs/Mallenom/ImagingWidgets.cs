// Stand-in for the outside Mallenom framework: the frame rate counter and the widget that shows
// it, only the members Recar2 calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Widgets;

namespace Mallenom.Imaging
{
    /// <summary>Counts events (frames) and gives their rate over the last second.</summary>
    public sealed class FpsCounter : IDisposable
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private readonly Queue<long> _times = new Queue<long>();

        /// <summary>Events in the last second.</summary>
        public double Fps
        {
            get
            {
                lock (_times)
                {
                    Trim(_watch.ElapsedMilliseconds);
                    return _times.Count;
                }
            }
        }

        public void Increment()
        {
            lock (_times)
            {
                var now = _watch.ElapsedMilliseconds;
                _times.Enqueue(now);
                Trim(now);
            }
        }

        private void Trim(long now)
        {
            while (_times.Count > 0 && now - _times.Peek() >= 1000) _times.Dequeue();
        }

        public void Dispose()
        {
            lock (_times) _times.Clear();
        }
    }
}

namespace Mallenom.Imaging.Widgets
{
    /// <summary>Shows the rate of an <see cref="FpsCounter"/> as "12.0 fps" on a background box.</summary>
    public class FpsWidget : Widget
    {
        private Font _font;
        private Color _background = Color.FromArgb(128, 0, 0, 0);

        public FpsWidget()
        {
            Size = new Size(45, 20);
        }

        public FpsCounter FpsCounter { get; set; }

        public Font Font
        {
            get => _font ?? HostControl?.Font ?? SystemFonts.MessageBoxFont;
            set
            {
                _font = value;
                Invalidate();
            }
        }

        public Color Background
        {
            get => _background;
            set
            {
                _background = value;
                Invalidate();
            }
        }

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            var counter = FpsCounter;
            if (counter == null || !(context is GdiPlusRenderContext gdi)) return;
            var bounds = new Rectangle(location, Size);
            using (var brush = new SolidBrush(Background)) gdi.Graphics.FillRectangle(brush, bounds);
            TextRenderer.DrawText(gdi.Graphics, $"{counter.Fps:0} fps", Font, bounds, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
