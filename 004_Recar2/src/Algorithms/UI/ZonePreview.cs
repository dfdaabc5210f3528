using System;
using System.Drawing;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Video;

namespace Recar2.Algorithms.UI
{
    /// <summary>
    /// The live picture of a setup page: shows the frames of a stream and converts between frame
    /// pixels and control points; pages draw their marks in its Paint event.
    /// </summary>
    internal sealed class ZonePreview : FrameImage
    {
        private IDisposable _subscription;
        private volatile IReadOnlyReference<ImageData> _lastFrame;

        public ZonePreview()
        {
            Dock = System.Windows.Forms.DockStyle.Fill;
            FPSVisible = false;
        }

        /// <summary>The newest frame shown.</summary>
        public ImageData LastFrame => _lastFrame?.Value;

        public void Show(IImageSourceImages images)
        {
            _subscription?.Dispose();
            _subscription = null;
            UpdateImage(null);
            if (images != null) _subscription = images.Subscribe(OnFrame);
        }

        /// <summary>Where the frame is drawn (zoomed to fit and centred, as FrameImage draws it).</summary>
        public RectangleF FrameBounds
        {
            get
            {
                var frame = FrameSize;
                if (frame.IsEmpty) return RectangleF.Empty;
                var scale = Math.Min((float) ClientSize.Width / frame.Width, (float) ClientSize.Height / frame.Height);
                float w = (int) (frame.Width * scale), h = (int) (frame.Height * scale);
                return new RectangleF((int) ((ClientSize.Width - w) / 2), (int) ((ClientSize.Height - h) / 2), w, h);
            }
        }

        public RectangleF ToClient(Rectangle framePixels)
        {
            var b = FrameBounds;
            if (b.IsEmpty) return RectangleF.Empty;
            float sx = b.Width / FrameSize.Width, sy = b.Height / FrameSize.Height;
            return new RectangleF(b.X + framePixels.X * sx, b.Y + framePixels.Y * sy, framePixels.Width * sx, framePixels.Height * sy);
        }

        /// <summary>The frame pixel under a control point, clipped to the frame.</summary>
        public Point ToFrame(Point client)
        {
            var b = FrameBounds;
            if (b.IsEmpty) return Point.Empty;
            var x = (int) Math.Round((client.X - b.X) * FrameSize.Width / b.Width);
            var y = (int) Math.Round((client.Y - b.Y) * FrameSize.Height / b.Height);
            return new Point(Math.Max(0, Math.Min(FrameSize.Width, x)), Math.Max(0, Math.Min(FrameSize.Height, y)));
        }

        private void OnFrame(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            _lastFrame = frame;
            UpdateImage(frame);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription?.Dispose();
                _subscription = null;
            }
            base.Dispose(disposing);
        }
    }
}
