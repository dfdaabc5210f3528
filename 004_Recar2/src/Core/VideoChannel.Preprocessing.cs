using System;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.IPL;

namespace Recar2.Core
{
    public partial interface IVideoChannel
    {
        /// <summary>The preprocessing parameters that make the Transformed stream from the Live one.</summary>
        ImageTransformParametersSource ImageTransformParametersSource { get; }
    }

    public sealed partial class VideoChannel
    {
        public ImageTransformParametersSource ImageTransformParametersSource { get; } = new ImageTransformParametersSource();

        /// <summary>The frame preprocessed with the channel's current parameters.</summary>
        private IReadOnlyReference<ImageData> Transform(IReadOnlyReference<ImageData> frame)
        {
            ImageData transformed;
            try
            {
                transformed = ImageTransformParametersSource.Parameters.Apply(frame.Value, Kernel.ImageDataAllocator);
            }
            catch (ObjectDisposedException)
            {
                // A frame still on its way while the kernel is disposed: its allocator is gone.
                return frame;
            }
            return ReferenceEquals(transformed, frame.Value) ? frame : new Reference<ImageData>(transformed);
        }
    }
}
