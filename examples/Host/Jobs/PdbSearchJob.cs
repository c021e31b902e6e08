// Asks the debugger session's PDB searcher where the symbols of an assembly are.
using System;
using System.Linq;
using Autofac;
using Debugger.Common.Location;
using Debugger.Common.ManagedSymbols;
using Host.Debugger;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Host.Jobs
{
  public class PdbSearchJob : IHostJob
  {
    public string Name => "pdb-search";

    public string Usage => "<assembly>: the places the debugger looks for the assembly's PDB, and the one it finds";

    public int Run(string[] args)
    {
      // Any argument count other than one prints the usage and returns 1 before any container is
      // built.
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      // GetFullPath resolves a relative argument against the current directory, so the searcher
      // always gets an absolute path.
      var assemblyPath = FileSystemPath.Parse(System.IO.Path.GetFullPath(args[0]));
      var assemblies = DebuggerContainer.FindAssemblies();
      using var container = DebuggerContainer.Build(assemblies);
      // The using declarations dispose the session before the container when Run returns, on every
      // exit path below.
      using var session = DebuggerContainer.BeginSession(container, assemblies, DebuggerType.AnyDebugger);

      var locations = session.Resolve<IPdbSearcher>().FindPdbsForAssembly(assemblyPath).ToList();
      foreach (var location in locations)
        Console.WriteLine($"  {location}: {(Exists(location) ? "present" : "missing")}");

      // Locations are checked in the searcher's order, so the first present one wins; a location
      // that is not a file on disk counts as present.
      var found = locations.FirstOrDefault(Exists);
      if (found == null)
      {
        Console.WriteLine($"PDB not found: no file at the {locations.Count} place(s) looked at and no PDB embedded in {assemblyPath.Name}");
        return 2;
      }
      Console.WriteLine($"PDB found: {found}");
      return 0;
    }

    private static bool Exists(ISymbolsLocation location) =>
      location is not FileSystemSymbolsLocation file || file.Location.ExistsFile;
  }
}
