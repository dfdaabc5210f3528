// Stand-in for the outside Mallenom framework: frames and the controls that paint them with GDI+,
// only the members Recar2 calls, written from its callers.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Mallenom.Framework;

namespace Mallenom.Imaging
{
    /// <summary>The pixels of one frame, 32 bits per pixel (ARGB), rows one after another.</summary>
    public sealed partial class ImageData
    {
        public ImageData(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }
        public int[] Pixels { get; }
        public Size Size => new Size(Width, Height);

        /// <summary>Copies the pixels of a 32 bpp bitmap of the same size into this frame.</summary>
        public void CopyFrom(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (var y = 0; y < Height; y++) Marshal.Copy(data.Scan0 + y * data.Stride, Pixels, y * Width, Width);
            }
            finally { bitmap.UnlockBits(data); }
        }

        /// <summary>Copies this frame into a 32 bpp bitmap of the same size.</summary>
        public void CopyTo(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (var y = 0; y < Height; y++) Marshal.Copy(Pixels, y * Width, data.Scan0 + y * data.Stride, Width);
            }
            finally { bitmap.UnlockBits(data); }
        }
    }

    /// <summary>Allocates frames and counts what it handed out.</summary>
    public sealed class ImageDataAllocator : IDisposable
    {
        private long _allocated;

        public long AllocatedCount => _allocated;

        public bool IsDisposed { get; private set; }

        public ImageData Allocate(int width, int height)
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(ImageDataAllocator));
            System.Threading.Interlocked.Increment(ref _allocated);
            return new ImageData(width, height);
        }

        public void Dispose() => IsDisposed = true;
    }

    /// <summary>Shows the newest frame it was given, zoomed to fit and centred, optionally with its frame rate.</summary>
    public partial class FrameImage : Control
    {
        private readonly object _sync = new object();
        private readonly Stopwatch _fpsWatch = Stopwatch.StartNew();
        private IReadOnlyReference<ImageData> _pending;
        private Bitmap _bitmap;
        private int _framesInSecond;
        private double _fps;
        private bool _invalidatePosted;

        public FrameImage()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        public int MarkerSize { get; set; }

        /// <summary>Size of the newest frame; empty until one arrives.</summary>
        public Size FrameSize { get; private set; }

        /// <summary>Number of frames received.</summary>
        public long FrameCount { get; private set; }

        /// <summary>Takes a new frame; may be called from any thread. Null clears the image.</summary>
        public void UpdateImage(IReadOnlyReference<ImageData> frame)
        {
            lock (_sync)
            {
                _pending = frame;
                if (frame != null)
                {
                    FrameSize = frame.Value.Size;
                    FrameCount++;
                    _framesInSecond++;
                    if (_fpsWatch.ElapsedMilliseconds >= 1000)
                    {
                        _fps = _framesInSecond * 1000.0 / _fpsWatch.ElapsedMilliseconds;
                        _framesInSecond = 0;
                        _fpsWatch.Restart();
                    }
                }
                else
                {
                    FrameSize = Size.Empty;
                    _bitmap?.Dispose();
                    _bitmap = null;
                }
                if (_invalidatePosted || !IsHandleCreated || IsDisposed) return;
                _invalidatePosted = true;
            }
            try
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
            catch (InvalidOperationException)
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            IReadOnlyReference<ImageData> pending;
            lock (_sync)
            {
                pending = _pending;
                _pending = null;
                _invalidatePosted = false;
                if (pending != null)
                {
                    var frame = pending.Value;
                    if (_bitmap == null || _bitmap.Size != frame.Size)
                    {
                        _bitmap?.Dispose();
                        _bitmap = new Bitmap(frame.Width, frame.Height, PixelFormat.Format32bppArgb);
                    }
                    frame.CopyTo(_bitmap);
                }
            }

            var g = e.Graphics;
            g.Clear(BackColor);
            if (_bitmap != null)
            {
                var scale = Math.Min((float) ClientSize.Width / _bitmap.Width, (float) ClientSize.Height / _bitmap.Height);
                var size = new Size((int) (_bitmap.Width * scale), (int) (_bitmap.Height * scale));
                g.InterpolationMode = FastDraw ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
                g.DrawImage(_bitmap, new Rectangle((ClientSize.Width - size.Width) / 2, (ClientSize.Height - size.Height) / 2, size.Width, size.Height));
            }
            if (FPSVisible && _bitmap != null && Widget == null)
            {
                var text = $"{_fps:0.0} fps";
                var size = g.MeasureString(text, Font);
                using (var background = new SolidBrush(Color.FromArgb(160, 0, 0, 0)))
                    g.FillRectangle(background, 2, 2, size.Width + 4, size.Height + 2);
                using (var foreground = new SolidBrush(ForeColor))
                    g.DrawString(text, Font, foreground, 4, 3);
            }
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_sync)
                {
                    _bitmap?.Dispose();
                    _bitmap = null;
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A <see cref="FrameImage"/> that belongs to a video channel, as a video grid slot.</summary>
    public class ExtFrameImage : FrameImage
    {
        public int ChannelId { get; set; }
    }
}
