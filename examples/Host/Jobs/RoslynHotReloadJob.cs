// Plays the IDE frontend and a running app's hot reload agent for the Roslyn host's hot reload: a session prepares the app, builds and applies a delta of an edit, and gets a rude edit reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;

namespace Host.Jobs
{
  public class RoslynHotReloadJob : IHostJob
  {
    public string Name => "roslyn-hot-reload";

    public string Usage => "[folder]: a hot reload session on an app in a scratch folder: a method body edit is built and applied, a signature change is reported as rude";

    public int Run(string[] args)
    {
      // Without an argument, the job uses a scratch folder under the temp path, named with this
      // process id.
      var folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "roslyn-hot-reload-" + Environment.ProcessId);
      using var definition = new LifetimeDefinition();
      var results = Session(definition.Lifetime, folder, Console.WriteLine);
      // The job succeeds only if the body edit was applied and the signature edit produced at
      // least one diagnostic.
      return results.Applied && results.Rude.Count > 0 ? 0 : 1;
    }

    /// <summary>Writes the app, opens the IDE on it, and through the frontend's hot reload session applies a body edit, then tries a rude edit.</summary>
    public static (bool Applied, List<BackendHotReloadDiagnostic> Rude) Session(Lifetime lifetime, string folder, Action<string> log)
    {
      Directory.CreateDirectory(folder);
      var source = Path.Combine(folder, "App.cs");
      // Greet returns "Hello". The two edits below change first that string and then the
      // signature.
      File.WriteAllText(source, "public static class App\n{\n  public static string Greet()\n  {\n    return \"Hello\";\n  }\n}\n");
      var project = new AppProject("App", Guid.NewGuid());
      // The folder and the project guid are passed on as the worker's extra arguments.
      var ide = RoslynHostJob.Open(lifetime, folder, project.Guid.ToString());
      // The project is registered after Open, which has already composed the solution.
      ide.Solution.Register(project);
      log($"worker ready: {ide.WaitForWorker(null).Ready}");

      // The pipe name is unique for each run. The agent is started before the session, so it is
      // already waiting when prepare connects.
      var pipeName = "hot-reload-agent-" + Guid.NewGuid().ToString("N");
      var agent = Task.Run(() => Agent(pipeName, log));

      var session = StartSession(lifetime, ide, log);
      // The process id in the answer can come from what the agent writes first, its own process
      // id.
      var prepared = Wait(session.PrepareRuntimeHotReload.Start(lifetime, new BackendPrepareRuntimeHotReloadArg(pipeName)));
      log($"prepared: {prepared.ConnectionState}, process {prepared.ProcessId}");
      var service = Wait(prepared.StartRuntimeHotReloadService.Start(lifetime, Unit.Instance));

      // Only the method body changes here: the literal becomes "Hello, hot reload".
      File.WriteAllText(source, File.ReadAllText(source).Replace("\"Hello\"", "\"Hello, hot reload\""));
      var built = Wait(service.BuildDelta.Start(lifetime, Unit.Instance));
      log($"body edit built: {built.Kind}, build {built.BuildId}");
      LogDiagnostics(built, log);
      // Apply is called only when the build returned a build id. The edit counts as applied only
      // if apply reports no diagnostics.
      var applied = built.BuildId is { } buildId && Wait(service.ApplyHotReloadDelta.Start(lifetime, buildId)).Diagnostics.Count == 0;
      log(applied ? "applied" : "not applied");

      // Adding a parameter to Greet changes its signature, and the session reports that as a rude
      // edit.
      File.WriteAllText(source, File.ReadAllText(source).Replace("Greet()", "Greet(string name)"));
      var rude = Wait(service.BuildDelta.Start(lifetime, Unit.Instance));
      log($"signature edit built: {rude.Kind}");
      LogDiagnostics(rude, log);
      // The rude list is the diagnostics only when the build kind is CompilationError. Otherwise
      // it is empty.
      return (applied, rude.Kind == HotReloadBuildDeltaResultKind.CompilationError ? rude.Diagnostics! : new List<BackendHotReloadDiagnostic>());
    }

    private static void LogDiagnostics(BackendHotReloadBuildDeltaResult result, Action<string> log)
    {
      // A null list of diagnostics is treated as empty, and lines are printed one-based.
      foreach (var diagnostic in result.Diagnostics ?? new List<BackendHotReloadDiagnostic>())
        log($"  {diagnostic.DiagnosticId} {diagnostic.Message} ({Path.GetFileName(diagnostic.FilePath)}:{diagnostic.Line + 1}, project {diagnostic.ProjectId})");
    }

    /// <summary>The frontend opens its hot reload session once the backend reports it initialized.</summary>
    public static BackendHotReloadSessionModel StartSession(Lifetime lifetime, RoslynIde ide, Action<string> log)
    {
      var manager = new BackendHotReloadManagerModel(false);
      var initialized = new ManualResetEventSlim();
      ide.Frontend(model =>
      {
        // The manager is installed and its status advised on the frontend's thread.
        model.HotReloadBackendSession.Value = manager;
        manager.Status.Advise(lifetime, status => { if (status == Status.Initialized) initialized.Set(); });
      });
      // The result of the 30 s wait is only logged. The session is started either way.
      log($"hot reload initialized: {initialized.Wait(TimeSpan.FromSeconds(30))}");
      return Wait(manager.StartHotReloadSession.Start(lifetime, Unit.Instance))!;
    }

    /// <summary>Plays the running app's hot reload agent: says its process id, then takes deltas and answers each with an empty line (applied).</summary>
    private static void Agent(string pipeName, Action<string> log)
    {
      // The agent's side of the pipe works like this. First it writes its process id as an int.
      // Each delta then arrives as a 16-byte module guid followed by three length-prefixed blocks:
      // metadata, IL and pdb. The agent answers each delta with an empty length-prefixed string.
      using var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut);
      pipe.WaitForConnection();
      var reader = new BinaryReader(pipe);
      var writer = new BinaryWriter(pipe);
      writer.Write(Environment.ProcessId);
      writer.Flush();
      try
      {
        while (true)
        {
          var module = new Guid(reader.ReadBytes(16));
          // Each block is read as an int length followed by that many bytes. Only the sizes are
          // kept.
          var sizes = Enumerable.Range(0, 3).Select(_ => reader.ReadBytes(reader.ReadInt32()).Length).ToList();
          log($"agent: delta for module {module}: metadata {sizes[0]} bytes, IL {sizes[1]} bytes, pdb {sizes[2]} bytes");
          // Writing the empty string sends a single zero length byte, which the agent's doc
          // comment calls the applied answer.
          writer.Write("");
          writer.Flush();
        }
      }
      catch (EndOfStreamException)
      {
      }
    }

    private static T Wait<T>(IRdTask<T> rdTask)
    {
      var task = rdTask.AsTask();
      // The wait lasts up to 30 s and then throws a TimeoutException. If the task failed, Result
      // rethrows that failure wrapped in an AggregateException.
      return task.Wait(TimeSpan.FromSeconds(30)) ? task.Result : throw new TimeoutException("no answer");
    }

    /// <summary>
    /// The project is known only by its name and guid. The same guid is passed to the worker.
    /// </summary>
    private sealed record AppProject(string Name, Guid Guid) : IProject;
  }
}
