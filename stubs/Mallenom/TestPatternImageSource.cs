// Plain stand-in for a camera (no camera or its driver is available here): an image source that
// produces a moving test pattern at a set frame rate, with its label in each frame.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Mallenom.Framework;
using Mallenom.Imaging;

namespace Mallenom.Video
{
    public sealed partial class TestPatternImageSource : IImageSource
    {
        private static readonly Color[] Bars =
            { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue, Color.Black };

        private readonly ImageDataAllocator _allocator;
        private readonly ImageSourceImages _images = new ImageSourceImages();
        private readonly Bitmap _canvas;
        private readonly Bitmap _labelImage;
                private readonly Timer _timer;
        private long _frameNumber;
        private int _busy;
        private bool _disposed;

        public TestPatternImageSource(ImageDataAllocator allocator, string label, int width, int height, double frameRate)
        {
            if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException(nameof(width), "The frame size must be positive.");
            if (frameRate <= 0) throw new ArgumentOutOfRangeException(nameof(frameRate), "The frame rate must be positive.");
            _allocator = allocator ?? throw new ArgumentNullException(nameof(allocator));
            _canvas = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            _labelImage = RenderLabel(label, Math.Max(8, height / 14));
            var period = (int) Math.Max(1, 1000 / frameRate);
            _timer = new Timer(_ => ProduceFrame(), null, 0, period);
            _frameRate = frameRate;
        }

        public IImageSourceImages Images => _images;

        private void ProduceFrame()
        {
            // A frame still being drawn when the timer fires again makes the source skip a frame.
            if (Interlocked.Exchange(ref _busy, 1) == 1) return;
            try
            {
                ImageData frame;
                lock (_canvas)
                {
                    if (_disposed) return;
                    Draw(_frameNumber++);
                    frame = _allocator.Allocate(_canvas.Width, _canvas.Height);
                    frame.CopyFrom(_canvas);
                }
                _images.Publish(new Reference<ImageData>(frame), null);
            }
            finally { Volatile.Write(ref _busy, 0); }
        }

        private void Draw(long n)
        {
            int w = _canvas.Width, h = _canvas.Height;
            using (var g = Graphics.FromImage(_canvas))
            {
                for (var i = 0; i < Bars.Length; i++)
                    using (var brush = new SolidBrush(Bars[i]))
                        g.FillRectangle(brush, i * w / Bars.Length, 0, w / Bars.Length + 1, h);

                // A box sweeps from left to right and back, so the picture visibly moves.
                var box = h / 4;
                var travel = Math.Max(1, w - box);
                var x = (int) (n * 8 % (2 * travel));
                if (x > travel) x = 2 * travel - x;
                g.FillRectangle(Brushes.DarkSlateGray, x, h / 2 - box / 2, box, box);

                // The label and a bar that fills once a second, over a black strip at the bottom.
                var strip = _labelImage.Height + 8;
                g.FillRectangle(Brushes.Black, 0, h - strip, w, strip);
                g.DrawImageUnscaled(_labelImage, 4, h - strip + 4);
                g.FillRectangle(Brushes.Orange, _labelImage.Width + 12, h - strip / 2 - 2, DateTime.Now.Millisecond * (w - _labelImage.Width - 16) / 1000, 4);
            }
        }

        // Text is drawn once, on the thread that makes the source: libgdiplus does not draw text
        // on several threads at once.
        private static Bitmap RenderLabel(string label, int pixelHeight)
        {
            using (var font = new Font(FontFamily.GenericSansSerif, pixelHeight, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var one = new Bitmap(1, 1))
            using (var measure = Graphics.FromImage(one))
            {
                var size = measure.MeasureString(label ?? "", font).ToSize();
                var image = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height), PixelFormat.Format32bppArgb);
                using (var g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Black);
                    g.DrawString(label ?? "", font, Brushes.White, 0, 0);
                }
                return image;
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            lock (_canvas)
            {
                _disposed = true;
                _canvas.Dispose();
                _labelImage.Dispose();
            }
        }
    }
}
