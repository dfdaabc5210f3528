using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Recar2.Core;
using Recar2.Core.Forms;
using Recar2.Core.UI;

[assembly: InternalsVisibleTo("Recar2.Tests")]

namespace Recar2
{
    internal static class Program
    {
        /// <summary>Opens the main window on the kernel whose channels Channels.xml names.</summary>
        [STAThread]
        private static void Main()
        {
            // Visual styles stay off: under Mono they draw FlatStyle.System buttons blank.
            Application.SetCompatibleTextRenderingDefault(false);

            using (var kernel = new Kernel(new KernelInitializationParameters()))
            {
                Application.Run(new MultiVideoForm(kernel, new KernelUIConfiguration(), kernel.VideoChannels[0].Id));
            }
        }
    }
}
