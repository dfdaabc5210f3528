// Stand-in for the outside Mallenom framework: widgets, light-weight visual elements that a host
// control lays out (dock and anchors), paints with GDI+ and feeds with the mouse; only the members
// Recar2 calls, written from its callers.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mallenom
{
    /// <summary>Marks a value that may be null.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    public static class EventHandlerListExtensions
    {
        /// <summary>Calls the handlers stored under <paramref name="key"/>, if any.</summary>
        public static void Raise(this EventHandlerList events, object sender, object key, EventArgs e) =>
            (events[key] as EventHandler)?.Invoke(sender, e);
    }

    public static partial class Verify
    {
        /// <summary>Checks of an object's state.</summary>
        public static class State
        {
            public static void IsNotDisposed(object instance, bool isDisposed)
            {
                if (isDisposed) throw new ObjectDisposedException(instance?.GetType().Name);
            }
        }
    }
}

namespace Mallenom.Framework
{
    /// <summary>The screen resolution; 96 DPI is the default that sizes are written for.</summary>
    public sealed class Dpi
    {
        public Dpi(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }

        public static Dpi Default { get; } = new Dpi(96, 96);

        public static Dpi Current { get; } = ReadCurrent();

        private static Dpi ReadCurrent()
        {
            try
            {
                using (var g = Graphics.FromHwnd(IntPtr.Zero)) return new Dpi(g.DpiX, g.DpiY);
            }
            catch (Exception)
            {
                return Default;
            }
        }
    }

    /// <summary>Converts lengths from one resolution to another.</summary>
    public sealed class DpiConverter
    {
        public DpiConverter(Dpi from, Dpi to)
        {
            From = from;
            To = to;
        }

        public Dpi From { get; }
        public Dpi To { get; }

        public static DpiConverter DefaultToCurrent { get; } = new DpiConverter(Dpi.Default, Dpi.Current);

        public int RescaleX(int x) => (int) Math.Round(x * To.X / From.X);

        public int RescaleY(int y) => (int) Math.Round(y * To.Y / From.Y);
    }
}

namespace Mallenom.GdiPlus
{
    public static class SizeExtensions
    {
        public static Size Rescale(this Size size, Mallenom.Framework.DpiConverter converter) =>
            new Size(converter.RescaleX(size.Width), converter.RescaleY(size.Height));
    }
}

namespace Mallenom.Widgets
{
    [Flags]
    public enum WidgetFlags
    {
        None = 0,

        /// <summary>The widget tracks the mouse (IsMouseOver).</summary>
        StandardMouseHandling = 1
    }

    public enum WidgetRenderContextType
    {
        GdiPlus,
        OpenGL
    }

    /// <summary>Where a widget is drawn.</summary>
    public interface IWidgetRenderContext
    {
    }

    public sealed class GdiPlusRenderContext : IWidgetRenderContext
    {
        public GdiPlusRenderContext(Graphics graphics) => Graphics = graphics;

        public Graphics Graphics { get; }
    }

    /// <summary>How a widget follows its parent's size: docked, or anchored to some of its edges.</summary>
    public sealed partial class WidgetLayout
    {
        public DockStyle Dock { get; set; }
        public AnchorStyles Anchor { get; set; } = AnchorStyles.Top | AnchorStyles.Left;
    }

    /// <summary>The children of a widget, in drawing order (the last one on top).</summary>
    public sealed class WidgetCollection : Collection<Widget>
    {
        private readonly Widget _owner;

        internal WidgetCollection(Widget owner) => _owner = owner;

        protected override void InsertItem(int index, Widget item)
        {
            item.SetParent(_owner);
            base.InsertItem(index, item);
            if ((item.Layout?.Dock ?? DockStyle.None) != DockStyle.None) item.Bounds = Widget.DockedBounds(item.Layout, item.Bounds, _owner.Size);
            _owner.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            this[index].SetParent(null);
            base.RemoveItem(index);
            _owner.Invalidate();
        }
    }

    /// <summary>
    /// A rectangle in its parent's coordinates that paints itself and its children. A size change
    /// moves and stretches the children by their layout: Fill takes the whole area, an anchored
    /// edge keeps its distance to the parent's edge.
    /// </summary>
    public partial class Widget
    {
        private Widget _parent;
        private Rectangle _bounds;
        private bool _isVisible = true;
        private bool _isMouseOver;
        private WidgetCollection _children;
        private EventHandlerList _events;

        public Widget() : this(WidgetFlags.None)
        {
        }

        public Widget(WidgetFlags flags) => Flags = flags;

        public event EventHandler SizeChanged;
        public event EventHandler IsVisibleChanged;
        public event EventHandler IsMouseOverChanged;

        public WidgetFlags Flags { get; }

        public WidgetLayout Layout { get; set; }

        /// <summary>Whether the widget takes part in mouse hit tests (IsMouseOver).</summary>
        public bool HandlesMouseEvents { get; set; } = true;

        public WidgetCollection Children => _children ?? (_children = new WidgetCollection(this));

        public bool HasChildren => _children != null && _children.Count > 0;

        /// <summary>Setting it adds the widget to the new parent's children.</summary>
        public Widget Parent
        {
            get => _parent;
            set
            {
                if (ReferenceEquals(_parent, value)) return;
                _parent?.Children.Remove(this);
                value?.Children.Add(this);
            }
        }

        /// <summary>The control the widget tree is shown on, if any.</summary>
        public Control HostControl => _parent != null ? _parent.HostControl : Host?.Control;

        internal WidgetHost Host { get; set; }

        internal WidgetResources Resources { get; set; }

        protected EventHandlerList Events => _events ?? (_events = new EventHandlerList());

        public Rectangle Bounds
        {
            get => _bounds;
            set
            {
                var oldSize = _bounds.Size;
                if (_bounds == value) return;
                _bounds = value;
                if (oldSize != value.Size)
                {
                    LayoutChildren(oldSize, value.Size);
                    OnSizeChanged(EventArgs.Empty);
                }
                Invalidate();
            }
        }

        public Point Location
        {
            get => _bounds.Location;
            set => Bounds = new Rectangle(value, _bounds.Size);
        }

        public Size Size
        {
            get => _bounds.Size;
            set => Bounds = new Rectangle(_bounds.Location, value);
        }

        public int Width
        {
            get => _bounds.Width;
            set => Size = new Size(value, _bounds.Height);
        }

        public int Height
        {
            get => _bounds.Height;
            set => Size = new Size(_bounds.Width, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnIsVisibleChanged(EventArgs.Empty);
                (_parent ?? this).Invalidate();
            }
        }

        public bool IsMouseOver
        {
            get => _isMouseOver;
            internal set
            {
                if (_isMouseOver == value) return;
                _isMouseOver = value;
                OnIsMouseOverChanged(EventArgs.Empty);
            }
        }

        /// <summary>Asks the host control to paint again.</summary>
        public void Invalidate() => HostControl?.Invalidate();

        protected virtual void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
        }

        protected virtual void OnSizeChanged(EventArgs e) => SizeChanged?.Invoke(this, e);

        protected virtual void OnIsVisibleChanged(EventArgs e) => IsVisibleChanged?.Invoke(this, e);

        protected virtual void OnIsMouseOverChanged(EventArgs e) => IsMouseOverChanged?.Invoke(this, e);

        internal void SetParent(Widget parent)
        {
            _parent = parent;
        }

        /// <summary>Paints this visible widget at <paramref name="origin"/> plus its location, then its children.</summary>
        internal void Render(IWidgetRenderContext context, Point origin, Rectangle clip)
        {
            if (!_isVisible) return;
            var location = new Point(origin.X + _bounds.X, origin.Y + _bounds.Y);
            var area = Rectangle.Intersect(new Rectangle(location, _bounds.Size), clip);
            if (area.IsEmpty) return;
            var g = (context as GdiPlusRenderContext)?.Graphics;
            var state = g?.Save();
            g?.SetClip(area);
            if (context is Mallenom.OpenGL.OpenGLRenderContext gl && Resources != null)
                foreach (var resource in Resources.Resources) resource.Allocate(gl);
            OnRender(context, location, area);
            if (state != null) g.Restore(state);
            if (HasChildren)
                foreach (var child in _children) child.Render(context, location, area);
        }

        /// <summary>Updates IsMouseOver of this widget and its children for a point in the parent's coordinates (null: the mouse left).</summary>
        internal void UpdateMouse(Point? point)
        {
            var over = point.HasValue && _isVisible && HandlesMouseEvents && _bounds.Contains(point.Value);
            IsMouseOver = over;
            if (!HasChildren) return;
            var inner = over ? new Point(point.Value.X - _bounds.X, point.Value.Y - _bounds.Y) : (Point?) null;
            foreach (var child in _children) child.UpdateMouse(inner);
        }

        private void LayoutChildren(Size oldSize, Size newSize)
        {
            if (!HasChildren) return;
            int dx = newSize.Width - oldSize.Width, dy = newSize.Height - oldSize.Height;
            foreach (var child in _children)
            {
                var layout = child.Layout ?? new WidgetLayout();
                if (layout.Dock != DockStyle.None)
                {
                    child.Bounds = DockedBounds(layout, child._bounds, newSize);
                    continue;
                }
                var b = child._bounds;
                var anchor = layout.Anchor;
                if ((anchor & AnchorStyles.Right) != 0)
                {
                    if ((anchor & AnchorStyles.Left) != 0) b.Width += dx;
                    else b.X += dx;
                }
                if ((anchor & AnchorStyles.Bottom) != 0)
                {
                    if ((anchor & AnchorStyles.Top) != 0) b.Height += dy;
                    else b.Y += dy;
                }
                child.Bounds = b;
            }
        }
    }

    /// <summary>Shows a widget tree on a control: the root fills the client area and is painted after the control's own painting.</summary>
    public sealed class WidgetHost : IDisposable
    {
        private readonly Widget _root;

        public WidgetHost(Control control, Widget root)
        {
            Control = control ?? throw new ArgumentNullException(nameof(control));
            _root = root ?? throw new ArgumentNullException(nameof(root));
            _root.Host = this;
            _root.Bounds = new Rectangle(Point.Empty, control.ClientSize);
            control.Paint += OnPaint;
            control.Resize += OnResize;
            control.MouseMove += OnMouseMove;
            control.MouseLeave += OnMouseLeave;
            control.Invalidate();
        }

        public Control Control { get; }

        public WidgetRenderContextType RenderContextType { get; set; }

        public void Dispose()
        {
            Control.Paint -= OnPaint;
            Control.Resize -= OnResize;
            Control.MouseMove -= OnMouseMove;
            Control.MouseLeave -= OnMouseLeave;
            _root.Host = null;
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            var context = RenderContextType == WidgetRenderContextType.OpenGL
                ? (IWidgetRenderContext) new Mallenom.OpenGL.OpenGLRenderContext(e.Graphics)
                : new GdiPlusRenderContext(e.Graphics);
            _root.Render(context, Point.Empty, e.ClipRectangle);
        }

        private void OnResize(object sender, EventArgs e) => _root.Bounds = new Rectangle(Point.Empty, Control.ClientSize);

        private void OnMouseMove(object sender, MouseEventArgs e) => _root.UpdateMouse(e.Location);

        private void OnMouseLeave(object sender, EventArgs e) => _root.UpdateMouse(null);
    }

    /// <summary>A control that shows one widget tree.</summary>
    public class WidgetHostControl : Control
    {
        private WidgetHost _host;
        private Widget _widget;

        public WidgetHostControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public Widget Widget
        {
            get => _widget;
            set
            {
                _host?.Dispose();
                _host = null;
                _widget = value;
                if (value != null) _host = new WidgetHost(this, value) { RenderContextType = RenderContextType };
            }
        }

        public WidgetRenderContextType RenderContextType
        {
            get => _host?.RenderContextType ?? _renderContextType;
            set
            {
                _renderContextType = value;
                if (_host != null) _host.RenderContextType = value;
            }
        }

        private WidgetRenderContextType _renderContextType;

        protected override void Dispose(bool disposing)
        {
            if (disposing) _host?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Ties a widget to the resources of the render contexts it is drawn on.</summary>
    public sealed class WidgetResources
    {
        public WidgetResources(Widget widget, params Mallenom.OpenGL.OpenGLWidgetResourcesBase[] resources)
        {
            Widget = widget;
            Resources = resources;
            widget.Resources = this;
        }

        public Widget Widget { get; }

        public Mallenom.OpenGL.OpenGLWidgetResourcesBase[] Resources { get; }
    }
}
