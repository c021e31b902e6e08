// Plays the IDE frontend and its editor for the Roslyn host's source generators: a file the worker generates appears in the generated file manager and, open in the editor, is refreshed when it changes.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host.Integration.SourceGenerators;

namespace Host.Jobs
{
  public class RoslynSourceGeneratorsJob : IHostJob
  {
    public string Name => "roslyn-source-generators";

    public string Usage => "[folder]: a project whose generated file shows in the IDE, then, open in the editor, is refreshed after an edit of the project";

    public int Run(string[] args)
    {
      var folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "roslyn-source-generators-" + Environment.ProcessId);
      using var definition = new LifetimeDefinition();
      var (generated, refreshed) = Session(definition.Lifetime, folder, Console.WriteLine);
      return generated != null && refreshed != null && File.ReadAllText(refreshed).Contains("Farewell") ? 0 : 1;
    }

    /// <summary>The generated file's path once it shows in the manager, and the path the frontend was asked to refresh after the edit (null when not).</summary>
    public static (string? Generated, string? Refreshed) Session(Lifetime lifetime, string folder, Action<string> log)
    {
      Directory.CreateDirectory(folder);
      var source = Path.Combine(folder, "App.cs");
      File.WriteAllText(source, "class App { }\nclass Greeter { }\n");
      var ide = RoslynHostJob.Open(lifetime, folder, Guid.NewGuid().ToString());
      var refreshes = new BlockingCollection<string>();
      ide.Frontend(_ => ide.FrontendSolution.GetFileSystemModel().RefreshPaths.Set((_, request) =>
      {
        foreach (var path in request.Paths) refreshes.Add(path);
        return Unit.Instance;
      }));

      var manager = ide.Solution.GetComponent<RoslynSourceGeneratedFileManager>();
      for (var i = 0; i < 300 && manager.Files.Count == 0; i++) Thread.Sleep(100);
      var file = manager.Files.Values.FirstOrDefault();
      if (file == null) return (null, null);
      Thread.Sleep(300);
      log($"generated file in the manager: {file.Location.FullPath}");
      log($"shown in the solution explorer: {string.Join(", ", ide.Solution.GetComponent<SourceGeneratorsAppender>().Nodes.Select(n => Path.GetFileName(n.Location.FullPath)))}");
      log(File.ReadAllText(file.Location.FullPath).TrimEnd());

      ide.Editor.Open(file.Location.FullPath);
      File.WriteAllText(source, File.ReadAllText(source) + "class Farewell { }\n");
      if (!refreshes.TryTake(out var refreshed, TimeSpan.FromSeconds(30))) return (file.Location.FullPath, null);
      log($"frontend asked to refresh: {refreshed}");
      log(File.ReadAllText(refreshed).TrimEnd());
      return (file.Location.FullPath, refreshed);
    }
  }
}
