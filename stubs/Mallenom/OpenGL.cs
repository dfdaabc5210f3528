// Plain stand-in for OpenGL rendering (the framework's OpenGL widget renderer cannot be had): an
// "OpenGL" render context draws its shapes and sprite fonts with GDI+ on the host control's
// Graphics, so widgets written for both renderers paint the same either way.
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Framework;
using Mallenom.Widgets;

namespace Mallenom.OpenGL
{
    public sealed class OpenGLRenderContext : IWidgetRenderContext
    {
        public OpenGLRenderContext(Graphics graphics)
        {
            RenderContext = new RenderContext(graphics);
            Current = graphics;
        }

        public RenderContext RenderContext { get; }

        /// <summary>The surface the shapes and fonts draw on while a frame is rendered.</summary>
        internal static Graphics Current { get; private set; }
    }

    public sealed class RenderContext
    {
        internal RenderContext(Graphics graphics) => Resources = new RenderResources();

        public RenderResources Resources { get; }
    }

    /// <summary>Named resources of a render context; the system fonts are registered by name ("SystemFonts.MessageBoxFont").</summary>
    public sealed class RenderResources
    {
        public bool TryGetResource(string name, Reference<SpriteFont> reference)
        {
            var property = typeof(SystemFonts).GetProperty(name.Replace("SystemFonts.", ""));
            if (!name.StartsWith("SystemFonts.") || property == null) return false;
            reference.Assign(new SpriteFont((Font) property.GetValue(null)));
            return true;
        }
    }

    public sealed class SpriteFont
    {
        public SpriteFont(Font font) => Font = font;

        public Font Font { get; }

        public Size MeasureString(string text, Size proposedSize, TextFormatFlags flags) =>
            TextRenderer.MeasureText(text, Font, proposedSize, flags);

        public void DrawString(string text, Rectangle bounds, Color color, TextFormatFlags flags) =>
            TextRenderer.DrawText(OpenGLRenderContext.Current, text, Font, bounds, color, flags);
    }

    public static class Shapes
    {
        public static void FillRectangle(Rectangle rectangle, Color color)
        {
            using (var brush = new SolidBrush(color)) OpenGLRenderContext.Current.FillRectangle(brush, rectangle);
        }
    }

    /// <summary>Resources a widget allocates on an OpenGL render context.</summary>
    public abstract class OpenGLWidgetResourcesBase
    {
        public bool Allocated { get; private set; }

        public void Allocate(OpenGLRenderContext renderContext)
        {
            if (Allocated) return;
            AllocateCore(renderContext);
            Allocated = true;
        }

        public void Free(OpenGLRenderContext renderContext)
        {
            if (!Allocated) return;
            FreeCore(renderContext);
            Allocated = false;
        }

        protected virtual void AllocateCore(OpenGLRenderContext renderContext)
        {
        }

        protected virtual void FreeCore(OpenGLRenderContext renderContext)
        {
        }
    }
}
