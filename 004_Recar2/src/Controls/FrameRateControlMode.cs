/*
 * Internal enum that selects between a Rate mode and a Period mode.
 */
namespace Recar2.Controls
{
	enum FrameRateControlMode
	{
		Rate,
		Period
	}
}
