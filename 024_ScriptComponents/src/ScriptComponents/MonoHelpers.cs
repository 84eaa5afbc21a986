using System;
using System.IO;
using Rhino.Runtime;

namespace ScriptComponents
{
    public static class MonoHelpers
    {
        static bool CodeProvidersFixed = false;

        /// <summary>
        /// Mono needs a little fixing when it comes to CS script compiling.
        /// </summary>
        public static void FixupCodeProviders()
        {
            // Don't need to keep doing this.
            if (CodeProvidersFixed)
                return;
            // Mono needs a little fixing right now.
            if (HostUtils.RunningOnOSX)
            {
                // On macOS, "mcs" is sought in a bin folder four levels above the core library.
                // For example, a/b/c/d/mscorlib.dll gives a/bin.
                string rhinoPath = new Uri(typeof(object).Assembly.CodeBase).LocalPath;
                string fixPath = Path.GetFullPath(Path.Combine(rhinoPath, "..", "..", "..", "..", "bin"));
                if (Directory.Exists(fixPath) && File.Exists(Path.Combine(fixPath, "mcs")))
                {
                    string path = Environment.GetEnvironmentVariable("PATH");
                    // Colon is the PATH separator. Prepending makes this mcs found first, and the
                    // Contains check avoids adding it twice.
                    fixPath += ":";
                    if (!path.Contains(fixPath))
                    {
                        path = fixPath + path;
                        Environment.SetEnvironmentVariable("PATH", path);
                    }
                }
                // Set even when no folder was found, so the macOS check runs only once.
                CodeProvidersFixed = true;
            }
        }
    }
}
