/*
 * A side panel that lists ONVIF devices found on the network as tiles in a vertical, scrollable
 * stack and reports the tile the user selects. On load it runs one one-second discovery pass. Each
 * response is posted to the UI thread, matched by first address against known nodes, and either
 * marked as found or turned into a new node and tile whose Update starts immediately. After the
 * pass, nodes with a discovery response that were not seen again are removed together with their
 * tiles.
 */
using Mallenom.Onvif;
using Mallenom.Widgets;
using Mallenom.Widgets.Styles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Recar2.Onvif
{
	class DevicesSidebarView : UserControl
	{
		private readonly ScrollViewWidget _svw;
		/// <summary>
		/// Kept in the same order as _tiles.Children, so one index names the same device in both;
		/// OnDiscoveryCompleted relies on this.
		/// </summary>
		private readonly List<DeviceNode> _devices;
		/// <summary>
		/// Nodes seen in the current discovery pass. It is cleared at both the start and the end of
		/// a pass.
		/// </summary>
		private readonly HashSet<DeviceNode> _found;
		private readonly StackPanelWidget _tiles;
		private DeviceTileWidget _selectedTile;
		private IContainer components;

		public event EventHandler SelectedDeviceNodeChanged;

		public DevicesSidebarView()
		{
			InitializeComponent();

			Font = System.Drawing.SystemFonts.MessageBoxFont;

			_devices = new List<DeviceNode>();
			_found = new HashSet<DeviceNode>();

			_tiles = new StackPanelWidget(WidgetFlags.None)
			{
				Orientation = Orientation.Vertical
			};
			_svw = new ScrollViewWidget
			{
				BackColor = WhiteThemeColors.BackgroundColor,
				Layout = new WidgetLayout { Dock = DockStyle.Fill },
				Content = _tiles,
			};
			// Matches the scroll view width and anchors left and right, so the tiles follow
			// horizontal resizing.
			_tiles.Width = _svw.Width;
			_tiles.Layout = new WidgetLayout { Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
			_svw.HorizontalScrollbarVisibility = ScrollBarVisibility.Hidden;
			_svw.VerticalScrollbar.SmallChange = 20;
			_svw.VerticalScrollbar.LargeChange = 20;
			_svw.VerticalScrollbar.Style = MSVSScrollBarStyle.Light;
			new WidgetHostControl
			{
				Dock = DockStyle.Fill,
				Parent = this,
				Widget = _svw,
			};
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateList();
		}

		private async void UpdateList()
		{
			Action<DiscoveredDeviceResponse> handler = OnDeviceDiscovered;
			OnDiscoveryStarted();
			// Discovery callbacks are posted to the control's thread with BeginInvoke, so the
			// lists and widgets are touched from that thread.
			await OnvifDiscovery.DiscoverAsync(response => BeginInvoke(handler, response), TimeSpan.FromSeconds(1));
			OnDiscoveryCompleted();
		}

		private void OnDeviceDiscovered(DiscoveredDeviceResponse response)
		{
			// Linear search by first address. A match is only marked as found, so repeated
			// responses for one device produce one tile.
			for (int i = 0; i < _devices.Count; i++)
				if (_devices[i].DiscoveryResponse != null && _devices[i].DiscoveryResponse.ProbeMatch.Addresses[0] == response.ProbeMatch.Addresses[0])
				{
					_found.Add(_devices[i]);
					return;
				}

			DeviceNode deviceNode = new DeviceNode { DiscoveryResponse = response };
			_found.Add(deviceNode);
			_devices.Add(deviceNode);

			DeviceTileWidget deviceWidget = new DeviceTileWidget(deviceNode);
			deviceWidget.Click += OnDeviceTileClick;
			deviceWidget.Layout = new WidgetLayout { Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
			// The stack panel grows by each tile's height so the scroll view can reach every tile.
			_tiles.Height += deviceWidget.Height;
			_tiles.Children.Add(deviceWidget);
			deviceWidget.Width = _tiles.Width;

			deviceNode.Update();
		}

		private DeviceTileWidget SelectedTile
		{
			get => _selectedTile;
			set
			{
				// Only a real change clears the old tile's IsSelected, sets the new one and raises
				// SelectedDeviceNodeChanged; assigning null deselects.
				if (_selectedTile != value)
				{
					if (_selectedTile != null)
						_selectedTile.IsSelected = false;
					_selectedTile = value;
					if (_selectedTile != null)
						_selectedTile.IsSelected = true;

					SelectedDeviceNodeChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public DeviceNode SelectedDeviceNode => SelectedTile?.DeviceNode;

		private void OnDeviceTileClick(object sender, EventArgs e) =>
			SelectedTile = (DeviceTileWidget)sender;

		private void OnDiscoveryStarted()
		{
			_found.Clear();
		}

		private void OnDiscoveryCompleted()
		{
			// Walks backwards so RemoveAt keeps the remaining indexes valid. Nodes without a
			// discovery response are never removed.
			for (int i = _devices.Count - 1; i >= 0; i--)
				if (_devices[i].DiscoveryResponse != null && !_found.Contains(_devices[i]))
				{
					_devices.RemoveAt(i);
					_tiles.Children.RemoveAt(i);
				}
			_found.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = System.Drawing.SystemColors.Control;
			Name = "DevicesSidebarView";
			Size = new System.Drawing.Size(636, 809);
			ResumeLayout(false);
		}
	}
}
