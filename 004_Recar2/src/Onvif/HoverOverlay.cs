/*
 * Draws four corner brackets inside the widget's bounds in a colour set through Foreground, which
 * repaints only when it changes. Each bracket arm is a line in the foreground colour with black
 * lines one pixel to each side, so it stands out on both light and dark content. Nothing is drawn
 * for render contexts other than GDI+.
 */
using Mallenom.Widgets;
using System.Drawing;

namespace Recar2.Onvif
{
	class HoverOverlay : Widget
	{
		private Color _foreground = Color.White;

		public HoverOverlay()
			: base(WidgetFlags.None)
		{
		}

		public Color Foreground
		{
			get => _foreground;
			set
			{
				if (_foreground != value)
				{
					_foreground = value;
					Invalidate();
				}
			}
		}

		protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
		{
			if (context is GdiPlusRenderContext gdiPlusContext)
				RenderGdiPlus(gdiPlusContext.Graphics, location, clipRectangle);
		}

		private void RenderGdiPlus(Graphics graphics, Point location, Rectangle clipRectangle)
		{
			// Corner positions are inset 3 pixels from the left, 4 from the right, 24 from the top
			// and 25 from the bottom. For example, a widget at x = 0 and 100 wide gives l = 3 and
			// r = 96, and each arm runs 10 pixels from its corner.
			int l = location.X + 3,
				r = location.X + Width - 4,
				t = location.Y + 24,
				b = location.Y + Height - 25;

			// The pen is disposed when drawing ends, while the black outlines use the shared
			// Pens.Black.
			using (Pen foreground = new Pen(Foreground))
			{
				// ⌜
				graphics.DrawLine(Pens.Black, l, t - 1, l + 10, t - 1);
				graphics.DrawLine(Pens.Black, l, t + 1, l + 10, t + 1);
				graphics.DrawLine(Pens.Black, l - 1, t, l - 1, t + 10);
				graphics.DrawLine(Pens.Black, l + 1, t, l + 1, t + 10);
				graphics.DrawLine(foreground, l, t, l + 10, t);
				graphics.DrawLine(foreground, l, t, l, t + 10);

				// ⌝
				graphics.DrawLine(Pens.Black, r, t - 1, r - 10, t - 1);
				graphics.DrawLine(Pens.Black, r, t + 1, r - 10, t + 1);
				graphics.DrawLine(Pens.Black, r - 1, t, r - 1, t + 10);
				graphics.DrawLine(Pens.Black, r + 1, t, r + 1, t + 10);
				graphics.DrawLine(foreground, r, t, r - 10, t);
				graphics.DrawLine(foreground, r, t, r, t + 10);

				// ⌟
				graphics.DrawLine(Pens.Black, r, b - 1, r - 10, b - 1);
				graphics.DrawLine(Pens.Black, r, b + 1, r - 10, b + 1);
				graphics.DrawLine(Pens.Black, r - 1, b, r - 1, b - 10);
				graphics.DrawLine(Pens.Black, r + 1, b, r + 1, b - 10);
				graphics.DrawLine(foreground, r, b, r - 10, b);
				graphics.DrawLine(foreground, r, b, r, b - 10);

				// ⌞
				graphics.DrawLine(Pens.Black, l, b - 1, l + 10, b - 1);
				graphics.DrawLine(Pens.Black, l, b + 1, l + 10, b + 1);
				graphics.DrawLine(Pens.Black, l - 1, b, l - 1, b - 10);
				graphics.DrawLine(Pens.Black, l + 1, b, l + 1, b - 10);
				graphics.DrawLine(foreground, l, b, l + 10, b);
				graphics.DrawLine(foreground, l, b, l, b - 10);
			}
		}
	}
}
