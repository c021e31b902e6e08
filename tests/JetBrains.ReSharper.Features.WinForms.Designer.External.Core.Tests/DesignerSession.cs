/*
 * Hosts one designer process for a test. The constructor starts a protocol server on its own
 * scheduler thread and queues creation of the process model there. It then launches the designer
 * at the server's port and queues the environment, which runs only after the model exists. Every
 * use of the model goes through Scheduler. Events from opened designers are pushed into a blocking
 * collection that Next drains from the test thread. Dispose asks the process to exit, kills it
 * after ten seconds, then ends the lifetime that owns the wire and scheduler.
 */
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Host.Jobs;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Tests
{
  /// <summary>
  /// One designer process under Mono on a protocol server, as the IDE starts it in headless mode; starts Xvfb on a
  /// display of its own when none is set.
  /// </summary>
  public sealed class DesignerSession : IDisposable
  {
    /// <summary>
    /// Owns the scheduler, wire, protocol and event subscriptions; it is terminated last in
    /// Dispose.
    /// </summary>
    private readonly LifetimeDefinition myDefinition = new();
    /// <summary>DISPLAY, else an Xvfb of this test run's own, ended with the run.</summary>
    private static readonly Lazy<string> ourDisplay = new(() =>
    {
      if (Environment.GetEnvironmentVariable("DISPLAY") is { Length: > 0 } display)
        return display;
      // Picks a display from :90 to :189 by process id, e.g. process id 1234 gives 90 + 34, so
      // :124.
      display = $":{90 + Environment.ProcessId % 100}";
      var xvfb = Process.Start(new ProcessStartInfo("Xvfb", $"{display} -screen 0 1280x1024x24") { UseShellExecute = false, RedirectStandardError = true })!;
      // The server is killed when the test process exits rather than per session, since every
      // session shares this one Lazy value.
      AppDomain.CurrentDomain.ProcessExit += (_, _) => xvfb.Kill();
      // A fixed one-second pause gives the server time to start before the display is used.
      Thread.Sleep(1000);
      return display;
    });

    private readonly Process myDesigner;

    public DesignerSession()
    {
      var display = ourDisplay.Value;
      Scheduler = SingleThreadScheduler.RunOnSeparateThread(myDefinition.Lifetime, "IDE protocol");
      var server = new SocketWire.Server(myDefinition.Lifetime, Scheduler);
      var protocol = new JetBrains.Rd.Impl.Protocol("IDE", new Serializers(), new Identities(IdKind.Server), Scheduler, server, myDefinition.Lifetime);
      // Model stays null until this queued job runs on the scheduler thread.
      Scheduler.Queue(() => Model = new WinFormsProcessModel(myDefinition.Lifetime, protocol));
      // Display is set here to the display resolved above, and the designer is started on it.
      myDesigner = WinFormsDesignerJob.StartDesigner(server.Port, Display = display);
      // On the single scheduler thread this runs after the model job, so Model is set. It sends
      // empty reference and resource lists, WinForms mode and the temp folder.
      Scheduler.Queue(() => Model.Environment.Value = new WinFormsDesignerEnvironmentModel(new FilePath[0], new FilePath[0], DesignerMode.WinForms,
        new FilePath(Path.GetTempPath(), false), new ProjectResourceInfo[0]));
    }

    public string Display { get; }

    public SingleThreadScheduler Scheduler { get; }

    public WinFormsProcessModel Model { get; private set; } = null!;

    /// <summary>
    /// Filled from the scheduler thread by the subscriptions made in Open and drained by Next on
    /// the test thread.
    /// </summary>
    public BlockingCollection<object> Events { get; } = new();

    public DesignerModel Open(CodeCompileUnit unit)
    {
      // The code unit is sent as JSON; every other list starts empty.
      var designer = new DesignerModel(WinFormsDesignerJob.ToJson(unit), new string[0], new string[0], new string[0], new DesignerResourceFile[0]);
      Scheduler.Queue(() =>
      {
        // A null update is recorded as a marker string so it still counts as an event, while null
        // error messages are dropped.
        designer.UpdateDesignerInfo.Advise(myDefinition.Lifetime, u => Events.Add(u ?? (object)"no update"));
        designer.ErrorMessage.Advise(myDefinition.Lifetime, e => { if (e != null) Events.Add(e); });
        // The designer is added after both subscriptions are in place.
        Model.ActiveDesigners.Add(designer);
      });
      return designer;
    }

    public void Fire(Action action) => Scheduler.Queue(action);

    /// <summary>The next event of that kind, skipping others; fails after a minute.</summary>
    public T Next<T>()
    {
      // Each wait lasts up to sixty seconds and restarts after every skipped event; skipped events
      // are removed for good.
      while (Events.TryTake(out var e, TimeSpan.FromSeconds(60)))
        if (e is T t)
          return t;
      throw new TimeoutException($"No {typeof(T).Name} from the designer");
    }

    /// <summary>
    /// Reads Form1.cs beside the test binaries and swaps the text box constructor for the given
    /// type name, so an unknown name yields a form the designer cannot build.
    /// </summary>
    public static CodeCompileUnit SampleForm(string textBoxType = "System.Windows.Forms.TextBox") =>
      CSharpCodeDomReader.Read(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Forms", "Form1.cs")).Replace("System.Windows.Forms.TextBox()", textBoxType + "()"));

    public void Dispose()
    {
      // Model is null only if its queued creation has not run; in that case the exit signal is
      // skipped.
      if (Model != null)
        Scheduler.Queue(() => Model.ExitProcess.Fire());
      // A process still running after ten seconds is killed before the lifetime ends.
      if (!myDesigner.WaitForExit(10_000))
        myDesigner.Kill();
      myDefinition.Terminate();
    }
  }
}
