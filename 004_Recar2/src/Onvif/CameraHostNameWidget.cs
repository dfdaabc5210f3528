/*
 * Draws a camera's host name as white single-line text over a translucent black band, and cuts
 * long text with an ellipsis.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Onvif
{
	internal class CameraHostNameWidget : Mallenom.Widgets.Widget
	{
		public CameraHostNameWidget() : base()
		{
		}

		private string _text;
		public string Text
		{
			get { return _text; }
			// Only a real change triggers a repaint, so assigning the same string again costs no
			// redraw.
			set
			{
				if(_text != value)
				{
					_text = value;
					Invalidate();
				}
			}
		}

		protected override void OnRender(Mallenom.Widgets.IWidgetRenderContext context, Point location, Rectangle clipRectangle)
		{
			if(context is Mallenom.Widgets.GdiPlusRenderContext ctx)
			{
				RenderGdiPlus(ctx.Graphics, location, clipRectangle);
			}
		}

		private void RenderGdiPlus(Graphics graphics, Point location, Rectangle clipRectangle)
		{
			// Alpha 150 of 255 darkens what lies beneath without hiding it, and only the clip
			// rectangle is filled.
			using(var bgBrush = new SolidBrush(Color.FromArgb(150, 0, 0, 0)))
			{
				graphics.FillRectangle(bgBrush, clipRectangle);
			}

			// Null, empty or whitespace text leaves just the dark band.
			if(!string.IsNullOrWhiteSpace(Text))
			{
				var rc = new Rectangle(location, Size);
				var fc = Color.White;
				var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
				TextRenderer.DrawText(graphics, Text, SystemFonts.MessageBoxFont, rc, fc, flags);
			}
		}
	}
}
