/*
 * Shows a device status as a translucent black strip with an icon and a white caption drawn over
 * other content. Setting State picks a localized caption and a resource icon and assigns them
 * through Text and Image. Those two setters repaint only when the value actually changes. Drawing
 * happens only when the widget gets a GDI+ render context; any other context draws nothing.
 */
using Mallenom.Localization;
using Mallenom.Widgets;
using Recar2.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Onvif
{
	class CameraMessageWidget : Widget
	{
		private DeviceNodeState _state;
		private Image _image;
		private string _text;

		public CameraMessageWidget()
			: base(WidgetFlags.None)
		{
		}

		private static LocalizationScope LocalizationScope { get; } = new LocalizationScope(nameof(CameraMessageWidget));

		public string Text
		{
			get => _text;
			set
			{
				if (_text != value)
				{
					_text = value;
					Invalidate();
				}
			}
		}

		public Image Image
		{
			get => _image;
			set
			{
				if (_image != value)
				{
					_image = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The state is stored even when unchanged, and Text and Image are reassigned. A state
		/// outside the four handled cases keeps the previous caption and icon.
		/// </summary>
		public DeviceNodeState State
		{
			get => _state;
			set
			{
				_state = value;

				switch (_state)
				{
				case DeviceNodeState.Error:
					Text = Locale.Current.GetString(LocalizationScope.GetFullStringId("Error"), "Error");
					Image = ImgError;
					break;
				case DeviceNodeState.Ready:
					Text = Locale.Current.GetString(LocalizationScope.GetFullStringId("Ready"), "Ready");
					Image = ImgReady;
					break;
				case DeviceNodeState.Updating:
					Text = Locale.Current.GetString(LocalizationScope.GetFullStringId("Updating"), "Updating");
					Image = ImgUpdating;
					break;
				case DeviceNodeState.AuthorizationRequired:
					Text = Locale.Current.GetString(LocalizationScope.GetFullStringId("AuthorizationRequired"), "AuthorizationRequired");
					Image = ImgAuthRequired;
					break;
				}
			}
		}

		private static readonly Bitmap ImgAuthRequired = Resources.exclamation;
		private static readonly Bitmap ImgError = Resources.cross_circle_frame;
		private static readonly Bitmap ImgUpdating = Resources.network;
		private static readonly Bitmap ImgReady = Resources.tick_circle_frame;

		protected override void OnRender(IWidgetRenderContext context, Point location, Rectangle clipRectangle)
		{
			if (context is GdiPlusRenderContext gdiPlusContext)
				RenderGdiPlus(gdiPlusContext.Graphics, location, clipRectangle);
		}

		private void RenderGdiPlus(Graphics graphics, Point location, Rectangle clipRectangle)
		{
			// Darkens the whole clip area with black at alpha 150 of 255 before the icon and text
			// are drawn on top.
			using (SolidBrush overlay = new SolidBrush(Color.FromArgb(150, Color.Black)))
				graphics.FillRectangle(overlay, clipRectangle);

			Rectangle textRectangle = new Rectangle(location, Size);
			if (Image != null)
			{
				// The icon sits 2 pixels in from the left and is centred vertically. For example,
				// a 40-pixel-high widget with a 16-pixel icon gives a top offset of (40 - 16) / 2
				// = 12.
				var r = new Rectangle(location.X + 2, location.Y + (textRectangle.Height - Image.Height) / 2, 
					Image.Width, Image.Height);
				graphics.DrawImage(Image, r);

				// Moves the text area past the icon plus a 4-pixel gap. A 16-pixel icon shifts the
				// text 20 pixels right and narrows it by 20.
				int o = r.Width + 4;
				textRectangle.X += o;
				textRectangle.Width -= o;
			}

			// Blank or whitespace-only text is skipped, and text that is too long is cut with an
			// ellipsis at the right edge.
			if (!string.IsNullOrWhiteSpace(Text))
			{
				TextRenderer.DrawText(graphics, Text, SystemFonts.MessageBoxFont,
					textRectangle, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
		}
	}
}
