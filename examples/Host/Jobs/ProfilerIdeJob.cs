// Plays the IDE for the performance-profiler plug-in: starts its shell and solution components through the component host,
// lets the profiler stand-in leave snapshots in the storage folder, and shows the solution's snapshots, the cleanup and the start gate.
using System;
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util.Shell;
using JetBrains.DotTrace.DataStructures.Zones;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Sessions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.StartupProjects;
using JetBrains.Util;

namespace Host.Jobs
{
  public class ProfilerIdeJob : IHostJob
  {
    public string Name => "profiler-ide";

    public string Usage => "<folder>: snapshots of the solution, storage cleanup and the profiling start gate, with the storage in <folder>/snapshots";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      var folder = Path.GetFullPath(args[0]);
      using var definition = new LifetimeDefinition();
      var shell = StartShell(definition.Lifetime);

      // Options: the storage folder and the cleanup settings.
      var settings = shell.GetComponent<IDotTraceSnapshotsSettingsProvider>();
      settings.SnapshotsStoragePath.Value = FileSystemPath.Parse(Path.Combine(folder, "snapshots"));
      settings.CleanupByDateThreshold.Value = 7;
      Console.WriteLine($"Storage: {settings.SnapshotsStoragePath.Value}, cleanup after {settings.CleanupByDateThreshold.Value} days");

      // The profiler stand-in leaves three snapshots: two of the solution's App.exe (one 30 days old) and one of another process.
      Directory.CreateDirectory(settings.SnapshotsStoragePath.Value.FullPath);
      WriteSnapshot(settings.SnapshotsStoragePath.Value, "App-new", "App.exe", 0);
      WriteSnapshot(settings.SnapshotsStoragePath.Value, "App-old", "App.exe", 30);
      WriteSnapshot(settings.SnapshotsStoragePath.Value, "Other", "Other.exe", 0);

      shell.Compose();
      var snapshots = shell.GetComponent<IRecentSnapshotsCollection>();
      Console.WriteLine($"Disk tab after the cleanup by days: {string.Join(", ", snapshots.Snapshots.Select(s => s.Name.Value))}");

      var solution = StartSolution(definition.Lifetime, shell);
      solution.GetComponent<StartupProjectPathNotifier>().SetOutputs(new[] { FileSystemPath.Parse(Path.Combine(folder, "bin", "App.exe")) }, false);
      var sessions = solution.GetComponent<ISolutionSessionsProvider>();
      sessions.InitializeSnapshotsIfNeeded();
      Console.WriteLine($"Snapshots of the solution: {string.Join(", ", sessions.Snapshots.Select(s => s.Name.Value))}");

      settings.IsAutoCleanupBySizeEnabled.Value = true;
      settings.CleanupBySizeThreshold.Value = 0;
      Console.WriteLine($"Disk tab after the cleanup by size (0 GB): [{string.Join(", ", snapshots.Snapshots.Select(s => s.Name.Value))}], " +
                        $"files left: {Directory.GetFiles(settings.SnapshotsStoragePath.Value.FullPath, "*.dtp").Length}");

      var canStart = shell.GetComponent<ICanStartProfiling>();
      Console.WriteLine($"Can start profiling: {canStart.CanStart()}");
      using (var session = new LifetimeDefinition())
      {
        shell.GetComponent<SessionsCollection>().AddSession(session.Lifetime);
        Console.WriteLine($"Can start profiling while a session runs: {canStart.CanStart()}");
      }
      Console.WriteLine($"Can start profiling after the session: {canStart.CanStart()}");
      return 0;
    }

    public static ComponentContainer StartShell(Lifetime lifetime)
    {
      var catalog = Catalog();
      return new ComponentContainer(lifetime).Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute)));
    }

    public static HostSolution StartSolution(Lifetime lifetime, ComponentContainer shell)
    {
      var solution = new HostSolution(lifetime, shell);
      solution.Register(Catalog().ComponentsMarkedWith(typeof(SolutionComponentAttribute)));
      return (HostSolution) solution.Compose();
    }

    // The profiler stand-in's output: a snapshot file and its description, last written the given days ago.
    public static FileSystemPath WriteSnapshot(FileSystemPath storage, string name, string processName, int daysAgo, params string[] modules)
    {
      var path = storage / (name + RecentSnapshotsStorage.SnapshotExtension);
      RecentSnapshot.Write(path, new SnapshotInfo { ProcessName = processName, Modules = modules.ToList() }, new byte[1024]);
      File.SetLastWriteTime(path.FullPath, DateTime.Now.AddDays(-daysAgo));
      return path;
    }

    private static ComponentCatalog Catalog() =>
      new(new[]
        {
          typeof(ISolutionSessionsProvider).Assembly, typeof(RecentSnapshotsCollection).Assembly,
          typeof(ShellComponentAttribute).Assembly, typeof(HostSolution).Assembly
        },
        typeof(IProjectModelZone), typeof(IDotTraceZone), typeof(IViewerOpenerZone), typeof(ILiveRecentSnapshotManagementZone));
  }
}
