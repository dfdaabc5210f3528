/*
 * A placeholder for where no camera image is available. It fills the clip area dark grey, draws
 * two grey arcs around the centre, and writes a localized caption centred in bold 12-point text.
 * Drawing happens only for GDI+ render contexts.
 */
using Mallenom.Localization;
using Mallenom.Widgets;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

namespace Recar2.Onvif
{
	class NoPreviewAvailableWidget : Widget
	{
		public NoPreviewAvailableWidget()
			: base(WidgetFlags.None)
		{
		}

		private static LocalizationScope LocalizationScope { get; } = new LocalizationScope(nameof(NoPreviewAvailableWidget));

		protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
		{
			if (context is GdiPlusRenderContext gdiPlusContext)
				RenderGdiPlus(gdiPlusContext.Graphics, location, clipRectangle);
		}

		private void RenderGdiPlus(Graphics graphics, Point location, Rectangle clipRectangle)
		{
			var rect = new Rectangle(location, Size);

			using (var brush = new SolidBrush(Color.FromArgb(50, 50, 50)))
				graphics.FillRectangle(brush, clipRectangle);

			int cx = (rect.X + rect.Width / 2);
			int cy = (rect.Y + rect.Height / 2);

			// Anti-aliasing is enabled only for the arcs, and the previous mode is restored
			// afterwards so later drawing on the same Graphics is unaffected.
			SmoothingMode old = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			using (Pen pen = new Pen(Color.Gray, 4))
			{
				// Both arcs lie on a 64-pixel circle around the centre. One sweeps from -30 to
				// -150 degrees over the top and the other from 30 to 150 degrees along the bottom,
				// leaving 60-degree gaps at the left and right.
				graphics.DrawArc(pen, new Rectangle(cx - 32, cy - 32, 64, 64), -30f, -120f);
				graphics.DrawArc(pen, new Rectangle(cx - 32, cy - 32, 64, 64), 30f, 120f);
			}
			graphics.SmoothingMode = old;

			// Uses the message box font family at 12 points bold, and the font is disposed after
			// drawing.
			using (var textFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 12, FontStyle.Bold))
			{
				string t = Locale.Current.GetString(LocalizationScope.GetFullStringId("NoPreviewAvailable"), "NoPreviewAvailable");
				var c = Color.Gray;
				TextRenderer.DrawText(graphics, t, textFont, 
					rect, c, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}
	}
}
