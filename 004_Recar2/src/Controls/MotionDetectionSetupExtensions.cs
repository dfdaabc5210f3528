using System;
using System.Windows.Forms;
using Mallenom;

namespace Recar2.Controls;

/// <summary>
///   Provides extension methods for motion detection setup controls.
/// </summary>
internal static class MotionDetectionSetupExtensions
{
  /// <summary>
  ///   Returns the normalized value of the track bar (i.e. between <c>0.0</c> and <c>1.0</c>).
  /// </summary>
  /// <param name="track">The track bar control.</param>
  /// <returns>A normalized value of the track bar.</returns>
  /// <exception cref="ArgumentNullException">The <paramref name="track"/> is <c>null</c> reference.</exception>
  public static decimal GetNormalizeValue(this TrackBar track)
  {
    Verify.Argument.IsNotNull(track, nameof(track));
    // With Minimum 0 and Maximum 200, a Value of 50 gives 0.25; when Minimum equals Maximum the
    // divisor is zero and decimal division throws.
    return ((decimal) track.Value - track.Minimum) / ((decimal) track.Maximum - track.Minimum);
  }

  /// <summary>
  ///   Sets the normalized value (i.e. between <c>0.0</c> and <c>1.0</c>) as the current value of the track bar.
  /// </summary>
  /// <param name="track">The track bar control.</param>
  /// <param name="value">The normalized value.</param>
  /// <exception cref="ArgumentNullException">The <paramref name="track"/> is <c>null</c> reference.</exception>
  /// <exception cref="ArgumentOutOfRangeException">
  ///   The <paramref name="value"/> is not between <c>0.0</c> and <c>1.0</c>.
  /// </exception>
  public static void SetNormalizeValue(this TrackBar track, decimal value)
  {
    Verify.Argument.IsNotNull(track, nameof(track));
    Verify.Argument.IsInRange(.0M, value, 1.0M, nameof(value));

    // Rounded to the nearest step, so a get/set round trip keeps the thumb where it was.
    track.Value = (int) Math.Round(value * ((decimal) track.Maximum - track.Minimum)) + track.Minimum;
  }
}
