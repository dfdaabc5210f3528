/*
 * Lines up three status widgets from left to right (recognition stage, frame queue and dropped
 * frames) with a DPI-scaled 5 px gap, and sizes itself to fit them. The widget starts hidden.
 * Channel assignment reaches each child that derives from VideoChannelWidgetBase through the base
 * class setter.
 */
using Mallenom.Framework;
using Mallenom.Widgets;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Controllers.Widgets
{
    /// <summary>
    ///     Video channel status widget.
    /// </summary>
    internal class VideoChannelStatusWidget : VideoChannelWidgetBase
    {
        public VideoChannelStatusWidget()
        {
            IsVisible = false;

            var dpiConv = DpiConverter.DefaultToCurrent;
            var spacing = dpiConv.RescaleX(5);

            var x = 0;
            var y = 0;
            var height = 0;

            // The recognition strip is anchored on all four sides, so it stretches with this
            // widget while the other two keep their place at the right edge.
            _recognitionStatus = new RecognitionStatusWidget
            {
                Location = new Point(x, y),
                Layout = new WidgetLayout {Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right}
            };
            x += _recognitionStatus.Width + spacing;
            height = Math.Max(height, _recognitionStatus.Height);

            _frameQueueStatus = new FrameQueueStatusWidget
            {
                Location = new Point(x, y),
                Layout = new WidgetLayout {Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right}
            };
            x += _frameQueueStatus.Width + spacing;
            height = Math.Max(height, _frameQueueStatus.Height);

            _droppedFramesStatus = new DroppedFramesStatusWidget
            {
                Location = new Point(x, y),
                Layout = new WidgetLayout {Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right}
            };
            x += _droppedFramesStatus.Width + spacing;
            height = Math.Max(height, _droppedFramesStatus.Height);

            // The gap after the last child is taken back off the width. The height is that of the
            // tallest child. At default DPI the width is 100 + 5 + the queue widget's width + 5 +
            // the dropped-frames widget's width.
            Size = new Size(x - spacing, height);

            Children.Add(_recognitionStatus);
            Children.Add(_frameQueueStatus);
            Children.Add(_droppedFramesStatus);

            HandlesMouseEvents = false;
        }

        #region State

        private readonly RecognitionStatusWidget _recognitionStatus;
        private readonly FrameQueueStatusWidget _frameQueueStatus;
        private readonly DroppedFramesStatusWidget _droppedFramesStatus;

        #endregion
    }
}
