/*
 * Shows one video channel in a top-most tool window with no control box. A FrameImage fills the
 * client area, and a FrameImageVideoDisplayController feeds it frames; the controller is created
 * in the Load handler and disposed in FormClosed. Dragging with the left mouse button on the image
 * moves the window unless it is locked, and locking also pins its size. LoadConfiguration and
 * SaveConfiguration keep the window bounds and display options under a storage node named after
 * the channel Id. Both of those methods use the controller, so they must run after the form has
 * loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mallenom;
using Mallenom.Imaging;
using Mallenom.Storage;
using Recar2.Core;
using Recar2.Core.UI;

namespace Recar2.UI;

internal sealed class VideoChannelForm : Form
{
    private readonly FrameImage _image;
    private readonly IVideoChannel _videoChannel;

    /// <summary>
    /// These hold the press point in image coordinates, used to compute the offset while dragging.
    /// </summary>
    private int _mouseDownX, _mouseDownY;

    private bool _windowLocked;
    private bool _mouseButtonPressed;

    private FrameImageVideoDisplayController _displayController;

    private readonly FrameImageVideoDisplayControllerConfiguration _displayControllerConfiguration;

    private readonly KernelUIConfiguration _kernelUIConfiguration;

    private IContainer components;

    public VideoChannelForm(IVideoChannel videoChannel)
    {
        Verify.Argument.IsNotNull(videoChannel);

        _videoChannel = videoChannel;

        InitializeComponent();

        _kernelUIConfiguration = new KernelUIConfiguration();
        _displayControllerConfiguration = new FrameImageVideoDisplayControllerConfiguration();

        // The image starts at the client size and is anchored on all sides, so it follows the
        // form's size. Setting Parent adds it to this form's controls.
        _image = new FrameImage
                 {
                     FastDraw = false,
                     SizeMode = ImageSizeMode.ZoomToFit,
                     DoubleBuffer = true,
                     Size = ClientSize,
                     Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                     Parent = this,
                     Renderer = ImageRenderer.Software
                 };

        _image.MouseDown += _image_MouseDown;
        _image.MouseUp += _image_MouseUp;
        _image.MouseMove += _image_MouseMove;
    }

    // Устанавливает или снимает защиту окна.
    public void SetWindowLocked(bool value)
    {
        _windowLocked = value;

        // Setting the minimum and maximum size to the current size stops the user from resizing.
        // Size.Empty removes both limits again.
        if (value)
        {
            MinimumSize = Size;
            MaximumSize = Size;
        }
        else
        {
            MinimumSize = Size.Empty;
            MaximumSize = Size.Empty;
        }
    }

    public void LoadConfiguration(IObjectStorageReader reader)
    {
        Verify.Argument.IsNotNull(reader);

        // The node name ends in the channel Id, for example "VideoChannelForm2" for channel 2. If
        // the node is absent, neither the bounds nor the display options change.
        var channelReader = reader.TryGetChildStorage($"VideoChannelForm{_videoChannel.Id}");

        if (channelReader is not null)
        {
            var positionReader = channelReader.TryGetChildStorage("Position");

            if (positionReader is not null)
            {
                // Missing attributes fall back to a cascade offset: channel 3 opens at (60, 60)
                // with size 384 by 288.
                var x = positionReader.TryReadAttribute("X", 20 * _videoChannel.Id);
                var y = positionReader.TryReadAttribute("Y", 20 * _videoChannel.Id);
                var width = positionReader.TryReadAttribute("Width", 384);
                var height = positionReader.TryReadAttribute("Height", 288);

                SetBounds(x, y, width, height, BoundsSpecified.All);
            }

            // Options are read from the channel node itself, next to Position. ApplyTo verifies
            // that _displayController is not null, so this call fails if it runs before the Load
            // handler.
            _displayControllerConfiguration.Load(channelReader);
            _displayControllerConfiguration.ApplyTo(_displayController);
        }
    }

    public void SaveConfiguration(IObjectStorageWriter writer)
    {
        Verify.Argument.IsNotNull(writer);

        var channelWriter = writer.BeginChildObject($"VideoChannelForm{_videoChannel.Id}");

        var positionWriter = channelWriter.BeginChildObject("Position");
        positionWriter.WriteAttribute("X", Location.X);
        positionWriter.WriteAttribute("Y", Location.Y);
        positionWriter.WriteAttribute("Width", Width);
        positionWriter.WriteAttribute("Height", Height);
        channelWriter.EndChildObject(positionWriter);

        // The configuration object is refreshed from the live controller first. Otherwise it would
        // save the values from the last Load, or the defaults. Save then writes only the options
        // that differ from the defaults.
        _displayControllerConfiguration.FetchFrom(_displayController);
        _displayControllerConfiguration.Save(channelWriter);

        writer.EndChildObject(channelWriter);
    }

    private void VideoChannelForm_Load(object sender, EventArgs args)
    {
        // Creating the controller here ties its lifetime to Load and FormClosed; it is disposed in
        // VideoChannelForm_FormClosed.
        _displayController = new FrameImageVideoDisplayController(_image, _kernelUIConfiguration)
                             {
                                 VideoChannel = _videoChannel,
                                 ShowContextMenu = true
                             };
    }

    private void VideoChannelForm_FormClosed(object sender, FormClosedEventArgs args)
    {
        _displayController.Dispose();
    }

    private void _image_MouseDown(object sender, MouseEventArgs args)
    {
        // While locked, a press never starts a drag.
        if (!_windowLocked)
        {
            // Проверка нажатия левой кнопки мыши.
            if (args.Button == MouseButtons.Left)
            {
                // Запоминаем координаты точки нажатия.
                _mouseDownX = args.X;
                _mouseDownY = args.Y;
                _mouseButtonPressed = true;
            }
        }
    }

    private void _image_MouseUp(object sender, MouseEventArgs args)
    {
        if (!_windowLocked)
        {
            if (args.Button == MouseButtons.Left)
            {
                _mouseButtonPressed = false;
            }
        }
    }

    private void _image_MouseMove(object sender, MouseEventArgs args)
    {
        if (!_windowLocked)
        {
            if (_mouseButtonPressed)
            {
                // Перемещаем окно.
                if (args.Button == MouseButtons.Left)
                {
                    // The image moves with the form, so the cursor's position relative to the
                    // image stays offset from the press point. Adding that offset moves the window
                    // under the cursor: a press at (100, 50) followed by a move to (110, 47)
                    // shifts the form by +10 and -3.
                    Left += args.X - _mouseDownX;
                    Top += args.Y - _mouseDownY;
                }
            }
        }
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        // 
        // VideoChannelForm
        // 
        AutoScaleMode = AutoScaleMode.None;
        ClientSize = new Size(284, 264);
        ControlBox = false;
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "VideoChannelForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        TopMost = true;
        FormClosed += VideoChannelForm_FormClosed;
        Load += VideoChannelForm_Load;
        ResumeLayout(false);
    }

    #endregion
}
