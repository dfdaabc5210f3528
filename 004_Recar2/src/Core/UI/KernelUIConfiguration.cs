namespace Recar2.Core.UI
{
    /// <summary>
    /// The user interface settings shared by the kernel's windows; the setup dialogs of later
    /// issues add theirs here.
    /// </summary>
    public sealed partial class KernelUIConfiguration
    {
    }
}
