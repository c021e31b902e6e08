// Plays the IDE for the coverage plug-ins: the component host with the plug-ins' components, the solution's tests read from a coverage folder, the frontend's licence check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.Processes;
using JetBrains.Application.Settings;
using JetBrains.dotCover.EntryPoints.Rider.Backend;
using JetBrains.dotCover.Workspace;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Backend.Platform.Icons;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model;
using JetBrains.Util.Dotnet.TargetFrameworkIds;
using JetBrains.Util.Logging;

namespace Host.Jobs
{
  /// <summary>
  /// Builds what the coverage plug-ins expect from their host. It reads coverage.txt from the
  /// folder into line hits and turns them into test elements. It composes a shell container and a
  /// solution container from the plug-in assemblies, and binds a second solution model to the
  /// backend's model over a loopback socket to act as the frontend. The constructor's order
  /// matters: the tests come from the lines, the solution is built on the composed shell, and the
  /// run hosts are registered only after the solution's components are composed. The process-wide
  /// launcher and host registry are filled as a side effect.
  /// </summary>
  public class CoverageIde
  {
    public CoverageIde(Lifetime lifetime, string folder)
    {
      Folder = Path.GetFullPath(folder);
      // A missing file raises an IOException and a malformed line a FormatException; the
      // constructor does not catch either.
      Lines = ReadLines(Path.Combine(Folder, "coverage.txt"));
      var framework = new TargetFrameworkId(true, new Version(10, 0));
      // Tests are the distinct test names across all lines, sorted; lines with hits {A=1, B=2} and
      // {B=1} give the tests A and B.
      Tests = Lines.SelectMany(l => l.TestHits.Keys).Distinct().OrderBy(t => t).Select(t => (IUnitTestElement) new TestElement(t, framework)).ToList();
      // The launcher is shared process-wide: it now offers these tests, and any runner it starts
      // runs /bin/sh to echo the profiler variables instead of running tests.
      UnitTestLauncher.Instance.SolutionElements = Tests;
      UnitTestLauncher.Instance.RunnerStartInfo = _ => new System.Diagnostics.ProcessStartInfo("/bin/sh",
        "-c \"echo test runner: profiling=$CORECLR_ENABLE_PROFILING profiler=$CORECLR_PROFILER\"");

      // Components are taken only from these assemblies, restricted by the zone type given to the
      // catalog.
      var assemblies = new[]
      {
        typeof(JetBrains.dotCover.EntryPoints.Common.ZoneMarker).Assembly,
        typeof(JetBrains.dotCover.EntryPoints.Rider.Backend.ZoneMarker).Assembly,
        typeof(JetBrains.dotCover.Workspace.IWorkspace).Assembly,
        typeof(SettingsStore).Assembly,
        typeof(SolutionModelEx).Assembly,
      };
      Catalog = new ComponentCatalog(assemblies, typeof(IRiderProductEnvironmentZone));
      // Every Register call comes before Compose, which builds the shell from all of them.
      Shell = new ComponentContainer(lifetime)
        .Register(new DotNetProcessStartInfoPatcher())
        .Register(new IconHost())
        .Register(Logger.GetLogger("Host"))
        .Register(new ReflectionModels().IdeModel)
        .Register(Catalog)
        .Register(new JetBrains.Rider.Model.Notifications.NotificationsModel())
        .Register(new JetBrains.Rider.Model.MessageBox.MessageBoxModel())
        .Register(Catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute)))
        .Compose();
      Solution = new HostSolution(lifetime, Shell);
      SolutionModel = new SolutionModel(JetBrains.ReSharper.Feature.Services.Protocol.ProtocolSolutionEx.GetProtocolSolution(Solution));
      // Binds a second solution model to the backend's one over the wire, so values the backend
      // publishes reach Frontend.
      Frontend = BindFrontend(lifetime, SolutionModel.GetCurrentSolution());
      Solution.Register(SolutionModel).Register(Catalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute)));
      // The IDE keeps one run host per id: a host that derives from another replaces it.
      var hostTypes = Catalog.ComponentsMarkedWith(typeof(UnitTestHostProviderAttribute)).ToList();
      // If B derives from A and both are marked, A is removed because A.IsAssignableFrom(B) holds;
      // only the most derived type of each chain stays.
      hostTypes.RemoveAll(t => hostTypes.Any(other => other != t && t.IsAssignableFrom(other)));
      Solution.Register(hostTypes).Compose();
      foreach (var host in Solution.GetComponents<IHostProvider>()) UnitTestHost.Instance.Register(host);
      foreach (var host in Solution.GetComponents<IHostProviderDescriptor>()) UnitTestHost.Instance.Register(host);
      // The backend end of the coverage model, the counterpart of Frontend.
      Model = SolutionModel.GetCurrentSolution().GetDotCoverModel();
    }

    public string Folder { get; }

    /// <summary>
    /// The editors the frontend has open, by file, with the context of their actions.
    /// </summary>
    public Dictionary<string, (JetBrains.TextControl.TextControl, DictionaryDataContext)> Editors { get; } = new();

    public IReadOnlyList<LineHits> Lines { get; }

    public IReadOnlyList<IUnitTestElement> Tests { get; }

    public ComponentCatalog Catalog { get; }

    public ComponentContainer Shell { get; }

    public HostSolution Solution { get; }

    public SolutionModel SolutionModel { get; }

    public DotCoverModel Model { get; }

    /// <summary>
    /// The frontend's end of the plug-in's model, over a socket on 127.0.0.1.
    /// </summary>
    public DotCoverModel Frontend { get; }

    private static DotCoverModel BindFrontend(Lifetime lifetime, JetBrains.Rider.Model.Solution backendSolution)
    {
      var server = new JetBrains.Rd.Impl.SocketWire.Server(lifetime, JetBrains.Collections.Viewable.SynchronousScheduler.Instance);
      Bind(lifetime, backendSolution, server, JetBrains.Rd.IdKind.Server);
      var client = new JetBrains.Rd.Impl.SocketWire.Client(lifetime, JetBrains.Collections.Viewable.SynchronousScheduler.Instance,
        new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, server.Port));
      var frontendSolution = new JetBrains.Rider.Model.Solution();
      Bind(lifetime, frontendSolution, client, JetBrains.Rd.IdKind.Client);
      return frontendSolution.GetDotCoverModel();
    }

    private static void Bind(Lifetime lifetime, JetBrains.Rider.Model.Solution solution, JetBrains.Rd.IWire wire, JetBrains.Rd.IdKind kind)
    {
      // The identities take the side's kind, so the server and the client allocate ids that do not
      // clash.
      var protocol = new JetBrains.Rd.Impl.Protocol(kind.ToString(), new JetBrains.Rd.Impl.Serializers(), new JetBrains.Rd.Impl.Identities(kind),
        JetBrains.Collections.Viewable.SynchronousScheduler.Instance, wire, lifetime);
      // Both ends give the solution the same root id mixed with "solution", so the backend and
      // frontend models match up over the wire.
      solution.Identify(protocol.Identities, JetBrains.Rd.RdId.Root.Mix("solution"));
      solution.Bind(lifetime, protocol, "solution");
    }

    /// <summary>
    /// Binds a new application-wide settings context on each read.
    /// </summary>
    public IContextBoundSettingsStore Settings => Shell.GetComponent<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide);

    /// <summary>
    /// The context holds only the solution; callers add editor or test data with With.
    /// </summary>
    public DictionaryDataContext Context() => new DictionaryDataContext().With(ProjectModelDataConstants.SOLUTION, (ISolution) Solution);

    /// <summary>
    /// The frontend's answer to 034's licence check (<see cref="RdDotCoverLicenseHost"/>): the Host has no licence to give.
    /// </summary>
    public static bool IsLicensed() => false;

    public sealed class TestElement : IUnitTestElement, IUnitTestProvider
    {
      public TestElement(string name, TargetFrameworkId framework)
      {
        ShortName = name;
        TargetFrameworkId = framework;
      }

      /// <summary>
      /// The id comes from the name's hash code, which stays stable only within one process run.
      /// </summary>
      public int Id => ShortName.GetHashCode();

      public string ShortName { get; }

      public IUnitTestProvider Provider => this;

      public IProject Project => null;

      public TargetFrameworkId TargetFrameworkId { get; }

      public bool IsSupported(IHostProvider hostProvider, IProject project, TargetFrameworkId targetFrameworkId) => true;

      public override string ToString() => ShortName;
    }

    /// <summary>
    /// coverage.txt: per line, the assembly, type, method, file and line of a statement, then test=hits for each test that ran it.
    /// A line in another form is a <see cref="FormatException"/> naming it.
    /// </summary>
    public static IReadOnlyList<LineHits> ReadLines(string path) =>
      File.ReadAllLines(path).Select((l, index) => (Text: l, Number: index + 1)).Where(l => l.Text.Trim().Length > 0 && !l.Text.StartsWith("#")).Select(l =>
      {
        var parts = l.Text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var hits = parts.Skip(5).Select(p => p.Split('=')).ToList();
        // Rejected: fewer than five fields, a line number that is not an integer of at least 1, a
        // hit not of the form name=integer, or the same test twice. A count of 0 hits is accepted.
        if (parts.Length < 5 || !int.TryParse(parts[4], out var line) || line < 1 || hits.Any(h => h.Length != 2 || !int.TryParse(h[1], out _))
            || hits.Select(h => h[0]).Distinct().Count() != hits.Count)
          throw new FormatException($"{path}:{l.Number}: '{l.Text}' is not '<assembly> <type> <method> <file> <line> [<test>=<hits> ...]'");
        return new LineHits(parts[0], parts[1], parts[2], parts[3], line, hits.ToDictionary(h => h[0], h => int.Parse(h[1])));
      }).ToList();

    private sealed class ReflectionModels
    {
      /// <summary>
      /// The model is created by reflection, with reflection-based serializers.
      /// </summary>
      public DotCoverIdeModel IdeModel { get; } = new JetBrains.Rd.Reflection.ReflectionRdActivator(new JetBrains.Rd.Reflection.ReflectionSerializers()).Activate<DotCoverIdeModel>();
    }
  }
}
