using System.Drawing;

namespace Recar2.Properties
{
	/// <summary>
	/// Images of the ONVIF camera tiles: blank 16x16 placeholders.
	/// </summary>
	internal static partial class Resources
	{
		internal static Bitmap exclamation { get; } = new Bitmap(16, 16);
		internal static Bitmap cross_circle_frame { get; } = new Bitmap(16, 16);
		internal static Bitmap network { get; } = new Bitmap(16, 16);
		internal static Bitmap tick_circle_frame { get; } = new Bitmap(16, 16);
	}
}
