// Stand-in for the WiX v3 Burn engine (burn.exe): its command line, for starting a managed
// bootstrapper application by hand. Usage:
//   BurnEngine.exe <UI folder> [-uninstall] [-quiet|-passive] [-fail <code>] [-version <v>]
//                  [-package <id>:<file>] [NAME=value ...] [other arguments for the UI]
// -quiet (-q, -silent, -s) and -passive choose the display as Burn does; NAME=value sets a bundle
// variable; -fail makes the first package fail with that Win32 code; -package adds a package that
// installs one file under [SyreBexInstallFolder]. Without -package the bundle has one package, the
// client's exe under [SyreBexInstallFolder]. What is left is the UI's command line.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: BurnEngine.exe <UI folder> [-uninstall] [-quiet|-passive] [-fail <code>] [-version <v>] [-package <id>:<file>] [NAME=value ...] [arguments]");
                return 2;
            }
            string folder = Path.GetFullPath(args[0]);
            LaunchAction action = LaunchAction.Install;
            Display display = Display.Full;
            Version version = new Version(1, 0, 0, 0);
            int failure = 0;
            var packages = new List<BurnPackage>();
            var values = new Dictionary<string, string>();
            var rest = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];
                string name = arg.TrimStart('-', '/').ToLowerInvariant();
                if (name == "uninstall")
                {
                    action = LaunchAction.Uninstall;
                }
                else if (name == "quiet" || name == "q" || name == "silent" || name == "s")
                {
                    display = Display.None;
                }
                else if (name == "passive")
                {
                    display = Display.Passive;
                }
                else if (name == "fail" && i + 1 < args.Length)
                {
                    failure = int.Parse(args[++i]);
                }
                else if (name == "version" && i + 1 < args.Length)
                {
                    version = new Version(args[++i]);
                }
                else if (name == "package" && i + 1 < args.Length)
                {
                    string[] parts = args[++i].Split(new[] { ':' }, 2);
                    var package = new BurnPackage(parts[0], "SyreBexInstallFolder");
                    package.Files[parts.Length > 1 ? parts[1] : parts[0]] = parts[0];
                    packages.Add(package);
                }
                else if (!arg.StartsWith("/") && !arg.StartsWith("-") && arg.Contains("="))
                {
                    values[arg.Substring(0, arg.IndexOf('='))] = arg.Substring(arg.IndexOf('=') + 1);
                }
                else
                {
                    rest.Add(arg.Contains(" ") ? "\"" + arg + "\"" : arg);
                }
            }
            if (packages.Count == 0)
            {
                var client = new BurnPackage("RalvaNia", "SyreBexInstallFolder");
                client.Files["GALVORIO Cloud.exe"] = "RalvaNia";
                packages.Add(client);
            }
            string registration = Path.Combine(Path.GetTempPath(), "BurnEngine", "registration.txt");
            var engine = new BurnEngine("RalvaNia", version, registration) { FailureCode = failure };
            engine.Packages.AddRange(packages);
            foreach (var value in values)
            {
                engine[value.Key] = value.Value;
            }
            int exitCode = BurnHost.Run(engine, folder, action, display, string.Join(" ", rest), TimeSpan.FromHours(1));
            foreach (string line in engine.LogLines)
            {
                Console.WriteLine(line);
            }
            return exitCode;
        }
    }
}
