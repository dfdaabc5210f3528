/*
 * Base for widgets bound to a single video channel. Setting VideoChannel detaches the old channel
 * and attaches the new one through the overridable hooks. It then pushes the same channel down to
 * each direct child of this type, which in turn passes it to its own children, raises
 * VideoChannelChanged and redraws. Dispose detaches the current channel and disposes any
 * disposable children, and does this only once.
 */
using Mallenom;
using Mallenom.Framework;
using Mallenom.Widgets;
using Recar2.Core;
using System;

namespace Recar2.Controllers.Widgets
{
    internal abstract class VideoChannelWidgetBase : Widget, IDisposable
    {
        /// <summary>
        /// Static key for this event in the Events handler list, shared by all instances.
        /// </summary>
        private static readonly object VideoChannelChangedEvent = new object();

        public event EventHandler VideoChannelChanged
        {
            add => Events.AddHandler(VideoChannelChangedEvent, value);
            remove => Events.RemoveHandler(VideoChannelChangedEvent, value);
        }

        protected virtual void OnVideoChannelChanged(EventArgs e)
        {
            Events.Raise(this, VideoChannelChangedEvent, e);
        }

        #region Lifetime

        protected VideoChannelWidgetBase(WidgetFlags flags = WidgetFlags.None) : base(flags)
        { }

        #endregion

        #region Base

        [CanBeNull]
        public IVideoChannel VideoChannel
        {
            get => _videoChannel;
            set
            {
                // The disposal check runs before anything else, so no detach or attach ever
                // happens on a disposed widget.
                Verify.State.IsNotDisposed(this, IsDisposed);

                // Reassigning the current channel does nothing: no hooks run, nothing propagates
                // and no event is raised.
                if (!ReferenceEquals(_videoChannel, value))
                {
                    if (_videoChannel != null)
                    {
                        DetachFromVideoChannel(_videoChannel);
                    }

                    _videoChannel = value;

                    if (_videoChannel != null)
                    {
                        AttachToVideoChannel(_videoChannel);
                    }

                    // Children receive the channel only after this widget's own attach hook has
                    // run.
                    if (HasChildren)
                    {
                        foreach (var widget in Children)
                        {
                            if (widget is VideoChannelWidgetBase child)
                            {
                                child.VideoChannel = value;
                            }
                        }
                    }

                    OnVideoChannelChanged(EventArgs.Empty);

                    Invalidate();
                }
            }
        }

        private IVideoChannel _videoChannel;

        protected virtual void DetachFromVideoChannel(IVideoChannel videoChannel)
        { }

        protected virtual void AttachToVideoChannel(IVideoChannel videoChannel)
        { }

        #endregion

        #region IDisposable

        public bool IsDisposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            // The channel is detached but the field keeps its value, so VideoChannel still returns
            // it after disposal.
            if (VideoChannel != null)
            {
                DetachFromVideoChannel(VideoChannel);
            }

            if (HasChildren)
            {
                foreach (var widget in Children)
                {
                    (widget as IDisposable)?.Dispose();
                }
            }
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                // IsDisposed is set only after Dispose(true) returns, and later calls are ignored.
                Dispose(true);

                IsDisposed = true;
            }
        }

        #endregion
    }
}
