// Plain stand-in for the plate-reading engine (the real engine cannot be had): it looks at every
// frame it is given and recognizes nothing.
using System.Collections.Generic;
using Mallenom.Imaging;

namespace Mallenom.Recognition
{
    public sealed class PlateReader
    {
        private static readonly string[] NoPlates = new string[0];

        public long FramesRead { get; private set; }

        public IReadOnlyList<string> Read(ImageData frame)
        {
            FramesRead++;
            return NoPlates;
        }
    }
}
