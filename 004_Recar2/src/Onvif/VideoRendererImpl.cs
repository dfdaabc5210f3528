/*
 * Converts each decoded System.Drawing bitmap into an ImageData taken from the allocator shared by
 * every renderer the factory makes, copies its pixels as 32-bit ARGB, and passes it on through the
 * shared callback in a new reference with no metadata.
 */
using System;
using Mallenom.FFmpeg;
using Mallenom.Framework;
using Mallenom.Imaging;

namespace Recar2.Onvif
{
	/// <summary>
	/// Turns the player's decoded frames into frames from the allocator and hands them on.
	/// </summary>
	sealed class VideoRendererImpl : IVideoRenderer
	{
		private readonly ImageDataAllocator _allocator;
		private readonly Action<IReadOnlyReference<ImageData>, IMetadataProvider> _onFrame;

		private VideoRendererImpl(ImageDataAllocator allocator, Action<IReadOnlyReference<ImageData>, IMetadataProvider> onFrame)
		{
			_allocator = allocator;
			_onFrame = onFrame;
		}

		public static Func<IVideoRenderer> CreateFactory(ImageDataAllocator allocator, Action<IReadOnlyReference<ImageData>, IMetadataProvider> onFrame) =>
			() => new VideoRendererImpl(allocator, onFrame);

		public void RenderFrame(System.Drawing.Bitmap frame)
		{
			if (_allocator.IsDisposed)
				return;
			var data = _allocator.Allocate(frame.Width, frame.Height);
			// Other pixel formats are first redrawn into a temporary copy, because new
			// Bitmap(Image) always yields 32bppArgb. Frames that arrive after the allocator is
			// disposed are dropped.
			if (frame.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
				data.CopyFrom(frame);
			else
				using (var argb = new System.Drawing.Bitmap(frame))
					data.CopyFrom(argb);
			_onFrame(new Reference<ImageData>(data), null);
		}
	}
}
