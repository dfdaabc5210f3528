/*
 * Device node states, in which None aliases Unknown, and a view bound to a single node.
 */
namespace Recar2.Onvif
{
	public enum DeviceNodeState
	{
		Unknown,
		None = Unknown,
		Updating,
		Error,
		AuthorizationRequired,
		Ready
	}

	interface IDeviceNodeView
	{
		DeviceNode DeviceNode { get; set; }
	}
}
