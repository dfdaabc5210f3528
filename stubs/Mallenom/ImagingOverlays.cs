// Stand-in for the outside Mallenom framework: a FrameImage shows a widget tree over its frame.
using System;
using Mallenom.Widgets;

namespace Mallenom.Imaging
{
    public partial class FrameImage
    {
        private bool _fpsVisible;
        private Widget _widget;
        private WidgetHost _widgetHost;

        public event EventHandler FPSVisibleChanged;

        /// <summary>
        /// Whether the frame rate is shown: drawn in the top left corner, or, while widgets are
        /// shown, by the widget that follows <see cref="FPSVisibleChanged"/>.
        /// </summary>
        public bool FPSVisible
        {
            get => _fpsVisible;
            set
            {
                if (_fpsVisible == value) return;
                _fpsVisible = value;
                FPSVisibleChanged?.Invoke(this, EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>The widget painted over the frame, filling the control (null: none).</summary>
        public Widget Widget
        {
            get => _widget;
            set
            {
                _widgetHost?.Dispose();
                _widgetHost = null;
                _widget = value;
                if (value != null) _widgetHost = new WidgetHost(this, value);
                Invalidate();
            }
        }
    }
}
