/*
 * Fills its area with black and, when Text has any non-whitespace content, draws it centred in
 * white using the message-box font. Unlike the channel widgets, it has no channel binding and
 * draws in every state. The GDI+ path uses the system font directly. The OpenGL path uses the
 * sprite font that OpenGlResources looks up in the render context on allocation and releases on
 * free.
 */
using Mallenom;
using Mallenom.Framework;
using Mallenom.GdiPlus;
using Mallenom.OpenGL;
using Mallenom.Widgets;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Controllers.Widgets
{
    /// <summary>
    ///     Displays the message when the video channel is disabled.
    /// </summary>
    internal class VideoDisabledMessageWidget : Widget
    {
        public VideoDisabledMessageWidget()
        {
            _resources = new WidgetResources(this, _openGlResources = new OpenGlResources());
        }

        public string Text
        {
            get => _text;
            set
            {
                // Strings compare by value, so assigning equal text does not cause a redraw.
                if (_text != value)
                {
                    _text = value;
                    Invalidate();
                }
            }
        }

        #region Rendering

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            switch (context)
            {
                case GdiPlusRenderContext gdiContext:
                    RenderGdiPlus(gdiContext.Graphics, location, clipRectangle);
                    break;
                case OpenGLRenderContext _:
                    RenderOpenGl(location);
                    break;
            }
        }

        private void RenderGdiPlus(Graphics graphics, Point location, Rectangle clipRectangle)
        {
            // The GDI+ path fills the clip rectangle passed in, whereas the OpenGL path fills the
            // widget bounds.
            graphics.FillRectangle(Brushes.Black, clipRectangle);

            // Null, empty or whitespace-only text leaves just the black fill.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                var textRectangle = new Rectangle(location, Size);
                TextRenderer.DrawText(graphics, Text, DefaultFont, textRectangle, Color.White,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        private void RenderOpenGl(Point location)
        {
            var textRectangle = new Rectangle(location, Size);

            Shapes.FillRectangle(textRectangle, Color.Black);

            if (!string.IsNullOrWhiteSpace(Text))
            {
                // The text is centred both ways within the whole widget rectangle.
                _openGlResources.Font.DrawString(Text, textRectangle, Color.White,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        #endregion

        #region OpenGL resources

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

                // This is the same key the other widgets' resources use, so all of them draw with
                // the shared message-box font.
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

        private string _text;

        private static Font DefaultFont { get; } = SystemFonts.MessageBoxFont;

        #endregion
    }
}
