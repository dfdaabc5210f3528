/*
 * Draws the channel's name as white, centred text on a translucent box that shrinks to the text's
 * width, so the box hugs the name instead of spanning the widget. The GDI+ path measures the name
 * once and caches the width in _cachedTextWidth, where -1 means it must be measured again.
 * Changing the font, attaching a channel, or a PropertiesChanged event from the channel resets the
 * cache. The OpenGL path measures on every frame with the sprite font from OpenGlResources and
 * does not use the cache. Nothing is drawn when there is no channel or the channel name is null.
 */
using Mallenom;
using Mallenom.Framework;
using Mallenom.GdiPlus;
using Mallenom.OpenGL;
using Mallenom.Widgets;
using Recar2.Core;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Controllers.Widgets
{
    /// <summary>
    ///     Displays the name of the video channel.
    /// </summary>
    internal class VideoChannelNameLabelWidget : VideoChannelWidgetBase
    {
        public VideoChannelNameLabelWidget()
        {
            _background = DefaultBackground;
            _resources = new WidgetResources(this, _openGlResources = new OpenGlResources());

            _cachedTextWidth = -1;

            // Only the height is fixed, at 18 px scaled to the current DPI; the width is left to
            // whoever hosts the label.
            Height = DpiConverter.DefaultToCurrent.RescaleY(18);

            HandlesMouseEvents = false;
        }

        public Font Font
        {
            get => _font ?? (HostControl?.Font ?? DefaultFont);
            set
            {
                // object.Equals lets an equal Font instance pass without clearing the cache or
                // redrawing.
                if (!object.Equals(_font, value))
                {
                    _font = value;
                    // The cached width belongs to the old font, so it is marked stale.
                    _cachedTextWidth = -1;
                    Invalidate();
                }
            }
        }

        public Color Background
        {
            get => _background;
            set
            {
                if (_background != value)
                {
                    _background = value;
                    Invalidate();
                }
            }
        }

        protected override void AttachToVideoChannel(IVideoChannel videoChannel)
        {
            // The handler covers renames while the channel is attached. The cache is also cleared
            // here because the new channel may have a different name.
            videoChannel.PropertiesChanged += OnVideoChannelPropertiesChanged;

            _cachedTextWidth = -1;

            base.AttachToVideoChannel(videoChannel);
        }

        protected override void DetachFromVideoChannel(IVideoChannel videoChannel)
        {
            // Unsubscribing stops the old channel from invalidating this widget after it has been
            // replaced.
            videoChannel.PropertiesChanged -= OnVideoChannelPropertiesChanged;

            base.DetachFromVideoChannel(videoChannel);
        }

        private void OnVideoChannelPropertiesChanged(object sender, EventArgs e)
        {
            _cachedTextWidth = -1;

            Invalidate();
        }

        #region Rendering

        private bool CanRender
        {
            get => VideoChannel != null;
        }

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            if (CanRender)
            {
                switch (context)
                {
                    case GdiPlusRenderContext gdiContext:
                        RenderGdiPlus(gdiContext.Graphics, location, clipRectangle);
                        break;
                    case OpenGLRenderContext _:
                        RenderOpenGL(location);
                        break;
                }
            }
        }

        private void RenderGdiPlus(Graphics graphics, Point location, Rectangle clipRectangle)
        {
            var text = VideoChannel?.ChannelName;

            if (text != null)
            {
                var textRectangle = new Rectangle(location, Size);

                var font = Font;

                // The width is measured with the font in use at the time; a font change clears the
                // cache.
                if (_cachedTextWidth < 0)
                {
                    // The width is measured with TextRenderer, which also draws the text below, so
                    // the box matches the drawn string.
                    _cachedTextWidth = TextRenderer.MeasureText(graphics, text, font).Width;
                }

                // If the name is 60 px wide and the widget is 100 px, delta is 40: the box shrinks
                // to 60 px and moves 20 px right, which centres it. A name at least as wide as the
                // widget keeps the full box and is cut with an ellipsis.
                if (_cachedTextWidth < textRectangle.Width)
                {
                    var delta = textRectangle.Width - _cachedTextWidth;
                    textRectangle.Width -= delta;
                    textRectangle.X += delta / 2;
                }

                using (var brush = new SolidBrush(Background))
                {
                    graphics.FillRectangle(brush, textRectangle);
                }

                TextRenderer.DrawText(graphics, text, font, textRectangle, Color.White,
                    TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter |
                    TextFormatFlags.HorizontalCenter);
            }
        }

        private void RenderOpenGL(Point location)
        {
            var text = VideoChannel?.ChannelName;

            if (text != null)
            {
                var textRectangle = new Rectangle(location, Size);

                var font = _openGlResources.Font;

                // Adds 8 px of padding to the measured width; the GDI+ path uses the bare width.
                var adjWidth = font.MeasureString(text, textRectangle.Size, TextFormatFlags.Default).Width + 8;

                if (adjWidth < textRectangle.Width)
                {
                    var delta = textRectangle.Width - adjWidth;
                    textRectangle.Width -= delta;
                    textRectangle.X += delta / 2;
                }

                Shapes.FillRectangle(textRectangle, Background);

                // EndEllipsis trims the name whenever the padded width is not smaller than the
                // widget.
                font.DrawString(text, textRectangle, Color.White, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
        }

        #endregion

        #region OpenGl resources

        private readonly WidgetResources _resources;

        private readonly OpenGlResources _openGlResources;

        private sealed class OpenGlResources : OpenGLWidgetResourcesBase
        {
            public SpriteFont Font
            {
                get => _fontRef.Value;
            }

            private readonly Reference<SpriteFont> _fontRef = new Reference<SpriteFont>();

            protected override void AllocateCore(OpenGLRenderContext renderContext)
            {
                base.AllocateCore(renderContext);

                renderContext.RenderContext.Resources.TryGetResource("SystemFonts.MessageBoxFont", _fontRef);
            }

            protected override void FreeCore(OpenGLRenderContext renderContext)
            {
                _fontRef.UnreferenceValue();

                base.FreeCore(renderContext);
            }
        }

        #endregion

        #region State

        private Font _font;
        private Color _background;

        private static Font DefaultFont { get; } = SystemFonts.MessageBoxFont;
        private static Color DefaultBackground { get; } = Color.FromArgb(128, 0x00, 0x00, 0x00);

        /// <summary>
        /// -1 marks the width as unknown. Any non-negative value is a GDI+ measurement of the
        /// current name in the current font.
        /// </summary>
        private int _cachedTextWidth;

        #endregion
    }
}
