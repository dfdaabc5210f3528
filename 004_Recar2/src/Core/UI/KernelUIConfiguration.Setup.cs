using Recar2.Core.Settings;

namespace Recar2.Core.UI
{
    public sealed partial class KernelUIConfiguration
    {
        /// <summary>How the recognition zone setup draws.</summary>
        public ConvenientSetupUIConfiguration ConvenientAlgorithmConfiguration { get; } = new ConvenientSetupUIConfiguration();
    }
}
