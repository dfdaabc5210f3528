using System;
using System.Collections.Generic;
using Mallenom;
using Mallenom.Diagnostics.Logs;
using Mallenom.Imaging;
using Mallenom.Video.Controls;
using Recar2.Core;
using Recar2.Core.UI;

namespace Recar2.Controls;

/// <summary>
///   Represents the <see cref="VideoGridControl"/> inherited class with an initial state
///   and multi-grid output display support.
/// </summary>
internal class MultiVideoControl : VideoGridControl
{
  private static readonly ILog Log = LogManager.GetCurrentClassLog();

  private readonly Kernel _kernel;
  private readonly KernelUIConfiguration _configuration;
  private readonly Dictionary<ExtFrameImage, FrameImageVideoDisplayController> _controllers;

  /// <summary>
  ///   Initializes a new instance of the <see cref="MultiVideoControl"/> class.
  /// </summary>
  /// <param name="kernel">The instantiated kernel.</param>
  /// <param name="configuration">The kernel UI configuration.</param>
  /// <param name="channelId">The initial channel index.</param>
  public MultiVideoControl(Kernel kernel, KernelUIConfiguration configuration, int channelId)
  {
    Verify.Argument.IsNotNull(kernel, nameof(kernel));

    _kernel = kernel;
    _configuration = configuration;
    _controllers = new Dictionary<ExtFrameImage, FrameImageVideoDisplayController>();

    // The starting state counts both Run and Running as processing, whereas the start and stop
    // handlers count only Running.
    IsProcessing = _kernel.State == KernelState.Run || _kernel.State == KernelState.Running;
    ShowRecordingControls = false;

    // Only the selected slot takes the initial channel, and it must be set before the loop below
    // so its controller binds to that channel.
    if (SelectedSlot != null)
    {
      ((ExtFrameImage) SelectedSlot.Control).ChannelId = channelId;
    }

    foreach (var slot in Slots)
    {
      AttachControl((ExtFrameImage) slot.Control);
    }
  }

  /// <summary>
  ///   Attach the specified FrameImage as new grid control.
  /// </summary>
  /// <param name="control">The video control to attach.</param>
  private void AttachControl(ExtFrameImage control)
  {
    try
    {
      if (control is FrameImage frameImage)
      {
        // A marker size of 1 applies to every attached control, even one whose channel does not
        // exist.
        frameImage.MarkerSize = 1;
      }

      // A slot whose channel is missing gets no controller, so detaching it later finds nothing to
      // dispose.
      if (_kernel.ChannelExists(control.ChannelId))
      {
        var controller = new FrameImageVideoDisplayController(control, _configuration)
                           {
                             ShowChannelName = true,
                             ShowContextMenu = true,
                             VideoChannel = _kernel.GetChannel(control.ChannelId)
                           };

        // Add throws on a control already present; the filter below logs that and any other
        // non-critical failure instead of letting it escape the layout change.
        _controllers.Add(control, controller);
      }
    }
    catch (Exception e) when (!e.IsCritical())
    {
      Log.Error("MultiVideoControl.AttachControl() failed.", e);
    }
  }

  /// <summary>
  ///   Detach the specified FrameImage from grid.
  /// </summary>
  /// <param name="control">The video control to detach.</param>
  private void DetachControl(ExtFrameImage control)
  {
    if (_controllers.TryGetValue(control, out var controller))
    {
      // The controller is disposed before its entry is removed, so the dictionary never keeps a
      // disposed controller.
      controller.Dispose();
      _controllers.Remove(control);
    }
  }

  /// <summary>
  ///   Raises the <see cref="VideoGridControl.VideoGridLayoutChanged"/> event.
  /// </summary>
  protected override void OnVideoGridLayoutChanged(VideoGridLayoutChangedEventArgs e)
  {
    // Removed slots are detached before added ones are attached, so a control that appears in both
    // ends up with a fresh controller.
    foreach (var slot in e.RemovedSlots)
    {
      DetachControl((ExtFrameImage) slot.Control);
    }

    foreach (var slot in e.AddedSlots)
    {
      AttachControl((ExtFrameImage) slot.Control);
    }

    // A forced resize makes the new grid arrangement lay itself out before subscribers of the base
    // event see it.
    OnResize(EventArgs.Empty);
    base.OnVideoGridLayoutChanged(e);
  }

  /// <summary>
  ///   Raises the <see cref="VideoGridControl.ProcessingStartRequested"/> event.
  /// </summary>
  protected override async void OnProcessingStartRequested(EventArgs e)
  {
    // ConfigureAwait(true) resumes on the UI thread, which the IsProcessing setter and the event
    // below need.
    await _kernel.StartAsync().ConfigureAwait(true);

    // IsProcessing follows the kernel's actual state, so a start that does not reach Running
    // leaves the grid shown as stopped.
    IsProcessing = _kernel.State == KernelState.Running;
    base.OnProcessingStartRequested(e);
  }

  /// <summary>
  ///   Raises the <see cref="VideoGridControl.ProcessingStopRequested"/> event.
  /// </summary>
  protected override async void OnProcessingStopRequested(EventArgs e)
  {
    await _kernel.StopAsync().ConfigureAwait(true);

    IsProcessing = _kernel.State == KernelState.Running;
    base.OnProcessingStopRequested(e);
  }
}
