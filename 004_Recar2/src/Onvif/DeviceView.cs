/*
 * Plays the live stream of one selected device, with a toolbar on top and a video area below. The
 * FFmpeg player is built with a video renderer that hands each decoded frame to OnFrameReceived,
 * which counts the frame for the FPS overlay and shows it. Setting DeviceNode passes the node to
 * the toolbar and restarts playback for the new node's stream. Disposing releases the player, the
 * counter and the allocator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mallenom;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Imaging.Widgets;
using Mallenom.Widgets;

namespace Recar2.Onvif
{
	internal class DeviceView : UserControl, IDeviceNodeView
	{
		private DeviceNode _deviceNode;
		private ImageDataAllocator _allocator;
		private FpsCounter _fpsCounter;
		private FpsWidget _fpsWidget;
		private Mallenom.FFmpeg.Player _player;
		private readonly ToolbarWidget _toolbar;
		private ImageDataDisplayWidget _videoDisplay;
		private Mallenom.FFmpeg.PlaybackComponentsFactoryBuilder _playbackComponentsFactoryBuilder;

		public DeviceView()
		{
			InitializeComponent();

			Font = SystemFonts.MessageBoxFont;

			_fpsCounter = new FpsCounter();
			_allocator = new ImageDataAllocator();
			// Frames are allocated from _allocator, and OnFrameReceived runs once for each frame.
			var videoRendererFactory = VideoRendererImpl.CreateFactory(_allocator, OnFrameReceived);
			_playbackComponentsFactoryBuilder = new Mallenom.FFmpeg.PlaybackComponentsFactoryBuilder()
				.AddVideo(videoRendererFactory);
			var playbackComponentsFactory = _playbackComponentsFactoryBuilder.Build();

			_player = new Mallenom.FFmpeg.Player(playbackComponentsFactory);

			_videoDisplay = new Mallenom.Imaging.Widgets.ImageDataDisplayWidget
			{
				Layout = new WidgetLayout
				{
					Dock = System.Windows.Forms.DockStyle.Fill,
				},
				Smooth = OpenGLDefaults.UseForVideoDisplay,
			};

			_fpsWidget = new FpsWidget
			{
				FpsCounter = _fpsCounter,
				Layout = new WidgetLayout
				{
					Anchor = AnchorStyles.Right | AnchorStyles.Bottom,
				},
			};
			// Placed 5 pixels in from the display's bottom-right corner, using the display's size
			// at this moment; the anchors keep it there afterwards.
			_fpsWidget.Location = new Point(_videoDisplay.Width - _fpsWidget.Width - 5, _videoDisplay.Height - _fpsWidget.Height - 5);
			_fpsWidget.Parent = _videoDisplay;

			_toolbar = new ToolbarWidget
			{
				Layout = new WidgetLayout
				{
					Dock = System.Windows.Forms.DockStyle.Fill,
				}
			};

			new WidgetHostControl
			{
				Dock = DockStyle.Fill,
				Parent = _pnlToolbar,
				Widget = _toolbar,
			};
			// The video host renders with OpenGL only when OpenGLDefaults says so; otherwise it
			// uses GDI+.
			new WidgetHostControl
			{
				Dock = DockStyle.Fill,
				Parent = _pnlVideo,
				Widget = _videoDisplay,
				RenderContextType = OpenGLDefaults.UseForVideoDisplay ? WidgetRenderContextType.OpenGL : WidgetRenderContextType.GdiPlus
			};
		}

		private void ReleaseResources()
		{
			// The player goes first, so no frame it decodes is allocated from a released allocator.
			_player.Dispose();
			_fpsCounter.Dispose();
			_allocator.Dispose();
		}

		private void OnFrameReceived(IReadOnlyReference<ImageData> frameImageData, Mallenom.Framework.IMetadataProvider frameMetadataProvider)
		{
			_fpsCounter.Increment();
			_videoDisplay.UpdateImage(frameImageData);
		}

		[CanBeNull]
		public DeviceNode DeviceNode
		{
			get { return _deviceNode; }
			set
			{
				// Assigning the same node again does not restart the stream.
				if(ReferenceEquals(_deviceNode, value))
					return;
				_deviceNode = value;
				_toolbar.DeviceNode = value;
				ReloadVideoFeed();
			}
		}

		/// <summary>
		/// Captures the node, closes the current stream and gives up if DeviceNode changed during
		/// the await, so only the latest assignment opens a stream. A null node or a null stream
		/// URI leaves the display cleared with nothing playing. Cancellation and other failures
		/// from OpenAsync are caught here and not rethrown.
		/// </summary>
		private async void ReloadVideoFeed()
		{
			var device = DeviceNode;

			await _player.CloseAsync();
			if(!ReferenceEquals(DeviceNode, device))
				return;

			_videoDisplay.Clear();
			var url = DeviceNode?.GetStreamUri();
			if(url != null)
			{
				try
				{
					await _player.OpenAsync(url, new Mallenom.FFmpeg.OpenOptions());
				}
				catch(System.OperationCanceledException)
				{
				}
				catch
				{
					if(!ReferenceEquals(DeviceNode, device))
						return;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				ReleaseResources();
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._pnlToolbar = new System.Windows.Forms.Panel();
			this._pnlVideo = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _pnlToolbar
			// 
			this._pnlToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlToolbar.Location = new System.Drawing.Point(0, 0);
			this._pnlToolbar.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this._pnlToolbar.Name = "_pnlToolbar";
			this._pnlToolbar.Size = new System.Drawing.Size(814, 54);
			this._pnlToolbar.TabIndex = 0;
			// 
			// _pnlVideo
			// 
			this._pnlVideo.BackColor = System.Drawing.Color.White;
			this._pnlVideo.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlVideo.Location = new System.Drawing.Point(0, 56);
			this._pnlVideo.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this._pnlVideo.Name = "_pnlVideo";
			this._pnlVideo.Size = new System.Drawing.Size(814, 555);
			this._pnlVideo.TabIndex = 1;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this._pnlToolbar, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._pnlVideo, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(814, 611);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// DeviceView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "DeviceView";
			this.Size = new System.Drawing.Size(814, 611);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel _pnlToolbar;
		private System.Windows.Forms.Panel _pnlVideo;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	}
}
