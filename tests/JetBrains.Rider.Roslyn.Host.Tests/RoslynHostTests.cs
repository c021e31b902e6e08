/*
 * Exercises the analysis host through helper jobs that start it with a worker process and give
 * access to the frontend model. The tests cover five things: the worker restarting under a new
 * process id, a syntax tree of a file on disk, and a severity chosen in the frontend reaching
 * solution settings. They also cover hot reload and source generator sessions, and an app whose
 * hot reload agent cannot be reached.
 */
using System.IO;
using System.Linq;
using Host.Jobs;
using JetBrains.Core;
using JetBrains.Rd.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.Core.Severity;
using JetBrains.Roslyn.Host.Integration.Settings;

public class RoslynHostTests
{
  [Fact]
  public void FrontendSeesTheWorkerReadyRestartedAndAFilesSyntaxTree()
  {
    using var definition = new LifetimeDefinition();
    var ide = RoslynHostJob.Open(definition.Lifetime);
    // Null means there is no earlier worker process to wait past.
    var (pid, ready) = ide.WaitForWorker(null);
    Assert.True(ready);

    ide.Frontend(model => model.RestartRoslynWorker.Fire(Unit.Instance));
    // The old process id is passed so the wait ends only for a worker other than it, which the
    // inequality below then confirms.
    var (newPid, readyAgain) = ide.WaitForWorker(pid);
    Assert.True(readyAgain);
    Assert.NotEqual(pid, newPid);

    var file = Path.GetTempFileName();
    File.WriteAllText(file, "class C { int M() => 42; }");
    var tree = ide.SyntaxTree(file);
    // The first entry is the root of the tree.
    Assert.Equal("CompilationUnit", tree[0].Kind);
    // Finds the literal's token by its text and by the five entries of its path from the root.
    Assert.Contains(tree, item => item.IsToken && item.Data == "42" && item.PathToNode.Count == 5);
  }

  [Fact]
  public void SeverityPickedInTheFrontendReachesTheSolutionSettings()
  {
    using var definition = new LifetimeDefinition();
    var ide = RoslynHostJob.Open(definition.Lifetime);
    var settings = ide.Solution.GetComponent<RoslynSettingsServiceSolutionLevel>();

    ide.Frontend(model => model.SetDiagnosticSeverity.Fire(new RdSetDiagnosticSeverityParameters("CA1822", RdRoslynSeverity.Warning)));

    // The setting arrives asynchronously, so it is polled every 100 ms, up to 50 times (five
    // seconds), while it still reads Default.
    for (var i = 0; i < 50 && settings.GetCustomSeverity("CA1822") == RoslynCustomSeverity.Default; i++) System.Threading.Thread.Sleep(100);
    Assert.Equal(RoslynCustomSeverity.Warning, settings.GetCustomSeverity("CA1822"));
  }

  [Fact]
  public void HotReloadSessionAppliesABodyEditAndReportsASignatureChangeAsRude()
  {
    using var definition = new LifetimeDefinition();
    var (applied, rude) = RoslynHotReloadJob.Session(definition.Lifetime, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), _ => { });
    Assert.True(applied);
    // A signature change is reported as a rude edit that names the method and carries a positive
    // project id.
    Assert.Contains(rude, d => d.DiagnosticId == "RudeEdit" && d.Message.Contains("App.Greet(string)") && d.ProjectId > 0);
  }

  [Fact]
  public void GeneratedFileShowsInTheManagerAndIsRefreshedAfterAnEdit()
  {
    using var definition = new LifetimeDefinition();
    var (generated, refreshed) = RoslynSourceGeneratorsJob.Session(definition.Lifetime, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), _ => { });
    // The generated file is named TypeNames.g.cs, and after the edit the same file is refreshed to
    // list the type names in order.
    Assert.EndsWith("TypeNames.g.cs", generated);
    Assert.Equal(generated, refreshed);
    Assert.Contains("App, Farewell, Greeter", File.ReadAllText(refreshed!));
  }

  [Fact]
  public void AppWhoseAgentCannotBeReachedGetsNoHotReloadService()
  {
    using var definition = new LifetimeDefinition();
    var folder = Directory.CreateTempSubdirectory().FullName;
    File.WriteAllText(Path.Combine(folder, "App.cs"), "class App { }");
    var ide = RoslynHostJob.Open(definition.Lifetime, folder, System.Guid.NewGuid().ToString());
    ide.WaitForWorker(null);
    var session = RoslynHotReloadJob.StartSession(definition.Lifetime, ide, _ => { });

    // The agent name is made unique, so no agent answers and the connection state comes back as
    // Failed.
    var prepared = session.PrepareRuntimeHotReload.Start(definition.Lifetime, new BackendPrepareRuntimeHotReloadArg("no-agent-" + System.Guid.NewGuid().ToString("N"))).AsTask().Result;
    Assert.Equal(HotReloadAgentConnectionState.Failed, prepared.ConnectionState);
    // The start task must fault within 30 seconds; a mere timeout makes Wait return false without
    // throwing, and the assertion fails.
    Assert.ThrowsAny<System.Exception>(() => prepared.StartRuntimeHotReloadService.Start(definition.Lifetime, Unit.Instance).AsTask().Wait(30000));
  }
}
