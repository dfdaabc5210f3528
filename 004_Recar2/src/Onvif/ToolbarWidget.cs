/*
 * Paints the toolbar strip for a device node, with the host on one line and its profile tokens on
 * the next, and redraws it whenever DeviceNode is set.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mallenom.Widgets;

namespace Recar2.Onvif
{
	/// <summary>
	/// Strip above the preview naming the shown device: its address and its media profiles.
	/// </summary>
	class ToolbarWidget : Widget
	{
		private DeviceNode _deviceNode;

		public DeviceNode DeviceNode
		{
			get => _deviceNode;
			set
			{
				_deviceNode = value;
				Invalidate();
			}
		}

		protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
		{
			// Only a GDI+ context is drawn to; any other context gets nothing.
			if (!(context is GdiPlusRenderContext gdi))
				return;
			// The background is filled first, so a node without an address shows an empty strip.
			gdi.Graphics.FillRectangle(SystemBrushes.Control, clipRectangle);
			if (DeviceNode?.Address == null)
				return;
			// Two profiles with tokens A and B give "A, B", and no profiles give an empty second
			// line.
			var profiles = DeviceNode.Profiles == null ? string.Empty : string.Join(", ", DeviceNode.Profiles.Select(p => p.Token));
			// The text is inset 8 pixels from each side, centered vertically, and cut with an
			// ellipsis when it is too long.
			TextRenderer.DrawText(gdi.Graphics, DeviceNode.Address.Host + "\n" + profiles, SystemFonts.MessageBoxFont,
				new Rectangle(location.X + 8, location.Y, Width - 16, Height), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
	}
}
