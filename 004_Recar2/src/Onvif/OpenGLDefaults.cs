/*
 * Global switch that makes DeviceView use OpenGL rendering and smoothing for video.
 */
namespace Recar2.Onvif
{
	static class OpenGLDefaults
	{
		public static bool UseForVideoDisplay { get; set; } = false;
	}
}
