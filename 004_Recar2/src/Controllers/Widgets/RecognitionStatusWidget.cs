/*
 * Draws a strip for one video channel that shows how far its processing unit has got: a
 * translucent background, a bar of green segments that grows with the stage, and the stage name in
 * white text under the bar. OnRender draws nothing unless the channel is meant for recognition and
 * is a VideoChannel with a process unit. It then picks the stage and hands it to the GDI+ or the
 * OpenGL path, depending on the context type. Both paths use the same geometry. The OpenGL path
 * takes its font from a shared render-context resource, which OpenGlResources fetches on
 * allocation and releases on free.
 */
using Mallenom;
using Mallenom.Framework;
using Mallenom.GdiPlus;
using Mallenom.OpenGL;
using Mallenom.Widgets;
using Recar2.Core;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Controllers.Widgets
{
    /// <summary>
    ///     Display stage of the processing unit for the specified video channel.
    /// </summary>
    internal class RecognitionStatusWidget : VideoChannelWidgetBase
    {
        public RecognitionStatusWidget()
        {
            // The widget starts as half-transparent black until Background is set.
            _background = DefaultBackground;
            // _openGlResources is assigned inside the call, so WidgetResources wraps the same
            // instance that the OpenGL path reads its font from; no other member of this class
            // reads _resources.
            _resources = new WidgetResources(this, _openGlResources = new OpenGlResources());
            Size = new Size(100, 20).Rescale(DpiConverter.DefaultToCurrent);
            HandlesMouseEvents = false;
        }

        public Font Font
        {
            // An explicitly set font wins; otherwise the host control's font is used, then the
            // system message-box font. Setting null returns the widget to this fallback chain.
            get => _font ?? (HostControl?.Font ?? DefaultFont);
            set
            {
                // This is a reference comparison, so assigning a different Font instance with
                // equal settings still triggers a redraw.
                if (!ReferenceEquals(_font, value))
                {
                    _font = value;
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

        #region Rendering

        private bool CanRender
        {
            get
            {
                var channel = VideoChannel;

                // A null channel makes both comparisons false. Widgets with no channel, or with a
                // channel meant only for other uses, draw nothing, not even the background.
                return channel?.Intended == ChannelIntend.Recognize || //
                       channel?.Intended == ChannelIntend.Both;
            }
        }

        protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
        {
            if (!CanRender)
            {
                return;
            }

            // The cast yields null for any IVideoChannel that is not a VideoChannel, which also
            // skips rendering.
            var processUnit = (VideoChannel as VideoChannel)?.ProcessUnit;

            if (processUnit != null)
            {
                // A stopped unit always shows as Unknown, whatever stage it reported before.
                var stage = processUnit.IsStarted
                  ? processUnit.BestAverageStage
                  : ProcessUnitStage.Unknown;

                // Any other render context type falls through and draws nothing.
                switch (context)
                {
                    case GdiPlusRenderContext gdiContext:
                        RenderGdiPlus(gdiContext.Graphics, location, stage);
                        break;
                    case OpenGLRenderContext _:
                        RenderOpenGL(location, stage);
                        break;
                }
            }
        }

        private void RenderGdiPlus(Graphics graphics, Point location, ProcessUnitStage stage)
        {
            var textRectangle = new Rectangle(location, Size);

            using (var brush = new SolidBrush(Background))
            {
                graphics.FillRectangle(brush, textRectangle);
            }

            // The bar is 2 px high at 96 DPI. At 144 DPI the scale is 1.5 and rectH is 3;
            // fractional results are truncated by the int cast.
            var scale = graphics.DpiY / 96.0f;
            var rectH = (int)(2.0f * scale);

            var normStage = (int)stage;

            // Stages up to Motion draw no bar; each stage above it adds one segment of a quarter
            // of the width, so Decision fills all four.
            if (normStage > (int)ProcessUnitStage.Motion)
            {
                var count = normStage - (int)ProcessUnitStage.Motion;
                var segW = textRectangle.Width / 4;

                for (var i = 0; i < count; i++)
                {
                    // With a 100 px wide widget, segW is 25. Segment i then starts at X + 25i + 1
                    // and is 23 px wide, which leaves 2 px gaps; the top is inset by 1 px.
                    var segR = new Rectangle(textRectangle.X + i * segW + 1, textRectangle.Y + 1, segW - 2, rectH);

                    // Integer arithmetic raises green by 25 per segment: 150, 175, 200 and 225 for
                    // the first four.
                    using (var brush = new SolidBrush(Color.FromArgb(0, 150 + i * 100 / 4, 0)))
                    {
                        graphics.FillRectangle(brush, segR);
                    }
                }
            }

            var stageString = stage.ToLocalizedString();
            // The text area starts below the bar and loses the bar's height, so the label is
            // centred vertically in the space under the segments.
            textRectangle.Y += rectH;
            textRectangle.Height -= rectH;
            TextRenderer.DrawText(graphics, stageString, Font, textRectangle, Color.White,
                TextFormatFlags.VerticalCenter);
        }

        private void RenderOpenGL(Point location, ProcessUnitStage stage)
        {
            var textRectangle = new Rectangle(location, Size);

            Shapes.FillRectangle(textRectangle, Background);

            // This path reads the DPI from Dpi.Current instead of a Graphics object, but uses the
            // same 2 px base height.
            var scale = Dpi.Current.Y / 96.0f;
            var rectH = (int)(2.0f * scale);

            var normStage = (int)stage;

            if (normStage > (int)ProcessUnitStage.Motion)
            {
                var count = normStage - (int)ProcessUnitStage.Motion;
                var segW = textRectangle.Width / 4;

                for (var i = 0; i < count; i++)
                {
                    var segR = new Rectangle(textRectangle.X + i * segW + 1, textRectangle.Y + 1, segW - 2, rectH);
                    var color = Color.FromArgb(0, 150 + i * 100 / 4, 0);
                    Shapes.FillRectangle(segR, color);
                }
            }

            // Text is skipped while the OpenGL resources are not allocated; the background and the
            // bar are still drawn.
            if (_openGlResources.Allocated)
            {
                var font = _openGlResources.Font;

                var stageString = stage.ToLocalizedString();
                
                textRectangle.Y += rectH;
                textRectangle.Height -= rectH;
                font.DrawString(stageString, textRectangle, Color.White, TextFormatFlags.VerticalCenter);
            }
        }

        #endregion

        #region OpenGL resources

        private readonly WidgetResources _resources;

        private readonly OpenGlResources _openGlResources;

        /// <summary>
        /// Holds a reference to the render context's shared message-box sprite font while the
        /// resources are allocated.
        /// </summary>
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

                // The font is looked up by key in the render context's resource store, and the
                // result lands in _fontRef rather than in a return value.
                renderContext.RenderContext.Resources.TryGetResource("SystemFonts.MessageBoxFont", _fontRef);
            }

            protected override void FreeCore(OpenGLRenderContext renderContext)
            {
                // The font reference is dropped before the base class frees its own state, which
                // reverses the order used in AllocateCore.
                _fontRef.UnreferenceValue();

                base.FreeCore(renderContext);
            }
        }

        #endregion

        #region State

        private Font _font;
        private Color _background;

        private static Font DefaultFont { get; } = SystemFonts.MessageBoxFont;
        /// <summary>
        /// Alpha 128 of 255 gives black at about half opacity, so the video stays visible
        /// underneath.
        /// </summary>
        private static Color DefaultBackground { get; } = Color.FromArgb(128, 0x00, 0x00, 0x00);

        #endregion
    }
}
