using Mallenom.Widgets;

namespace Recar2.Controllers.Widgets
{
    // Overlay parts that have nothing to show in this program: the plate reader stand-in recognizes
    // no plate (no plate image, no decision), the test-pattern sources have no camera controls, and a
    // channel reads each frame as it arrives (no frame queue, no dropped frame). They keep their
    // place in the overlay layout and draw nothing.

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

    /// <summary>The motion the detector measured, over the video.</summary>
    internal sealed class MotionGraphWidget : Widget
    {
        public MotionGraphWidget() => HandlesMouseEvents = false;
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
