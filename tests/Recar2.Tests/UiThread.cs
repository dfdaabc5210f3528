using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Recar2.Tests
{
    /// <summary>
    /// xunit runs the tests on changing threads, while Mono's Windows Forms posts every
    /// continuation (await on the UI context) to the one thread that first made a control. That
    /// thread is made here, before any test, and pumps messages for the whole run.
    /// </summary>
    internal static class UiThread
    {
        [ModuleInitializer]
        internal static void Start()
        {
            using (var ready = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    using (new WindowsFormsSynchronizationContext())
                    {
                        ready.Set();
                        Application.Run();
                    }
                }) { IsBackground = true, Name = "UI context" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }
        }
    }
}
