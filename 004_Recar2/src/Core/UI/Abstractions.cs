using System;
using System.Drawing;
using Mallenom;
using Mallenom.Imaging;
using Mallenom.Video;

namespace Recar2.Core.UI
{
	/// <summary>
	/// Implements behavior of video overlays and processes input for one video source.
	/// </summary>
	public interface IVideoDisplayController
	{
		#region Events

		/// <summary>
		/// Fires whenever new video source is selected.
		/// </summary>
		event EventHandler VideoChannelChanged;

		#endregion Events

		#region Properties

		/// <summary>
		/// Gets or sets current video channel.
		/// </summary>
		IVideoChannel VideoChannel { get; set; }

		/// <summary>
		/// Gets or sets whether to show channel name overlay.
		/// </summary>
		bool ShowChannelName { get; set; }

		/// <summary>
		/// Gets or sets whether to show context menu overlay.
		/// </summary>
		bool ShowContextMenu { get; set; }

		/// <summary>
		/// Gets or sets whether to show decision info overlay.
		/// </summary>
		bool ShowDecisionInfo { get; set; }

		/// <summary>
		/// Gets or sets whether to show frame rate overlay.
		/// </summary>
		bool ShowFps { get; set; }

		/// <summary>
		/// Gets or sets whether to show motion detection overlay.
		/// </summary>
		bool ShowMotionData { get; set; }

		/// <summary>
		/// Gets or sets whether to show arm recognition stage overlay.
		/// </summary>
		bool ShowRecognitionStage { get; set; }

		/// <summary>
		/// Gets or sets whether to show recognized number overlay.
		/// </summary>
		bool ShowRecognizedNumber { get; set; }
		/// <summary>
		/// Gets or sets whether to show blocked number overlay.
		/// </summary>
		bool ShowBlockedNumber { get; set; }

		/// <summary>
		/// Gets or sets whether to show video stream.
		/// </summary>
		bool ShowVideoStream { get; set; }

		/// <summary>
		/// Gets or sets an overlay visibility mode.
		/// </summary>
		OverlayVisibility VideoSourceWidgetsVisibility { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// If a video source is IP camera, determines whether to process double click or use a default behavior.
		/// </summary>
		/// <param name="location">Mouse location.</param>
		bool ShouldProcessDoubleClick(Point location);

		#endregion Methods
	}

	/// <summary>
	/// Specifies video source overlays visibility.
	/// </summary>
	public enum OverlayVisibility
	{
		/// <summary>
		/// Overlays are never visible.
		/// </summary>
		Never,

		/// <summary>
		/// Overlays are only visible if mouse moves over. 
		/// </summary>
		OnHover,

		/// <summary>
		/// Overlays are always visible.
		/// </summary>
		Always
	}
}
