// Plays the IDE for the standalone memory profiler starter (020): asks whether it runs here and is installed, and only then asks it to profile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotMemory.Ide.Core;
using JetBrains.Application.Hosting;
using JetBrains.Application.Install.Installable;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Util;

namespace Host.Jobs
{
  public class MemoryStandaloneJob : IHostJob
  {
    public string Name => "memory-standalone";

    public string Usage => "[<install folder>]: whether the standalone memory profiler runs here and is installed, and then a profile request";

    public int Run(string[] args)
    {
      var installRoot = FileSystemPath.Parse(Path.GetFullPath(args.Length > 0 ? args[0] : AppContext.BaseDirectory));
      var products = new InstalledProductsDiscoveryComponent(installRoot);
      var supported = ProfilerStarter.IsSupportedOnCurrentOs();
      var installed = ProfilerStarter.IsInstalled(products);
      Console.WriteLine($"Supported on this OS: {supported}");
      Console.WriteLine($"Installed under {installRoot}: {installed}");
      // As the IDE, the job only asks to profile when 020 says the profiler runs here and is installed.
      if (!supported || !installed)
      {
        Console.WriteLine("Profile: not asked, nothing started");
        return 0;
      }
      ProfilerStarter.Profile(new ProfileConfiguration { Info = new MemoryInfo() }, products, new Inheritor(args.Skip(1).ToArray()));
      Console.WriteLine("Profile: the standalone memory profiler started");
      return 0;
    }

    // The IDE's own command line, whose options the IDE passes on to the profiler it starts.
    private sealed class CommandLine(string[] args) : IProductCommandLine
    {
      public string? TryGetKeyValue(string key, bool caseSensitive) =>
        args.FirstOrDefault(a => a.StartsWith("--" + key + "="))?.Substring(key.Length + 3);

      public IEnumerable<string> GetArguments(string[] keys) => args.Where(a => keys.Any(k => a.StartsWith("--" + k + "=")));
    }

    private sealed class Inheritor : CommandLineParametersInheritorBase
    {
      public Inheritor(string[] args) : base(new CommandLine(args)) => Inherit("log-folder", withValueOnly: true);
    }
  }
}
