// Stand-in for the framework's launcher of the maker's other installed programs (the 2-D program, its engine
// and its results viewer). None of them is installed here: no path is found and nothing is started.
using System.Diagnostics;

namespace RFC
{
    public static class DallatixProductLauncher
    {
        public enum eApplications
        {
            SLIDE2_0,
            SLIDE2_COMPUTE,
            INTERPRET
        }

        /// <summary>
        /// The path of the newest installed copy of the application, or null when none is installed.
        /// </summary>
        public static string GetLatestDallatixApplicationPath(eApplications application, out string version)
        {
            version = "";
            return null;
        }

        /// <summary>
        /// Starts the newest installed copy of the application with the given arguments; null when none is installed.
        /// </summary>
        public static Process LaunchLatestDallatixApplication(eApplications application, out string version, string arguments, bool showWindow)
        {
            version = "";
            return null;
        }
    }
}
