/*
 * Turns the program's argument array into switches and two optional values, which callers read
 * afterwards through ICommandLine. Switch names match case-insensitively, unknown arguments are
 * skipped, and only /log and /location consume the argument that follows them.
 */
using System;
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.Common
{
    public class CommandLine : ICommandLine
    {
        public bool IsLogging { get { return LogfilePath != null; } }
        public string LogfilePath { get; private set; }
        public bool IsNewInstall { get; private set; }
        public bool IsAutoUpdate { get; private set; }
        public bool IsBackground { get; private set; }
        public RelaunchLocation? Location { get; private set; }

        public void Parse(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // The argument after the current one, or null at the end of the array. For
                // example, '/log' as the last argument sets LogfilePath to null, so IsLogging
                // stays false.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                RelaunchLocation location;
                switch (args[i].ToLowerInvariant())
                {
                    case "/log": LogfilePath = value; i++; break;
                    case "/newinstall": IsNewInstall = true; break;
                    case "/autoupdate": IsAutoUpdate = true; break;
                    case "/background": IsBackground = true; break;
                    case "/location":
                        if (Enum.TryParse(value, true, out location)) Location = location;
                        // The following argument is skipped even when it fails to parse, and
                        // Location then keeps its earlier value, which is null by default.
                        i++;
                        break;
                }
            }
        }
    }
}
