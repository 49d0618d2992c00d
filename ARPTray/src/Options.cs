/*
 * Command-line switches parsed by the CommandLine library; each boolean flag stays false unless
 * its short or long name is given.
 */
using CommandLine;

namespace ARPTray
{
    class Options
    {
        [Option('e', "exit", Default = false)]
        public bool ExitOption { get; set; }

        [Option('f', "first_run", Default = false)]
        public bool FirstRunOption { get; set; }

        [Option('r', "RelaunchedWithoutElevatedPrivileges", Default = false)]
        public bool RelaunchedWithoutElevatedPrivilegesOption { get; set; }
    }
}
