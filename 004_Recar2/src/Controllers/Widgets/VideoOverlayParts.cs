using System;
using System.Collections.Generic;
using System.Drawing;
using Mallenom.Widgets;
using Recar2.Core;

namespace Recar2.Controllers.Widgets
{
    // Overlay parts that have nothing to show in this program: the plate reader stand-in recognizes
    // no plate (no plate image, no decision), the test-pattern sources have no camera controls, and a
    // channel reads each frame as it arrives (no frame queue, no dropped frame). They keep their
    // place in the overlay layout and draw nothing. The motion graph shows the measured motion.

    /// <summary>The image of the last recognized plate.</summary>
    internal sealed class PlateImageWidget : Widget
    {
    }

    /// <summary>The reasons of the last decision.</summary>
    internal sealed class DecisionInfoWidget : Widget
    {
        public DecisionInfoWidget() => HandlesMouseEvents = false;
    }

    /// <summary>The controls of an IP camera (PTZ, zoom).</summary>
    internal sealed class InteractiveVideoSourceWidget : Widget
    {
    }

    /// <summary>
    /// The motion the detector measured, over the video: a strip along the bottom with a mark for
    /// each painted frame of the last ones, red where the channel's process unit saw motion.
    /// </summary>
    internal sealed class MotionGraphWidget : VideoChannelWidgetBase
    {
        private const int Samples = 100;
        private readonly Queue<bool> _history = new Queue<bool>();

        public MotionGraphWidget() => HandlesMouseEvents = false;

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            var processUnit = (VideoChannel as VideoChannel)?.ProcessUnit;
            if (processUnit == null || !processUnit.IsStarted || !(context is GdiPlusRenderContext gdi)) return;
            _history.Enqueue(processUnit.IsMotion);
            if (_history.Count > Samples) _history.Dequeue();

            var strip = new Rectangle(location.X, location.Y + Height - Height / 8, Width, Height / 8);
            using (var background = new SolidBrush(Color.FromArgb(96, 0, 0, 0)))
                gdi.Graphics.FillRectangle(background, strip);
            var i = Samples - _history.Count;
            foreach (var motion in _history)
            {
                if (motion)
                    gdi.Graphics.FillRectangle(Brushes.Red, strip.X + i * strip.Width / Samples, strip.Y + 2, Math.Max(1, strip.Width / Samples), strip.Height - 4);
                i++;
            }
        }
    }

    /// <summary>The number of frames waiting for processing.</summary>
    internal sealed class FrameQueueStatusWidget : VideoChannelWidgetBase
    {
    }

    /// <summary>The number of frames processing had to skip.</summary>
    internal sealed class DroppedFramesStatusWidget : VideoChannelWidgetBase
    {
    }
}
