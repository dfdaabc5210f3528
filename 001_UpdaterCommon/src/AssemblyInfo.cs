using System.Reflection;

namespace UpdaterCommon
{
    public static class AssemblyInfo
    {
        public static Assembly CurrentAssembly => Assembly.GetExecutingAssembly();

        public static string AssemblyPath => CurrentAssembly.Location;
    }
}
