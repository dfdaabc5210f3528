using System.Drawing;
using Mallenom.Setup;

namespace Recar2.AlgProcessor.UI
{
    /// <summary>The dialog of one processing setup page (recognition zone, speed-measure area).</summary>
    public class AlgorithmsSetupForm : SetupForm
    {
        public AlgorithmsSetupForm(ISetupControl setupControl)
            : base(new[] { setupControl })
        {
            Font = SystemFonts.MessageBoxFont;
            MaximizeBox = true;
        }
    }
}
