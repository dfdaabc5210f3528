// Stand-in for the outside Mallenom framework: image sources and their frame streams, only the
// members Recar2 calls, written from its callers.
using System;
using System.Collections.Generic;
using Mallenom.Framework;
using Mallenom.Imaging;

namespace Mallenom.Video
{
    /// <summary>A device or file that produces frames.</summary>
    public partial interface IImageSource : IDisposable
    {
        IImageSourceImages Images { get; }
    }

    /// <summary>A stream of frames one can subscribe to; disposing the subscription ends it.</summary>
    public interface IImageSourceImages
    {
        IDisposable Subscribe(Action<IReadOnlyReference<ImageData>, IMetadataProvider> handler);
    }

    /// <summary>Hands every published frame to the current subscribers, on the publishing thread.</summary>
    public sealed class ImageSourceImages : IImageSourceImages
    {
        private readonly List<Action<IReadOnlyReference<ImageData>, IMetadataProvider>> _handlers =
            new List<Action<IReadOnlyReference<ImageData>, IMetadataProvider>>();

        public IDisposable Subscribe(Action<IReadOnlyReference<ImageData>, IMetadataProvider> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (_handlers) _handlers.Add(handler);
            return new Subscription(this, handler);
        }

        public void Publish(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            Action<IReadOnlyReference<ImageData>, IMetadataProvider>[] handlers;
            lock (_handlers) handlers = _handlers.ToArray();
            foreach (var handler in handlers) handler(frame, metadata);
        }

        private sealed class Subscription : IDisposable
        {
            private ImageSourceImages _owner;
            private readonly Action<IReadOnlyReference<ImageData>, IMetadataProvider> _handler;

            public Subscription(ImageSourceImages owner, Action<IReadOnlyReference<ImageData>, IMetadataProvider> handler)
            {
                _owner = owner;
                _handler = handler;
            }

            public void Dispose()
            {
                if (_owner == null) return;
                lock (_owner._handlers) _owner._handlers.Remove(_handler);
                _owner = null;
            }
        }
    }
}
