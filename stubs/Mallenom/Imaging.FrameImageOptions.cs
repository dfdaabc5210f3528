// Stand-in for the outside Mallenom framework: the display options of FrameImage, only the members
// Recar2 calls, written from its callers. FrameImage paints zoomed to fit with GDI+ (software).
namespace Mallenom.Imaging
{
    /// <summary>How a frame is fitted into the control.</summary>
    public enum ImageSizeMode
    {
        ZoomToFit,
    }

    /// <summary>What paints the frame.</summary>
    public enum ImageRenderer
    {
        Software,
    }

    public partial class FrameImage
    {
        /// <summary>Whether scaling favours speed (nearest neighbour) over quality.</summary>
        public bool FastDraw { get; set; }

        public ImageSizeMode SizeMode { get; set; } = ImageSizeMode.ZoomToFit;

        public ImageRenderer Renderer { get; set; } = ImageRenderer.Software;

        /// <summary>Whether painting goes through an off-screen buffer.</summary>
        public bool DoubleBuffer
        {
            get => DoubleBuffered;
            set => DoubleBuffered = value;
        }
    }
}
