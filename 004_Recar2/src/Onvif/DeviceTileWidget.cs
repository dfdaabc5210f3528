/*
 * A clickable 200×150 tile that stands for one discovered ONVIF device in a device list. It stacks
 * child widgets: a snapshot image or a no-preview placeholder filling the tile, a host-name strip
 * along the top, a state message in the bottom-right corner and a hover overlay. The constructor
 * subscribes to the device node's state and snapshot events, and each handler posts its UI change
 * with BeginInvoke. Selection and mouse-over together decide when the overlay shows, and the tile
 * itself draws only a one-pixel border.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Mallenom.Imaging;
using Mallenom.Imaging.Widgets;
using Mallenom.Onvif;
using Mallenom.Widgets;
using Padding = System.Windows.Forms.Padding;

namespace Recar2.Onvif
{
	internal class DeviceTileWidget : Widget
	{
		private readonly ImageDataDisplayWidget _snapshot;
		private readonly NoPreviewAvailableWidget _noPreview;
		private readonly CameraHostNameWidget _hostName;
		private readonly CameraMessageWidget _message;
		private readonly HoverOverlay _hover;
		private bool _isSelected;

		public DeviceTileWidget([NotNull] DeviceNode deviceNode)
			: base()
		{
			DeviceNode = deviceNode;
			Cursor = System.Windows.Forms.Cursors.Hand;

			Width = 200;
			Height = 150;

			_snapshot = new ImageDataDisplayWidget
			{
				Layout = new WidgetLayout { Dock = System.Windows.Forms.DockStyle.Fill, Margin = new Padding(1) },
				Parent = this,
				BackColor = Color.Gray,
				KeepAspectRatio = false,
				HandlesMouseEvents = false,
				IsVisible = false,
			};
			// When the tile is resized, the crop is recomputed from the image already held, so the
			// picture keeps matching the new aspect.
			_snapshot.SizeChanged += (s, e) =>
			{
				_snapshot.ImageRenderBounds = PickRenderBounds(_snapshot.Size, new Mallenom.Primitives.Size(_snapshot.ImageSize.Width, _snapshot.ImageSize.Height));
			};

			_noPreview = new NoPreviewAvailableWidget
			{
				Layout = new WidgetLayout { Dock = System.Windows.Forms.DockStyle.Fill, Margin = new Padding(1) },
				Parent = this,
				HandlesMouseEvents = false,
				IsVisible = true,
			};

			_hostName = new CameraHostNameWidget
			{
				Height = 20,
				Layout = new WidgetLayout { Dock = System.Windows.Forms.DockStyle.Top, Margin = new Padding(2) },
				Parent = this,
				HandlesMouseEvents = false,
			};

			// A 160×20 box placed 2 pixels in from the right and bottom edges. With the initial
			// 200×150 tile that gives x 38 and y 128, and the anchors keep the box in that corner
			// on resize.
			_message = new CameraMessageWidget
			{
				Bounds = new Rectangle(Width - 160 - 2, Height - 20 - 2, 160, 20),
				Layout = new WidgetLayout { Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom },
				Parent = this,
				HandlesMouseEvents = false,
				State = deviceNode.State,
				IsVisible = deviceNode.State != DeviceNodeState.None,
			};

			_hover = new HoverOverlay
			{
				Layout = new WidgetLayout { Dock = System.Windows.Forms.DockStyle.Fill },
				Parent = this,
				HandlesMouseEvents = false,
				IsVisible = false,
			};

			// Takes the host of the first probe-match address, so the match must carry at least
			// one address. A device name, when one is found, is appended after four spaces.
			string displayName = deviceNode.DiscoveryResponse.ProbeMatch.Addresses[0].Host;
			string deviceName = GetDisplayName(deviceNode.DiscoveryResponse.ProbeMatch);
			if(!string.IsNullOrWhiteSpace(deviceName))
				displayName = displayName + "    " + deviceName;

			_hostName.Text = displayName;

			// Reading the state again after subscribing still shows any change that landed before
			// the handler was attached.
			deviceNode.StateChanged += OnDeviceNodeStateChanged;
			deviceNode.SnapshotUpdated += OnSnapshotUpdated;
			_message.State = deviceNode.State;
			_message.IsVisible = deviceNode.State != DeviceNodeState.None;
		}

		/// <summary>
		/// Returns a centered rectangle in image coordinates whose aspect equals the target's, or
		/// null when either size has a zero or negative side. h1 is the image height scaled to the
		/// target aspect. If h1 is wider than the image, the full width is kept and the height is
		/// cut; otherwise the full height is kept and the width is cut. Example: a 200×150 target
		/// (r≈1.333) and a 1920×1080 image give h1=1440, which is not above 1920, so w=1440, x=240
		/// and the result is (240,0,1440,1080).
		/// </summary>
		private static Rectangle? PickRenderBounds(Size targetSize, Mallenom.Primitives.Size imageSize)
		{
			if(imageSize.Width > 0 && imageSize.Height > 0 && targetSize.Width > 0 && targetSize.Height > 0)
			{
				double r = (double)targetSize.Width / targetSize.Height;	// целевой аспект

				double h1 = imageSize.Height * r;
				double w1 = imageSize.Width / r;

				int x = 0, y = 0, w = imageSize.Width, h = imageSize.Height;
				if(h1 > imageSize.Width)
				{
					h = (int)w1;
					y = (imageSize.Height - h) / 2;
				}
				else
				{
					w = (int)h1;
					x = (imageSize.Width - w) / 2;
				}
				return new Rectangle(x, y, w, h);
			}
			return null;
		}

		public DeviceNode DeviceNode { get; }
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if(_isSelected != value)
				{
					_isSelected = value;
					// A selected tile tints the overlay light blue, and the overlay stays visible
					// while selected even after the mouse leaves.
					_hover.Foreground = value ? Color.LightBlue : Color.White;
					_hover.IsVisible = value || IsMouseOver;
				}
			}
		}

		private void OnDeviceNodeStateChanged(object sender, EventArgs e)
		{
			// Posted with BeginInvoke so the child widgets change on the thread that owns the
			// tile, whichever thread raises the event.
			BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
			{
				_message.State = DeviceNode.State;
				_message.IsVisible = DeviceNode.State != DeviceNodeState.None;
			}));
		}

		private void OnSnapshotUpdated(object sender, EventArgs e)
		{
			BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
			{
				// The snapshot reference's monitor is held while its value is read and handed to
				// the display. A null value switches back to the placeholder and drops the crop.
				lock(DeviceNode.Snapshot)
				{
					var data = DeviceNode.Snapshot.Value;
					if(data != null)
					{
						_snapshot.ImageRenderBounds = PickRenderBounds(_snapshot.Size, data.Size);
						_snapshot.UpdateImage(DeviceNode.Snapshot);
						_snapshot.IsVisible = true;

						_noPreview.IsVisible = false;
					}
					else
					{
						_noPreview.IsVisible = true;
						_snapshot.IsVisible = false;
						_snapshot.Clear();
						_snapshot.ImageRenderBounds = null;
					}
				}
			}));
		}

		protected override void OnIsMouseOverChanged(EventArgs e)
		{
			base.OnIsMouseOverChanged(e);
			_hover.IsVisible = IsSelected || IsMouseOver;
			Invalidate();
		}

		protected override void OnRender(Mallenom.Widgets.IWidgetRenderContext context, Point location, System.Drawing.Rectangle clipRectangle)
		{
			if(context is Mallenom.Widgets.GdiPlusRenderContext ctx)
			{
				RenderGdiPlus(ctx.Graphics, location, clipRectangle);
			}
		}

		private void RenderGdiPlus(Graphics graphics, Point location, System.Drawing.Rectangle clipRectangle)
		{
			// Width−1 and Height−1 are used because GDI+ outlines one pixel past the given size,
			// which would push the right and bottom edges out of the tile.
			var rc = new System.Drawing.Rectangle(location.X, location.Y, Width - 1, Height - 1);
			using var pen = new Pen(IsMouseOver ? System.Drawing.SystemColors.Highlight : Color.FromArgb(0x3F, 0x3F, 0x46));
			graphics.DrawRectangle(pen, rc);
		}

		/// <summary>
		/// Scans the ONVIF scopes for the first name scope and the first hardware scope, then
		/// returns the name, else the hardware, else an empty string. The loop stops at a non-empty
		/// name. An empty first name scope still counts as found, so later name scopes are ignored,
		/// and a whitespace-only name falls back to the hardware.
		/// </summary>
		private static string GetDisplayName(ProbeMatch match)
		{
			string friendlyName = null;
			string hardware = null;
			foreach(var scope in match.Scopes)
			{
				if(scope.StartsWith("onvif://www.onvif.org/name/", System.StringComparison.OrdinalIgnoreCase) && friendlyName == null)
				{
					friendlyName = scope.Substring("onvif://www.onvif.org/name/".Length);
					if(friendlyName.Length > 0)
						break;
				}
				if(scope.StartsWith("onvif://www.onvif.org/hardware/", System.StringComparison.OrdinalIgnoreCase) && hardware == null)
				{
					hardware = scope.Substring("onvif://www.onvif.org/hardware/".Length);
				}
			}
			if(!string.IsNullOrWhiteSpace(friendlyName))
				return friendlyName;
			if(!string.IsNullOrWhiteSpace(hardware))
				return hardware;
			return string.Empty;
		}
	}
}
