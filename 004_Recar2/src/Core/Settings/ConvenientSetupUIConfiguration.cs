using System.Drawing;
using Mallenom.Storage;

namespace Recar2.Core.Settings
{
    /// <summary>How the recognition zone setup draws the zone and the sample plates.</summary>
    public sealed class ConvenientSetupUIConfiguration
    {
        public Color AreaColor { get; set; } = Color.Lime;

        public Color PlateColor { get; set; } = Color.Yellow;

        /// <summary>Whether the smallest and largest accepted plates are drawn in the middle of the zone.</summary>
        public bool ShowPlateSamples { get; set; } = true;

        public void Save(IObjectStorageWriter storage)
        {
            storage.WriteParameter(nameof(AreaColor), AreaColor.ToArgb());
            storage.WriteParameter(nameof(PlateColor), PlateColor.ToArgb());
            storage.WriteParameter(nameof(ShowPlateSamples), ShowPlateSamples);
        }

        public void Load(IObjectStorageReader storage)
        {
            AreaColor = Color.FromArgb(storage.TryReadParameter(nameof(AreaColor), AreaColor.ToArgb()));
            PlateColor = Color.FromArgb(storage.TryReadParameter(nameof(PlateColor), PlateColor.ToArgb()));
            ShowPlateSamples = storage.TryReadParameter(nameof(ShowPlateSamples), ShowPlateSamples);
        }
    }
}
