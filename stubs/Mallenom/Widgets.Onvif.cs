// Stand-in for the outside Mallenom framework: what the ONVIF camera views use of the widget layer
// (docking with margins, clicks and cursors, a scroll view, a stack panel, a widget that paints
// frames), shared references filled from a value source, and bitmaps as frames; only the members
// Recar2 calls, written from its callers. All painting is GDI+.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using Mallenom.Framework;

namespace Mallenom.Widgets
{
    public sealed partial class WidgetLayout
    {
        /// <summary>Space kept free around a docked widget.</summary>
        public Padding Margin { get; set; }
    }

    public partial class Widget
    {
        private readonly SynchronizationContext _createdOn = SynchronizationContext.Current;

        /// <summary>Raised when the widget (or a child that does not handle the mouse) is clicked.</summary>
        public event EventHandler Click;

        /// <summary>The cursor shown while the mouse is over the widget; null: the parent's.</summary>
        public Cursor Cursor { get; set; }

        /// <summary>Runs <paramref name="method"/> on the thread the widget tree is shown on.</summary>
        public void BeginInvoke(Delegate method)
        {
            var host = HostControl;
            if (host != null && host.IsHandleCreated && !host.IsDisposed)
            {
                try
                {
                    host.BeginInvoke(method);
                    return;
                }
                catch (InvalidOperationException)
                {
                }
            }
            if (_createdOn != null) _createdOn.Post(_ => method.DynamicInvoke(), null);
            else method.DynamicInvoke();
        }

        /// <summary>The bounds of a docked widget in a parent of size <paramref name="size"/>.</summary>
        internal static Rectangle DockedBounds(WidgetLayout layout, Rectangle bounds, Size size)
        {
            var m = layout.Margin;
            var area = new Rectangle(m.Left, m.Top, size.Width - m.Horizontal, size.Height - m.Vertical);
            switch (layout.Dock)
            {
                case DockStyle.Top: return new Rectangle(area.X, area.Y, area.Width, bounds.Height);
                case DockStyle.Bottom: return new Rectangle(area.X, area.Bottom - bounds.Height, area.Width, bounds.Height);
                case DockStyle.Left: return new Rectangle(area.X, area.Y, bounds.Width, area.Height);
                case DockStyle.Right: return new Rectangle(area.Right - bounds.Width, area.Y, bounds.Width, area.Height);
                default: return area;
            }
        }

        /// <summary>The innermost visible widget at <paramref name="point"/> (parent coordinates) that handles the mouse.</summary>
        internal Widget HitTest(Point point)
        {
            if (!_isVisible || !_bounds.Contains(point)) return null;
            var inner = new Point(point.X - _bounds.X, point.Y - _bounds.Y);
            if (HasChildren)
                for (var i = _children.Count - 1; i >= 0; i--)
                {
                    var hit = _children[i].HitTest(inner);
                    if (hit != null) return hit;
                }
            return HandlesMouseEvents ? this : null;
        }

        /// <summary>Raises Click on the widget at the point, or on the nearest parent that listens.</summary>
        internal void DispatchClick(Point point)
        {
            for (var w = HitTest(point); w != null; w = w.Parent)
                if (w.Click != null)
                {
                    w.Click(w, EventArgs.Empty);
                    return;
                }
        }

        internal Cursor CursorAt(Point point)
        {
            for (var w = HitTest(point); w != null; w = w.Parent)
                if (w.Cursor != null) return w.Cursor;
            return Cursors.Default;
        }
    }

    public enum ScrollBarVisibility
    {
        Auto,
        Hidden,
    }

    public enum MSVSScrollBarStyle
    {
        Dark,
        Light,
    }

    /// <summary>Position of a scroll view: Value runs from 0 to Maximum.</summary>
    public sealed class ScrollBar
    {
        public int SmallChange { get; set; } = 1;
        public int LargeChange { get; set; } = 10;
        public MSVSScrollBarStyle Style { get; set; }
        public int Maximum { get; internal set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Shows the top part of a taller content widget and scrolls it with the mouse wheel; the
    /// scroll thumb is painted in a strip on the right. Clicks and cursors of the widget tree it
    /// is shown in are handled here too.
    /// </summary>
    public class ScrollViewWidget : Widget
    {
        private const int StripWidth = 8;
        private Widget _content;
        private Control _hooked;

        public Color BackColor { get; set; } = SystemColors.Window;

        public ScrollBarVisibility HorizontalScrollbarVisibility { get; set; }

        public ScrollBar VerticalScrollbar { get; } = new ScrollBar();

        public Widget Content
        {
            get => _content;
            set
            {
                if (_content != null) Children.Remove(_content);
                _content = value;
                if (value != null) Children.Add(value);
            }
        }

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            Hook(HostControl);
            var bar = VerticalScrollbar;
            bar.Maximum = Math.Max(0, (_content?.Height ?? 0) - Height);
            bar.Value = Math.Max(0, Math.Min(bar.Value, bar.Maximum));
            if (_content != null)
                _content.Bounds = new Rectangle(0, -bar.Value, Width - (bar.Maximum > 0 ? StripWidth : 0), _content.Height);
            if (!(context is GdiPlusRenderContext gdi)) return;
            using (var brush = new SolidBrush(BackColor)) gdi.Graphics.FillRectangle(brush, clipRectangle);
            if (bar.Maximum > 0)
            {
                var thumb = Math.Max(20, Height * Height / _content.Height);
                var y = (Height - thumb) * bar.Value / bar.Maximum;
                var color = bar.Style == MSVSScrollBarStyle.Light ? Color.FromArgb(194, 195, 201) : Color.FromArgb(104, 104, 104);
                using (var brush = new SolidBrush(color))
                    gdi.Graphics.FillRectangle(brush, location.X + Width - StripWidth + 2, location.Y + y, StripWidth - 4, thumb);
            }
        }

        private void Hook(Control control)
        {
            if (control == null || ReferenceEquals(control, _hooked)) return;
            _hooked = control;
            control.MouseWheel += (s, e) =>
            {
                VerticalScrollbar.Value -= Math.Sign(e.Delta) * VerticalScrollbar.SmallChange * 3;
                Invalidate();
            };
            control.MouseClick += (s, e) => Root.DispatchClick(e.Location);
            control.MouseMove += (s, e) => control.Cursor = Root.CursorAt(e.Location);
        }

        private Widget Root
        {
            get
            {
                Widget w = this;
                while (w.Parent != null) w = w.Parent;
                return w;
            }
        }
    }

    /// <summary>Lays its children out one after another (top to bottom, or left to right).</summary>
    public class StackPanelWidget : Widget
    {
        public StackPanelWidget(WidgetFlags flags) : base(flags)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Vertical;

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Arrange();
        }

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle) => Arrange();

        private void Arrange()
        {
            var position = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible) continue;
                child.Bounds = Orientation == Orientation.Vertical
                    ? new Rectangle(0, position, Width, child.Height)
                    : new Rectangle(position, 0, child.Width, Height);
                position += Orientation == Orientation.Vertical ? child.Height : child.Width;
            }
        }
    }
}

namespace Mallenom.Widgets.Styles
{
    public static class WhiteThemeColors
    {
        public static Color BackgroundColor { get; } = Color.FromArgb(245, 245, 245);
    }
}

namespace Mallenom.Primitives
{
    /// <summary>A size in pixels.</summary>
    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static implicit operator Size(System.Drawing.Size size) => new Size(size.Width, size.Height);
    }
}

namespace Mallenom.Framework
{
    /// <summary>A value made when first referenced and freed when the last reference lets it go.</summary>
    public abstract class ThreadSafeValueSource<T>
    {
        private readonly object _sync = new object();
        private int _references;
        private T _value;

        protected abstract T Allocate();

        protected abstract void Free(T value);

        internal T AddReference()
        {
            lock (_sync)
            {
                if (_references++ == 0) _value = Allocate();
                return _value;
            }
        }

        internal void Release()
        {
            lock (_sync)
            {
                if (_references == 0 || --_references > 0) return;
                Free(_value);
                _value = default;
            }
        }
    }

    public sealed partial class Reference<T>
    {
        private ThreadSafeValueSource<T> _source;

        /// <summary>Refers to the value of <paramref name="source"/>, letting the previous source's value go.</summary>
        public void ReferenceValue(ThreadSafeValueSource<T> source)
        {
            Verify.Argument.IsNotNull(source, nameof(source));
            var previous = _source;
            _source = source;
            Assign(source.AddReference());
            previous?.Release();
        }
    }
}

namespace Mallenom.Imaging
{
    public sealed partial class ImageData : IDisposable
    {
        /// <summary>The pixels are managed memory; nothing to free.</summary>
        public void Dispose()
        {
        }
    }
}

namespace Mallenom.Imaging.GdiPlus
{
    public static class BitmapExtensions
    {
        /// <summary>The bitmap's pixels as a frame (a copy).</summary>
        public static ImageData Lock(this Bitmap bitmap, ImageLockMode mode)
        {
            Verify.Argument.IsNotNull(bitmap, nameof(bitmap));
            var data = new ImageData(bitmap.Width, bitmap.Height);
            if (bitmap.PixelFormat == PixelFormat.Format32bppArgb) data.CopyFrom(bitmap);
            else
                using (var argb = new Bitmap(bitmap)) data.CopyFrom(argb);
            return data;
        }
    }
}

namespace Mallenom.Imaging.Widgets
{
    using Mallenom.Widgets;

    /// <summary>Paints the newest frame it was given: fitted (or stretched), optionally a part of it only.</summary>
    public class ImageDataDisplayWidget : Widget
    {
        private readonly object _sync = new object();
        private Bitmap _bitmap;
        private Rectangle? _imageRenderBounds;

        public Color BackColor { get; set; } = Color.Black;

        public bool KeepAspectRatio { get; set; } = true;

        /// <summary>Whether scaling uses high quality interpolation.</summary>
        public bool Smooth { get; set; }

        /// <summary>The part of the image painted; null: all of it.</summary>
        public Rectangle? ImageRenderBounds
        {
            get => _imageRenderBounds;
            set
            {
                _imageRenderBounds = value;
                Invalidate();
            }
        }

        public Size ImageSize
        {
            get { lock (_sync) return _bitmap?.Size ?? Size.Empty; }
        }

        /// <summary>Takes a copy of the frame; may be called from any thread.</summary>
        public void UpdateImage(IReadOnlyReference<ImageData> image)
        {
            var data = image?.Value;
            if (data == null)
            {
                Clear();
                return;
            }
            lock (_sync)
            {
                if (_bitmap == null || _bitmap.Size != data.Size)
                {
                    _bitmap?.Dispose();
                    _bitmap = new Bitmap(data.Width, data.Height, PixelFormat.Format32bppArgb);
                }
                data.CopyTo(_bitmap);
            }
            BeginInvoke((MethodInvoker) Invalidate);
        }

        public void Clear()
        {
            lock (_sync)
            {
                _bitmap?.Dispose();
                _bitmap = null;
            }
            BeginInvoke((MethodInvoker) Invalidate);
        }

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            if (!(context is GdiPlusRenderContext gdi)) return;
            var g = gdi.Graphics;
            using (var brush = new SolidBrush(BackColor)) g.FillRectangle(brush, clipRectangle);
            lock (_sync)
            {
                if (_bitmap == null || Width <= 0 || Height <= 0) return;
                var source = _imageRenderBounds ?? new Rectangle(Point.Empty, _bitmap.Size);
                var target = new Rectangle(location, Size);
                if (KeepAspectRatio && source.Width > 0 && source.Height > 0)
                {
                    var scale = Math.Min((float) Width / source.Width, (float) Height / source.Height);
                    var size = new Size((int) (source.Width * scale), (int) (source.Height * scale));
                    target = new Rectangle(location.X + (Width - size.Width) / 2, location.Y + (Height - size.Height) / 2, size.Width, size.Height);
                }
                g.InterpolationMode = Smooth ? InterpolationMode.HighQualityBicubic : InterpolationMode.Bilinear;
                g.DrawImage(_bitmap, target, source, GraphicsUnit.Pixel);
            }
        }
    }
}
