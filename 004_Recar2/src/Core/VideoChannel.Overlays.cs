using System;
using Mallenom.Imaging;

namespace Recar2.Core
{
    public partial interface IVideoChannel
    {
        /// <summary>Raised when a property shown on the channel's overlays (its name) changes.</summary>
        event EventHandler PropertiesChanged;
    }

    public sealed partial class VideoChannel
    {
        /// <summary>Counts the frames the channel receives from its source.</summary>
        public FpsCounter FpsCounter { get; } = new FpsCounter();

        public event EventHandler PropertiesChanged;

        /// <summary>The name of the log of channel <paramref name="id"/>, which its log window lists.</summary>
        internal static string LogNameOf(int id) => $"Channel {id}";
    }
}
