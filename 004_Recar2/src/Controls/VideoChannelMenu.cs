using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mallenom;
using Mallenom.Diagnostics.Logs;
using Mallenom.IPL;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using static Mallenom.Verify;
using Mallenom.Video;
using Recar2.Algorithms;
using Recar2.Algorithms.UI;
using Recar2.Core;
using Recar2.Core.UI;
using Recar2.Decisions;
using Recar2.UI.Dialogs;

namespace Recar2.Controls
{
    /// <summary>
    /// Context menu for channel watcher.
    /// </summary>
    public class VideoChannelMenu : ContextMenuStrip
    {
        private static readonly ILog Log = LogManager.GetLog(typeof(VideoChannelMenu));
        private static LocalizationScope LocalizationScope { get; } = new LocalizationScope("Recar2.Core.VideoChannelMenu");

        private readonly KernelUIConfiguration _configuration;
        private readonly ToolStripMenuItem _itemChannelLog;
        private readonly List<ToolStripMenuItem> _videoChannelItems;
        private bool _speedMeasureModifierEnabled;

        /// <summary>
        /// Initializes new instance of the <see cref="VideoChannelMenu"/> class.
        /// </summary>
        /// <param name="controller">
        /// Контроллер отображения видеопотоков.
        /// </param>
        /// <param name="configuration">
        /// Конфигурация виджетов.
        /// </param>
        public VideoChannelMenu(IVideoDisplayController controller, KernelUIConfiguration configuration)
        {
            Argument.IsNotNull(controller, nameof(controller));
            Argument.IsNotNull(configuration, nameof(configuration));

            Controller = controller;
            _configuration = configuration;

            // Subscribing before the items exist is harmless because the handler is only raised
            // later; Dispose removes this handler so the controller does not keep the menu alive.
            Controller.VideoChannelChanged += OnControllerVideoChannelChanged;

            _videoChannelItems = new List<ToolStripMenuItem>();

            // Item properties are assigned inside the initializer, so CreateOverlaysVisibilityMenu
            // runs before Localize and UpdateItemStates; an override must still assign every
            // overlay and camera control item property, or UpdateItemStates throws
            // NullReferenceException.
            Items.AddRange(new ToolStripItem[]
            {
                ShowVideoItem = new ToolStripMenuItem(
                    "%DisplayVideo%", null, OnShowVideoChanged),
                CreateOverlaysVisibilityMenu(controller),

                new ToolStripSeparator(),

                SurveillanceOnlyItem = new ToolStripMenuItem(
                    "%SurveillanceOnly%", null, OnToggleSurveillanceOnly),
                SetupVideoSourceItem = new ToolStripMenuItem(
                    "%SetupVideoSource%", null, OnSetupSource),
                SetupVideoTransformationItem = new ToolStripMenuItem(
                    "%SetupVideoPreprocessingParameters%", null, OnShowVideoTransformSetup),
                SetupPlateSizeItem = new ToolStripMenuItem(
                    "%SetupRecognitionZone%", null, OnSetupPlateSize),
                SetupAlgorithmsItem = new ToolStripMenuItem(
                    "%SetupRecognitionParameters%", null, OnSetupAlgs),
                SetupSpeedMeasureItem = new ToolStripMenuItem(
                    "%SetupSpeedMeasureOnVideo%", null, OnSetupSpeedMeasure),

                new ToolStripSeparator(),

                ShowExtraVideoWindowItem = new ToolStripMenuItem(
                    "%ShowAdditionalVideoWindow%", null, OnNewWindow),
                _itemChannelLog = new ToolStripMenuItem(
                    "%ShowVideoChannelLog%", null, OnChannelLog),

                new ToolStripSeparator(),
            });

            // Texts in percent signs are keys that Localize replaces from the
            // "Recar2.Core.VideoChannelMenu" scope; channel names added later are not localized.
            this.Localize(LocalizationScope);
            UpdateItemStates();
        }

        /// <summary>
        /// Контроллер отображения видеопотоков.
        /// </summary>
        protected IVideoDisplayController Controller { get; }

        /// <summary>
        /// Gets active VideoChannel.
        /// </summary>
        public IVideoChannel VideoChannel => Controller.VideoChannel;

        /// <summary>
        /// Menu item for show/hide channel name on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowChannelNameItem { get; private set; }

        /// <summary>
        /// Menu item for show/hide estimated fps on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowFpsItem { get; private set; }

        /// <summary>
        /// Menu item for show/hide registration number on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowLastRecognizedPlateItem { get; private set; }

        /// <summary>
        /// Menu item for show/hide blocked registration number on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowBlockedPlateItem { get; private set; }

        /// <summary>
        /// Menu item for show/hide decision information on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowDecisionInfoItem { get; private set; }

        /// <summary>
        /// Menu item for show/hide recognition state on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowRecognitionStateItem { get; private set; }

        /// <summary>
        /// Menu item for enabling/disabling surveillance only mode on video channel.
        /// </summary>
        protected ToolStripMenuItem SurveillanceOnlyItem { get; }

        /// <summary>
        /// Menu item for video source setup.
        /// </summary>
        protected ToolStripMenuItem SetupVideoSourceItem { get; }

        /// <summary>
        /// Menu item for plate capture size setup.
        /// </summary>
        protected ToolStripMenuItem SetupPlateSizeItem { get; }

        /// <summary>
        /// Меню для настройки алгоритмов обработки видеопотока.
        /// </summary>
        protected ToolStripMenuItem SetupAlgorithmsItem { get; }

        /// <summary>
        /// Menu item for speed measure setup.
        /// </summary>
        protected ToolStripMenuItem SetupSpeedMeasureItem { get; }

        /// <summary>
        /// Menu item for video transformation setup.
        /// </summary>
        protected ToolStripMenuItem SetupVideoTransformationItem { get; }

        /// <summary>
        /// Menu item for showing an additional video window.
        /// </summary>
        protected ToolStripMenuItem ShowExtraVideoWindowItem { get; }

        /// <summary>
        /// Menu item for show/hide analytics graph on video widget.
        /// </summary>
        protected ToolStripMenuItem ShowMotionGraphItem { get; private set; }

        /// <summary>
        /// Menu item for show/hide video stream.
        /// </summary>
        protected ToolStripMenuItem ShowVideoItem { get; }

        /// <summary>
        /// Menu item for disabling controls overlay.
        /// </summary>
        protected ToolStripMenuItem ShowWidgetsNeverItem { get; private set; }

        /// <summary>
        /// Menu item for showing controls overlay on user's hover.
        /// </summary>
        protected ToolStripMenuItem ShowWidgetsOnHoverItem { get; private set; }

        /// <summary>
        /// Menu item for enabling showing controls overlay.
        /// </summary>
        protected ToolStripMenuItem ShowWidgetsAlwaysItem { get; private set; }

        /// <summary>
        /// Channel selection items.
        /// </summary>
        protected IReadOnlyList<ToolStripMenuItem> VideoChannelItems => _videoChannelItems;

        /// <summary>
        /// Создает меню для управления отображением оверлеев на видео.
        /// </summary>
        /// <param name="controller">
        /// Контроллер отображения видеопотоков.
        /// </param>
        /// <returns>
        /// Созданный компонент меню.
        /// </returns>
        protected virtual ToolStripMenuItem CreateOverlaysVisibilityMenu(IVideoDisplayController controller)
        {
            // Overrides may add items, but the properties set here are read by UpdateItemStates
            // and OnOpened, so each of them has to be assigned.
            return new ToolStripMenuItem("%DisplayOverlays%", null, new ToolStripItem[]
            {
                ShowChannelNameItem = new ToolStripMenuItem(
                    "%VideoChannelName%", null, OnToggleShowVideoChannelName),
                ShowFpsItem = new ToolStripMenuItem(
                    "%FramesPerSecond%", null, OnToggleShowFps),
                ShowRecognitionStateItem = new ToolStripMenuItem(
                    "%ProcessingState%", null, OnToggleDisplayStage),
                ShowLastRecognizedPlateItem = new ToolStripMenuItem(
                    "%RecognizedPlate%", null, OnShowPlateChanged),
                ShowBlockedPlateItem = new ToolStripMenuItem(
                    "%BlockedPlate%", null, OnShowBlockedPlateChanged),
                ShowDecisionInfoItem = new ToolStripMenuItem(
                    "%DecisionInfo%", null, OnToggleShowDecisionInfo),
                ShowMotionGraphItem = new ToolStripMenuItem(
                    "%MotionGraph%", null, OnToggleShowMotionCoefChanged),
                new ToolStripMenuItem(
                    "%CameraControls%", null, new ToolStripItem[]
                    {
                        ShowWidgetsNeverItem = new ToolStripMenuItem(
                            "%AlwaysHide%", null, OnShowWidgetsNever),
                        ShowWidgetsOnHoverItem = new ToolStripMenuItem(
                            "%ShowOnHover%", null, OnShowWidgetsOnHover),
                        ShowWidgetsAlwaysItem = new ToolStripMenuItem(
                            "%AlwaysShow%", null, OnShowWidgetsAlways),
                    }),
            });
        }

        /// <summary>
        /// Updates state of the menu items to match current state of the active VideoChannel.
        /// </summary>
        private void UpdateItemStates()
        {
            // Channel selection items are rebuilt from scratch on every channel change; the old
            // ones are removed from Items first so the list never holds duplicates or stale
            // channels.
            foreach (var item in _videoChannelItems)
            {
                Items.Remove(item);
            }

            _videoChannelItems.Clear();

            // The active channel is cast to the concrete VideoChannel because Intended,
            // ProcessUnit and Kernel are read from it below; an implementation of another type
            // throws InvalidCastException here, while null passes through and disables everything.
            var channel = (VideoChannel)VideoChannel;
            if (channel is null)
            {
                // Disable all menu items.
                ShowChannelNameItem.Enabled = false;
                ShowFpsItem.Enabled = false;
                ShowDecisionInfoItem.Enabled = false;
                ShowRecognitionStateItem.Enabled = false;
                ShowVideoItem.Enabled = false;
                ShowLastRecognizedPlateItem.Enabled = false;
                // Blocked plate visibility always follows the recognized plate item's Enabled
                // state, so the two are switched on and off together.
                ShowBlockedPlateItem.Enabled = ShowLastRecognizedPlateItem.Enabled;
                ShowMotionGraphItem.Enabled = false;

                SurveillanceOnlyItem.Enabled = false;
                SetupVideoSourceItem.Enabled = false;
                SetupPlateSizeItem.Enabled = false;
                SetupVideoTransformationItem.Enabled = false;
                SetupAlgorithmsItem.Enabled = false;
                SetupSpeedMeasureItem.Enabled = false;
                ShowExtraVideoWindowItem.Enabled = false;
                _itemChannelLog.Enabled = false;

                ShowWidgetsNeverItem.Enabled = false;
                ShowWidgetsOnHoverItem.Enabled = false;
                ShowWidgetsAlwaysItem.Enabled = false;
            }
            else
            {
                // Enable all menu items.
                ShowChannelNameItem.Enabled = true;
                ShowFpsItem.Enabled = true;
                ShowDecisionInfoItem.Enabled = true;
                ShowRecognitionStateItem.Enabled = true;
                ShowLastRecognizedPlateItem.Enabled = true;
                ShowBlockedPlateItem.Enabled = ShowLastRecognizedPlateItem.Enabled;
                ShowVideoItem.Enabled = true;
                // Motion graph, surveillance-only, plate size and algorithm setup are available
                // only for channels that are not offline.
                ShowMotionGraphItem.Enabled = channel.Intended != ChannelIntend.OffLine;

                SurveillanceOnlyItem.Enabled = channel.Intended != ChannelIntend.OffLine;
                SetupVideoSourceItem.Enabled = true;
                SetupPlateSizeItem.Enabled = channel.Intended != ChannelIntend.OffLine;
                SetupVideoTransformationItem.Enabled = true;
                SetupAlgorithmsItem.Enabled = channel.Intended != ChannelIntend.OffLine;

                // A channel without a process unit or decision modifier provider has no speed
                // measure modifier.
                if (channel?.ProcessUnit?.DecisionModifierProvider is { } modifierProvider)
                {
                    _speedMeasureModifierEnabled = modifierProvider.CheckModifier("SpeedMeasureFactory");
                }
                else
                    _speedMeasureModifierEnabled = false;

	            // Speed measure setup needs both a live channel and the "SpeedMeasureFactory"
	            // modifier; OnOpened recomputes it from the video source and the same cached flag.
	            SetupSpeedMeasureItem.Enabled =
		            channel.Intended != ChannelIntend.OffLine && _speedMeasureModifierEnabled;
                ShowExtraVideoWindowItem.Enabled = true;
                _itemChannelLog.Enabled = true;

                ShowWidgetsNeverItem.Enabled = true;
                ShowWidgetsOnHoverItem.Enabled = true;
                ShowWidgetsAlwaysItem.Enabled = true;

                // Update list of channel selection items.
                foreach (var otherChannel in channel.Kernel.VideoChannels)
                {
                    var channelItem = new ToolStripMenuItem(otherChannel.ChannelName, null, OnSelectVideoChannel)
                    {
                        Tag = otherChannel,
                        Checked = otherChannel == channel,
                    };

                    _videoChannelItems.Add(channelItem);
                    Items.Add(channelItem);
                }
            }
        }

        #region Methods

        /// <inheritdoc/>
        protected override void OnOpened(EventArgs args)
        {
            // OnOpened runs each time the menu is shown and overrides the Enabled states that
            // UpdateItemStates set for the source, transformation, speed measure and plate size
            // items, so those four follow the current image source rather than the channel switch
            // alone.
            var hasVideoSource = VideoChannel?.ImageSource != null;

            if (VideoChannel != null)
            {
                SurveillanceOnlyItem.Checked = VideoChannel.SurveillanceOnly;
            }

            SetupVideoSourceItem.Enabled = hasVideoSource;
            SetupVideoTransformationItem.Enabled = hasVideoSource;
            // The cached modifier flag is reused here, so the item is enabled only if the last
            // refresh in UpdateItemStates found the modifier and the channel is not offline and
            // has an image source right now.
            SetupSpeedMeasureItem.Enabled = hasVideoSource && _speedMeasureModifierEnabled &&
                VideoChannel.Intended != ChannelIntend.OffLine;
            // Plate size setup is recomputed from the channel intent only; an offline channel
            // keeps it disabled even when it has a video source.
            SetupPlateSizeItem.Enabled = VideoChannel != null && VideoChannel.Intended != ChannelIntend.OffLine;

            ShowChannelNameItem.Checked = Controller.ShowChannelName;
            ShowLastRecognizedPlateItem.Checked = Controller.ShowRecognizedNumber;
            ShowBlockedPlateItem.Checked = Controller.ShowBlockedNumber;
            ShowDecisionInfoItem.Checked = Controller.ShowDecisionInfo;
            ShowRecognitionStateItem.Checked = Controller.ShowRecognitionStage;
            ShowVideoItem.Checked = Controller.ShowVideoStream;
            ShowMotionGraphItem.Checked = Controller.ShowMotionData;
            ShowFpsItem.Checked = Controller.ShowFps;

            ShowWidgetsNeverItem.Checked = Controller.VideoSourceWidgetsVisibility == OverlayVisibility.Never;
            ShowWidgetsOnHoverItem.Checked = Controller.VideoSourceWidgetsVisibility == OverlayVisibility.OnHover;
            ShowWidgetsAlwaysItem.Checked = Controller.VideoSourceWidgetsVisibility == OverlayVisibility.Always;

            // Item texts are refreshed from the channels on every opening, so a channel renamed
            // after the list was built shows its current name without rebuilding the items.
            foreach (var videoChannelItem in _videoChannelItems)
            {
                var ch = (IVideoChannel)videoChannelItem.Tag;
                videoChannelItem.Text = ch.ChannelName;
            }

            base.OnOpened(args);
        }

        /// <summary>
        /// Creates new video window with selected video channel's name as title.
        /// </summary>
        protected virtual void ShowExtraVideoWindow()
        {
            // Failures other than critical ones are logged and swallowed so that a faulty dialog
            // or window does not bring down the UI thread; the same pattern is used by every
            // action below.
            try
            {
                // No null check is made here; the item that calls this is enabled only when a
                // channel is active.
                VideoChannel.ShowVideoWindow(_configuration);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.ShowVideoWindow() failed.", ex);
            }
        }

        /// <summary>
        /// Создает контекст настройки алгоритма предварительного преобразования кадров видеопотока.
        /// </summary>
        /// <returns>
        /// Созданный контекст настройки алгоритма предварительного преобразования кадров видеопотока.
        /// </returns>
        protected virtual ConvenientAlgorithmSetupContext CreateConvenientMatrixPreparationSetupContext()
        {
            // Returning null from an override cancels the plate size setup without an error.
            return VideoChannel.CreateDefaultCaptureAreaAndPlateSizeSetupContext(_configuration.ConvenientAlgorithmConfiguration);
        }

        /// <summary>
        /// Создает контекст для настройки предварительного преобразования.
        /// </summary>
        /// <returns>
        /// The <see cref="ImageTransformSetupContext"/>.
        /// </returns>
        protected virtual ImageTransformSetupContext CreateImageTransformSetupContext()
        {
            return VideoChannel.CreateDefaultImageTransformSetupContext();
        }

        /// <summary>
        /// Отображает или скрывает распознанный регистрационный знак.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать последний регистрационный знак на экране.
        /// </param>
        protected virtual void SetLastRecognizedPlateVisibility(bool visible)
        {
            Controller.ShowRecognizedNumber = visible;
        }

        /// <summary>
        /// Отображает или скрывает блокированный регистрационный знак.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать блокированный регистрационный знак.
        /// </param>
        protected virtual void SetBlockedPlateVisibility(bool visible)
        {
            Controller.ShowBlockedNumber = visible;
        }

        /// <summary>
        /// Отображает или скрывает имя видео канала.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать имя видео канала.
        /// </param>
        protected virtual void SetVideoChannelNameVisibility(bool visible)
        {
            Controller.ShowChannelName = visible;
        }

        /// <summary>
        /// Отображает или скрывает количество кадров в секунду.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать количество кадров в секунду.
        /// </param>
        protected virtual void SetFpsVisibility(bool visible)
        {
            Controller.ShowFps = visible;
        }

        /// <summary>
        /// Отображает или скрывает информацию о распознавании.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать информацию о распознавании.
        /// </param>
        protected virtual void SetDecisionInfoVisibility(bool visible)
        {
            Controller.ShowDecisionInfo = visible;
        }

        /// <summary>
        /// Отображает или скрывает информацию о шаге обработки кадра.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать информацию о шаге обработки кадра.
        /// </param>
        protected virtual void SetRecognitionStateVisibility(bool visible)
        {
            Controller.ShowRecognitionStage = visible;
        }

        /// <summary>
        /// Отображает или скрывает график анализа видеопотрока.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать последний график анализа видеопотрока.
        /// </param>
        protected virtual void SetMotionGraphVisibility(bool visible)
        {
            Controller.ShowMotionData = visible;
        }

        /// <summary>
        /// Скрывает или показывает видео.
        /// </summary>
        /// <param name="visible">
        /// True - отображать, False - скрывать.
        /// </param>
        protected virtual void SetVideoVisibility(bool visible)
        {
            Controller.ShowVideoStream = visible;
        }

        /// <summary>
        /// Переключает видео канал в режим без регистрации.
        /// </summary>
        /// <param name="surveillanceOnly">
        /// <see langword="true"/> для включения режима наблюдения без регистрации;
        /// <see langword="false"/> для включения режима распознавания и выдачи решений.
        /// </param>
        protected virtual void SetSurveillanceOnly(bool surveillanceOnly)
        {
            // Without an active channel the request is ignored.
            if (VideoChannel == null)
            {
                return;
            }

            try
            {
                VideoChannel.SurveillanceOnly = surveillanceOnly;
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.SurveillanceOnly setter failed.", ex);
            }
        }

        /// <summary>
        /// Выводит окно настройки источника видеосигнала.
        /// </summary>
        protected virtual void ShowSetupVideoSourceWindow()
        {
            // Source setup needs an existing image source; with none the call does nothing, which
            // matches the item being disabled in OnOpened.
            if (VideoChannel?.ImageSource == null)
            {
                return;
            }

            try
            {
                VideoChannel.SetupVideoSource(SourceControl);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.SetupVideoSource() failed.", ex);
            }
        }

        /// <summary>
        /// Выводит окно для задания размеров схватываемой зоны.
        /// </summary>
        protected virtual void ShowSetupPlateSizeWindow()
        {
            if (VideoChannel?.ImageSource is null)
            {
                return;
            }

            try
            {
                var setupContext = CreateConvenientMatrixPreparationSetupContext();

                // A null context means there is nothing to set up, and the dialog is skipped.
                if (setupContext is null)
                {
                    return;
                }

                VideoChannel.SetupCaptureAreaAndPlateSize(setupContext, SourceControl);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.SetupCaptureAreaAndPlateSize() failed.", ex);
            }
        }

        /// <summary>
        /// Выводит окно для задания размеров участка для измерения скорости на видеоканале.
        /// </summary>
        protected virtual void ShowSetupSpeedMeasure()
        {
            if (VideoChannel?.ImageSource is null)
            {
                return;
            }

            try
            {
                VideoChannel.CreateAreaSpeedMeasure(SourceControl);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.SetupCaptureAreaAndPlateSize() failed.", ex);
            }
        }

        /// <summary>
        /// Выводит окно настройки алгоритмов распознавания.
        /// </summary>
        protected virtual void ShowSetupAlgorithmsWindow()
        {
            if (VideoChannel is null)
            {
                return;
            }

            try
            {
                VideoChannel.ShowAlgsSetupForm(SourceControl);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("Ошибка вызова формы настройки алгоритмов.", ex);
            }
        }

        /// <summary>
        /// Отображает окно журнала канала видеонаблюдения.
        /// </summary>
        protected virtual void ShowVideoChannelLogWindow()
        {
            if (VideoChannel is null)
            {
                return;
            }

            try
            {
                VideoChannel.ShowLogWindow();
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.ShowLogWindow() failed.", ex);
            }
        }

        /// <summary>
        /// Выводит окно настройки предварительного преобразования видеопотока.
        /// </summary>
        protected virtual void ShowVideoTransformSetupWindow()
        {
            // Unlike the other setup methods, this one does not check for a channel first; a null
            // channel surfaces as an exception that the catch logs.
            try
            {
                var setupContext = CreateImageTransformSetupContext();

                // A null context from CreateImageTransformSetupContext skips the dialog.
                if (setupContext is null)
                {
                    return;
                }

                VideoChannel.SetupTransformation(setupContext, SourceControl);
            }
            catch (Exception ex) when (!ex.IsCritical())
            {
                Log.Error("VideoChannel.SetupTransformation() failed.", ex);
            }
        }

        /// <summary>
        /// Устанавливает активный видео канал.
        /// </summary>
        /// <param name="videoChannel">
        /// Новый активный видео канал.
        /// </param>
        protected virtual void SetActiveVideoChannel(IVideoChannel videoChannel)
        {
            // Assigning the controller's channel raises VideoChannelChanged, which rebuilds the
            // channel items through UpdateItemStates.
            Controller.VideoChannel = videoChannel;
        }

        /// <summary>
        /// Устанавливает видимость управляющих виджетов.
        /// </summary>
        /// <param name="overlayVisibility">
        /// Требуемая видимость управляющих виджетов.
        /// </param>
        protected virtual void SetVideoSourceWidgetsVisibility(OverlayVisibility overlayVisibility)
        {
            Controller.VideoSourceWidgetsVisibility = overlayVisibility;
        }

        #endregion

        #region Event handlers

        private void OnShowWidgetsNever(object sender, EventArgs e)
        {
            SetVideoSourceWidgetsVisibility(OverlayVisibility.Never);
        }

        private void OnShowWidgetsAlways(object sender, EventArgs e)
        {
            SetVideoSourceWidgetsVisibility(OverlayVisibility.Always);
        }

        private void OnShowWidgetsOnHover(object sender, EventArgs e)
        {
            SetVideoSourceWidgetsVisibility(OverlayVisibility.OnHover);
        }

        private void OnControllerVideoChannelChanged(object sender, EventArgs args)
        {
            UpdateItemStates();
        }

        /// <summary>
        /// Each toggle inverts the controller's current value rather than the item's Checked state,
        /// because Checked is only synced from the controller in OnOpened.
        /// </summary>
        private void OnShowPlateChanged(object sender, EventArgs e)
		{
            SetLastRecognizedPlateVisibility(!Controller.ShowRecognizedNumber);
        }

        private void OnShowBlockedPlateChanged(object sender, EventArgs e)
        {
            SetBlockedPlateVisibility(!Controller.ShowBlockedNumber);
        }

        private void OnToggleShowVideoChannelName(object sender, EventArgs e)
        {
            SetVideoChannelNameVisibility(!Controller.ShowChannelName);
        }

        private void OnToggleShowFps(object sender, EventArgs e)
        {
            SetFpsVisibility(!Controller.ShowFps);
        }

        private void OnToggleShowDecisionInfo(object sender, EventArgs e)
        {
            SetDecisionInfoVisibility(!Controller.ShowDecisionInfo);
        }

        private void OnToggleDisplayStage(object sender, EventArgs e)
        {
            SetRecognitionStateVisibility(!Controller.ShowRecognitionStage);
        }

        private void OnToggleShowMotionCoefChanged(object sender, EventArgs e)
        {
            SetMotionGraphVisibility(!Controller.ShowMotionData);
        }

        private void OnToggleSurveillanceOnly(object sender, EventArgs e)
        {
            // This reads VideoChannel before SetSurveillanceOnly can check it for null; the item
            // is disabled when no channel is active.
            SetSurveillanceOnly(!VideoChannel.SurveillanceOnly);
        }

        private void OnShowVideoChanged(object sender, EventArgs e)
        {
            SetVideoVisibility(!Controller.ShowVideoStream);
        }

        private void OnSetupSource(object sender, EventArgs e)
        {
            ShowSetupVideoSourceWindow();
        }

        private void OnSetupPlateSize(object sender, EventArgs args)
        {
            ShowSetupPlateSizeWindow();
        }

        private void OnSetupAlgs(object sender, EventArgs e)
        {
            ShowSetupAlgorithmsWindow();
        }

        private void OnSetupSpeedMeasure(object sender, EventArgs args)
        {
            ShowSetupSpeedMeasure();
        }

        private void OnNewWindow(object sender, EventArgs e)
        {
            ShowExtraVideoWindow();
        }

        private void OnChannelLog(object sender, EventArgs e)
        {
            ShowVideoChannelLogWindow();
        }

        private void OnShowVideoTransformSetup(object sender, EventArgs e)
        {
            ShowVideoTransformSetupWindow();
        }

        private void OnSelectVideoChannel(object sender, EventArgs e)
        {
            // The Tag is cast to the concrete VideoChannel even though the parameter accepts any
            // IVideoChannel; Tags are set from kernel channels in UpdateItemStates.
            var ch = (VideoChannel)((ToolStripMenuItem)sender).Tag;
            SetActiveVideoChannel(ch);
        }

        #endregion

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the controller event subscription is released; the items themselves are
                // disposed by the base class.
                Controller.VideoChannelChanged -= OnControllerVideoChannelChanged;
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Предоставляет данные для события, возникающего в виджете видеопотока
    /// после смены источника видео виджетом настройки источника видео.
    /// </summary>
    internal class VideoSourceSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="VideoSourceSelectedEventArgs"/>.
        /// </summary>
        /// <param name="videoSourceInfo">
        /// Информация об источнике видео.
        /// </param>
        /// <param name="videoSource">
        /// Созданный источник видео.
        /// </param>
        public VideoSourceSelectedEventArgs(VideoSourceInfo videoSourceInfo, IImageSource videoSource)
        {
            // VideoSource may be null when the second constructor is used, which carries the
            // source information only.
            VideoSourceInfo = videoSourceInfo;
            VideoSource = videoSource;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="VideoSourceSelectedEventArgs"/>.
        /// </summary>
        /// <param name="videoSourceInfo">
        /// Информация об источнике видео.
        /// </param>
        public VideoSourceSelectedEventArgs(VideoSourceInfo videoSourceInfo)
        {
            VideoSourceInfo = videoSourceInfo;
        }

        /// <summary>
        /// Информация об источнике видео.
        /// </summary>
        public VideoSourceInfo VideoSourceInfo { get; }

        /// <summary>
        /// Источник видео, который был выбран пользователем
        /// для получения видеопотока по завершении работы
        /// виджета выбора и установки параметров канала видеосигнала.
        /// </summary>
        public IImageSource VideoSource { get; }
    }
}
