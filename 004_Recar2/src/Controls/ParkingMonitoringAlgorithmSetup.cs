/*
 * Binds four frame-count spin boxes to the parking monitoring parameters in the process unit
 * configuration. The parameters are read through a fresh settings object on construction and on
 * each control update, and written back as a snapshot on apply. Entry and exit each pair a total
 * frame count with a plate count that is capped at that total. Every value change marks the
 * control as modified.
 */
using System;
using System.Drawing;
using Mallenom;
using Mallenom.Localization;
using Mallenom.Localization.WinForms;
using Mallenom.Setup;
using Recar2.Core;
using Recar2.Core.UI;

namespace Recar2.Controls;

/// <summary>
///   Represents a parking monitoring algorithm setup control.
/// </summary>
public partial class ParkingMonitoringAlgorithmSetup
  : CommonSetupControl
{
  /// <summary>
  /// Scope used both to localize the designer's placeholder texts and to look up the control title,
  /// whose key is this scope plus the class name.
  /// </summary>
  private static readonly LocalizationScope LocalizationScope = new("Recar2.Core.ParkingMonitoringAlgorithmSetup");

  private readonly ProcessUnitConfiguration _processUnitConfiguration;

  /// <summary>
  ///   Initializes a new instance of the <see cref="ParkingMonitoringAlgorithmSetup"/> class.
  /// </summary>
  /// <param name="processUnitConfiguration">The process unit configuration.</param>
  /// <exception cref="ArgumentNullException">The <paramref name="processUnitConfiguration"/> is <c>null</c> reference.</exception>
  public ParkingMonitoringAlgorithmSetup(ProcessUnitConfiguration processUnitConfiguration)
  {
    Verify.Argument.IsNotNull(processUnitConfiguration, nameof(processUnitConfiguration));
    _processUnitConfiguration = processUnitConfiguration;

    InitializeComponent();
    Font = SystemFonts.MessageBoxFont;
    this.Localize(LocalizationScope);
    Text = Locale.Current.GetString(LocalizationScope + nameof(ParkingMonitoringAlgorithmSetup));

    // These settings serve only to set up the four spin boxes; later loads and applies each build
    // their own copy from the current parameters.
    var settings = CreateSettings(processUnitConfiguration.ParkingMonitoringAlgorithmConfiguration.Parameters);

    settings.FramesForEntry.SetupControl(_numFramesForEntry);
    settings.FramesWithPlateForEntry.SetupControl(_numFramesWithPlateForEntry);
    settings.FramesForExit.SetupControl(_numFramesForExit);
    settings.FramesWithoutPlateForExit.SetupControl(_numFramesWithoutPlateForExit);
  }

  /// <summary>
  /// Each call returns a new settings object filled from the given parameters, so no edited state
  /// is shared between calls.
  /// </summary>
  private static ParkingMonitoringAlgorithmSettings CreateSettings(ParkingMonitoringAlgorithmParameters parameters)
  {
    var settings = new ParkingMonitoringAlgorithmSettings();
    settings.Fetch(parameters);

    return settings;
  }

  /// <summary>
  ///   Updates the controls using the modified <see cref="ModifiableObject"/> data model.
  /// </summary>
  protected override void InternalUpdateControl()
  {
    var settings = CreateSettings(_processUnitConfiguration.ParkingMonitoringAlgorithmConfiguration.Parameters);

    _numFramesForEntry.Value = settings.FramesForEntry.Value;
    // Keeps the plate count no larger than the total. For example, a stored total of 3 and plate
    // count of 5 shows 3 and 3, with a maximum of 3.
    _numFramesWithPlateForEntry.Value = Math.Min(settings.FramesWithPlateForEntry.Value, _numFramesForEntry.Value);
    _numFramesWithPlateForEntry.Maximum = _numFramesForEntry.Value;
    _numFramesForExit.Value = settings.FramesForExit.Value;
    _numFramesWithoutPlateForExit.Value = Math.Min(settings.FramesWithoutPlateForExit.Value, _numFramesForExit.Value);
    _numFramesWithoutPlateForExit.Maximum = _numFramesForExit.Value;
  }

  /// <summary>
  ///   Updates the <see cref="ModifiableObject"/> data model using the changes made to the setup control.
  /// </summary>
  protected override bool InternalApply()
  {
    var settings = CreateSettings(_processUnitConfiguration.ParkingMonitoringAlgorithmConfiguration.Parameters);

    settings.FramesForEntry.Value = (int) _numFramesForEntry.Value;
    settings.FramesWithPlateForEntry.Value = (int) _numFramesWithPlateForEntry.Value;
    settings.FramesForExit.Value = (int) _numFramesForExit.Value;
    settings.FramesWithoutPlateForExit.Value = (int) _numFramesWithoutPlateForExit.Value;

    // The parameters are replaced as a whole by a new snapshot rather than edited in place.
    _processUnitConfiguration.ParkingMonitoringAlgorithmConfiguration.Parameters = settings.GetSnapshot();
    return true;
  }

  /// <summary>
  /// Handler for the two plate-count boxes; it only flags the control as modified.
  /// </summary>
  private void OnModified(object sender, EventArgs e)
  {
    Modify();
  }

  private void OnFramesForEntryValueChanged(object sender, EventArgs e)
  {
    // Lowering the total pulls the plate count down with it: a total changed from 5 to 2 turns a
    // plate count of 4 into 2.
    _numFramesWithPlateForEntry.Value = Math.Min(_numFramesWithPlateForEntry.Value, _numFramesForEntry.Value);
    _numFramesWithPlateForEntry.Maximum = _numFramesForEntry.Value;
    Modify();
  }

  private void OnFramesForExitValueChanged(object sender, EventArgs e)
  {
    _numFramesWithoutPlateForExit.Value = Math.Min(_numFramesWithoutPlateForExit.Value, _numFramesForExit.Value);
    _numFramesWithoutPlateForExit.Maximum = _numFramesForExit.Value;
    Modify();
  }
}
