/*
 * Builds the overlay layer drawn over one video channel: a motion graph, the status row, the plate
 * image, decision information, the FPS counter, the channel name and interactive video source
 * controls. The constructor places these children from the widget's size at that moment and from
 * their anchors; after that, size events keep the plate image, the decision info and the source
 * controls in place. The source controls are shown always, never, or only while the mouse is over
 * the widget, following VideoSourceWidgetsVisibility. Channel assignment reaches each child that
 * derives from VideoChannelWidgetBase through the base setter.
 */
using Mallenom;
using Mallenom.Framework;
using Mallenom.GdiPlus;
using Mallenom.Widgets;
using Recar2.Core;
using Recar2.Core.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Recar2.Controllers.Widgets
{
    /// <summary>
    ///     Overlay widgets set of the video channel.
    /// </summary>
    internal sealed class VideoOverlaysWidget : VideoChannelWidgetBase
    {
        #region Lifetime

        public VideoOverlaysWidget()
            : base(WidgetFlags.StandardMouseHandling)
        {
            Layout = new WidgetLayout {Dock = DockStyle.Fill};

            // This sets the field, not the property, so the setter's switch does not run. The
            // source controls keep their own initial visibility until the mouse state or the mode
            // changes.
            _videoSourceWidgetsVisibility = OverlayVisibility.OnHover;

            var margins = new Size(5, 5).Rescale(DpiConverter.DefaultToCurrent);

            VideoChannelStatus = new VideoChannelStatusWidget
            {
                Layout = new WidgetLayout {Anchor = AnchorStyles.Bottom | AnchorStyles.Right}
            };
            // The status row sits in the bottom-right corner, inset by the scaled margin, and its
            // anchors keep it there when the overlay resizes.
            VideoChannelStatus.Location = new Point(Width - VideoChannelStatus.Width - margins.Width,
                Height - VideoChannelStatus.Height - margins.Height);

            PlateImage = new PlateImageWidget
            {
                Location = new Point(15, 18)
            };
            // Hiding or showing the plate image moves the decision info up or down.
            PlateImage.IsVisibleChanged += OnIsVisiblePlateImageChanged;

            DecisionInfo = new DecisionInfoWidget
            {
                Layout = new WidgetLayout {Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom}
            };

            Fps = new VideoChannelFpsWidget
            {
                Layout = new WidgetLayout {Anchor = AnchorStyles.Bottom | AnchorStyles.Left}
            };
            Fps.Location = new Point(margins.Width, Height - Fps.Height - margins.Height);

            VideoChannelName = new VideoChannelNameLabelWidget
            {
                Layout = new WidgetLayout {Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top},
                Width = Width
            };

            VideoSourceControls = new InteractiveVideoSourceWidget
            {
                Layout = new WidgetLayout {Anchor = AnchorStyles.Top | AnchorStyles.Right}
            };
            // The source controls are placed once their size is known, because their width is
            // needed to right-align them.
            VideoSourceControls.SizeChanged += OnVideoSourceControlsSizeChanged;

            MotionGraph = new MotionGraphWidget
            {
                Layout = new WidgetLayout {Dock = DockStyle.Fill}
            };

            Children.Add(MotionGraph);
            Children.Add(VideoChannelStatus);
            Children.Add(PlateImage);
            Children.Add(DecisionInfo);
            Children.Add(Fps);
            Children.Add(VideoChannelName);
            Children.Add(VideoSourceControls);
        }

        private void OnVideoSourceControlsSizeChanged(object sender, EventArgs e)
        {
            var controlSize = VideoSourceControls.Size;

            // A zero or negative size means there is nothing to place yet.
            if (controlSize.Width <= 0 || controlSize.Height <= 0)
                return;

            var margins = new Size(5, 5).Rescale(DpiConverter.DefaultToCurrent);
            // Places the controls in the top-right corner, inset by the scaled margin. Width here
            // is the overlay's width when the controls resize; the top and right anchors keep that
            // spot on later overlay resizes.
            VideoSourceControls.Location = new Point(Width - controlSize.Width - margins.Width, margins.Height);
        }

        #endregion

        #region Base

        [NotNull]
        public VideoChannelStatusWidget VideoChannelStatus { get; }

        [NotNull]
        public PlateImageWidget PlateImage { get; }

        [NotNull]
        public DecisionInfoWidget DecisionInfo { get; }

        [NotNull]
        public VideoChannelFpsWidget Fps { get; }

        [NotNull]
        public VideoChannelNameLabelWidget VideoChannelName { get; }

        [NotNull]
        public InteractiveVideoSourceWidget VideoSourceControls { get; }

        [NotNull]
        public MotionGraphWidget MotionGraph { get; }

        #endregion

        #region State

        public OverlayVisibility VideoSourceWidgetsVisibility
        {
            get => _videoSourceWidgetsVisibility;
            set
            {
                if (_videoSourceWidgetsVisibility != value)
                {
                    _videoSourceWidgetsVisibility = value;

                    // This applies only when the mode changes. OnHover takes the mouse state at
                    // that moment, and OnIsMouseOverChanged follows it from then on.
                    switch (value)
                    {
                        case OverlayVisibility.Always:
                            VideoSourceControls.IsVisible = true;
                            break;
                        case OverlayVisibility.Never:
                            VideoSourceControls.IsVisible = false;
                            break;
                        case OverlayVisibility.OnHover:
                            VideoSourceControls.IsVisible = IsMouseOver;
                            break;
                    }
                }
            }
        }

        private OverlayVisibility _videoSourceWidgetsVisibility;

        #endregion

        private Size GetPlateImageSize()
        {
            var minSize = 120 /*px*/;

            // From 360 px wide the plate takes a third of the width, otherwise half; both branches
            // give a width-to-height ratio of 4.75. At 720 px wide the plate is 240 by 50
            // (720/14.25 = 50.5, truncated); at 300 px it is 150 by 31.
            if (Width >= minSize * 3)
            {
                return new Size(Width / 3, (int)(Width / 14.25));
            }

            return new Size(Width / 2, (int)(Width / 9.5));
        }

        private Point GetDecisionInfoLocation()
        {
            if (!PlateImage.IsVisible)
            {
                // With the plate hidden, the decision info takes the plate's place; otherwise it
                // sits 2 px below the plate.
                return new Point(PlateImage.Location.X, PlateImage.Location.Y);

            }
            else
            {
                return new Point(PlateImage.Location.X, PlateImage.Location.Y + PlateImage.Size.Height + 2);
            }
        }

        private Size GetDecisionInfoSize()
        {
            // The decision info is as large as the whole overlay and is only offset by its
            // location.
            return new Size(Width, Height);
        }

        protected override void OnIsMouseOverChanged(EventArgs e)
        {
            if (VideoSourceWidgetsVisibility == OverlayVisibility.OnHover)
            {
                VideoSourceControls.IsVisible = IsMouseOver;
            }
            base.OnIsMouseOverChanged(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The plate size is set first because the decision info location reads the plate's
            // height.
            PlateImage.Size = GetPlateImageSize();
            DecisionInfo.Location = GetDecisionInfoLocation();
            DecisionInfo.Size = GetDecisionInfoSize();
            base.OnSizeChanged(e);
        }

        private void OnIsVisiblePlateImageChanged(object sender, EventArgs args)
        {
            DecisionInfo.Location = GetDecisionInfoLocation();
        }
    }
}
