// Plays the IDE for the performance-profiler plug-in: starts its shell and solution components through the component host,
// lets the profiler stand-in leave snapshots in the storage folder, and shows the solution's snapshots, the cleanup, the start gate,
// a profiling session, a snapshot opened through the viewer API and a test session profiled through the Profile host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DotTrace.Ide.Core.Common.Options;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Options;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Common.SubsystemsManagement;
using JetBrains.Common.Timeline.Framework.Interface;
using JetBrains.Common.Util.Shell.Remoting.Zones;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui;
using JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui.DiskManagement;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Backend.Product;
using JetBrains.Rider.Model;
using JetBrains.TextControl;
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
using JetBrains.Collections.Viewable;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.Actions;
using JetBrains.dotTrace.Ide.Core.UnitTesting.Core.UnitTestHostProvider;
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.UnitTestFramework;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util.Dotnet.TargetFrameworkIds;
using JetBrains.HabitatDetector;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Argument;

namespace Host.Jobs
{
  /// <summary>
  /// Run drives one fixed sequence on a single lifetime. The shell is registered, the options page
  /// sets the storage folder and the snapshot files are written. Only then is the shell composed,
  /// the solution started and each later step run against the same settings, disk toolbar and
  /// snapshots collection. The public static helpers take the shell, solution or host as arguments,
  /// so each step can also be called on its own.
  /// </summary>
  public class ProfilerIdeJob : IHostJob
  {
    public string Name => "profiler-ide";

    public string Usage => "<folder>: options, storage cleanup, snapshots of the solution, the profiling start gate, a session, a snapshot tab, profiled tests and navigation between the code and a snapshot, with the storage in <folder>/snapshots";

    public int Run(string[] args)
    {
      if (args.Length != 1)
      {
        Console.Error.WriteLine($"usage: Host {Name} {Usage}");
        return 1;
      }

      // The folder is made absolute once; every storage and output path below is built under it.
      var folder = Path.GetFullPath(args[0]);
      // Ending this definition when Run returns ends the lifetime handed to the shell and the
      // solution, and with it everything bound to them.
      using var definition = new LifetimeDefinition();
      var shell = StartShell(definition.Lifetime);

      // Options: the general page moves the storage folder into <folder> and keeps snapshots 7 days.
      var settings = shell.GetComponent<IDotTraceSnapshotsSettingsProvider>();
      // Each call builds a new page in its own child container, so the page opened again further
      // down is a separate instance from this one.
      var page = OpenGeneralOptionsPage(shell);
      Directory.CreateDirectory(folder);
      // Single throws unless the page holds exactly one folder chooser among all its nested
      // controls. The first spinner is taken as the days setting and the last, used later, as the
      // size limit, so both rely on the order Find returns.
      Find<BeFolderChooser>(page).Single().Folder.Value = Path.Combine(folder, "snapshots");
      Find<BeSpinner>(page).First().Value.Value = 7;
      // The chooser is validated before OnOk, and the next line reads the settings provider back
      // to show what OnOk applied.
      Console.WriteLine($"Options page: folder check {Find<BeFolderChooser>(page).Single().Validate().State}, OK {page.OnOk()}");
      Console.WriteLine($"Storage: {settings.SnapshotsStoragePath.Value}, cleanup after {settings.CleanupByDateThreshold.Value} days");

      // The profiler stand-in leaves three snapshots: two of the solution's App.exe (one 30 days old) and one of another process.
      Directory.CreateDirectory(settings.SnapshotsStoragePath.Value.FullPath);
      // Each file gets a back-dated last write time. With the 7-day threshold set above, App-old
      // at 30 days is the only one past it, while the Other.exe file does not match the solution's
      // output.
      WriteSnapshot(settings.SnapshotsStoragePath.Value, "App-new", "App.exe", 0);
      WriteSnapshot(settings.SnapshotsStoragePath.Value, "App-old", "App.exe", 30);
      WriteSnapshot(settings.SnapshotsStoragePath.Value, "Other", "Other.exe", 0);

      // Compose runs only after the three files exist, so the components it creates find them in
      // storage; the snapshots collection is read after this point.
      shell.Compose();
      var snapshots = shell.GetComponent<IRecentSnapshotsCollection>();
      Console.WriteLine($"Disk tab after the cleanup by days: {string.Join(", ", snapshots.Snapshots.Select(s => s.Name.Value))}");

      var frontend = new Frontend();
      var solution = StartSolution(definition.Lifetime, shell, frontend);

      // The frontend opens the tool window: the backend builds the disk toolbar (used space and a cleanup link).
      var host = solution.GetComponent<DotTraceHostContainerBase>().RdHost;
      solution.GetComponent<DiskManagementControlFactory>();
      host.IsToolWindowVisible.Value = true;
      Console.WriteLine($"Disk toolbar: {Toolbar(host)}");
      // The startup project's output is set to App.exe under the folder, matching the process name
      // of two of the files, before the sessions provider collects the solution's snapshots.
      solution.GetComponent<StartupProjectPathNotifier>().SetOutputs(new[] { FileSystemPath.Parse(Path.Combine(folder, "bin", "App.exe")) }, false);
      var sessions = solution.GetComponent<ISolutionSessionsProvider>();
      // Called before Snapshots is read on the next line, so the list reflects the files and the
      // output set up so far.
      sessions.InitializeSnapshotsIfNeeded();
      Console.WriteLine($"Snapshots of the solution: {string.Join(", ", sessions.Snapshots.Select(s => s.Name.Value))}");
      Console.WriteLine($"Snapshot list (the solution's): {SnapshotList(host)}; disk tab: {DiskTab(host)}");

      // Options again: the cleanup by size, with 0 GB allowed.
      page = OpenGeneralOptionsPage(shell);
      // The last checkbox and last spinner are taken as the size cleanup switch and its limit. A
      // limit of 0 GB means any stored snapshot exceeds it, and the count of .dtp files shows what
      // the cleanup removed from disk.
      Find<BeCheckbox>(page).Last().Property.Value = true;
      Find<BeSpinner>(page).Last().Value.Value = 0;
      page.OnOk();
      Console.WriteLine($"Disk toolbar: {Toolbar(host)}");
      Console.WriteLine($"Disk tab after the cleanup by size (0 GB): [{DiskTab(host)}], " +
                        $"files left: {Directory.GetFiles(settings.SnapshotsStoragePath.Value.FullPath, "*.dtp").Length}");

      // A new snapshot, then the toolbar's cleanup link, confirmed in its dialog.
      snapshots.AddSnapshot(WriteSnapshot(settings.SnapshotsStoragePath.Value, "App-later", "App.exe", 0));
      // Printed before the link is clicked. The cast below assumes the toolbar is a grid, and the
      // first link among its children is taken as the cleanup link. Its confirmation dialog goes
      // through Frontend.Show, which clicks the dialog's first button.
      Console.WriteLine($"Disk toolbar: {Toolbar(host)}");
      ((BeGrid) host.DiskManagementToolbar.Value).Children.OfType<BeControls.BeLink>().First().OnClick();
      Console.WriteLine($"Disk toolbar: {Toolbar(host)}, files left: {Directory.GetFiles(settings.SnapshotsStoragePath.Value.FullPath, "*.dtp").Length}");

      // The start gate is read three times: before any session, while a session registered under
      // the inner lifetime is alive, and after the using block ends that lifetime.
      var canStart = shell.GetComponent<ICanStartProfiling>();
      Console.WriteLine($"Can start profiling: {canStart.CanStart()}");
      using (var session = new LifetimeDefinition())
      {
        shell.GetComponent<SessionsCollection>().AddSession(session.Lifetime);
        Console.WriteLine($"Can start profiling while a session runs: {canStart.CanStart()}");
      }
      Console.WriteLine($"Can start profiling after the session: {canStart.CanStart()}");

      // StartSession keeps its default program and arguments, so the profiled process is sleep
      // with argument 2.
      StartSession(shell, host, frontend);
      // Each key is a thread name followed by frames, separated by semicolons, with one value per
      // stack. Worker is the thread picked later in the threads filter.
      var stacks = new Dictionary<string, double> { ["Main thread;App.Main;App.Run"] = 300, ["Main thread;App.Main"] = 50, ["Worker;App.Run"] = 100 };
      OpenSnapshot(solution, host, snapshots.AddSnapshot(WriteSnapshot(settings.SnapshotsStoragePath.Value, "App-opened", "App.exe", 0, stacks)).SnapshotPath);
      ProfileTests(solution, host);
      ProfilerNavigation.Run(shell, solution, folder);
      return 0;
    }

    // Job 1: the frontend starts a session with the store's default configuration for this OS and .NET, asks the running
    // program for a snapshot and watches the session model; then a web configuration, which this OS can't run.
    public static DotTraceActiveSession StartSession(ComponentContainer shell, DotTraceHost host, Frontend frontend, string program = "sleep", string arguments = "2")
    {
      var launcher = shell.GetComponent<RiderSessionLauncher>();
      // A configuration from the store's template for this OS and .NET, whose argument is then
      // replaced so the profiled process is program with arguments.
      var configuration = StoreConfiguration(new OsAndRuntime(CurrentOs, Runtime.Net));
      configuration.Argument = new StandaloneArgument { FileName = program, Arguments = arguments };
      var started = launcher.StartNewSession(configuration);
      // The active session and the start result on the next line are both read straight after
      // StartNewSession returns, with no wait in between.
      var session = host.ActiveSession.Value;
      Console.WriteLine($"Session start: {started.Result.Value.Status}, waiting text '{session.WaitingForText.Value}', " +
                        $"can start another: {frontend.CanStartProfiling.Value}");
      Console.WriteLine($"Processes: {Processes(session)}");
      // The snapshot command goes to the running program; the next line shows the processes and
      // snapshots the session model holds right after it.
      session.SessionCommand.Fire(ProfilerCoreCommand.GetSnapshot);
      Console.WriteLine($"After the snapshot command: processes {Processes(session)}; snapshots {Snapshots(session)}");
      // Polls every 100 ms until the session reports finished or 30 s pass. With the default sleep
      // 2 it ends after about 2 s; past the deadline the loop just stops, and the next line prints
      // finished False.
      var deadline = DateTime.Now.AddSeconds(30);
      while (!session.SessionIsFinished.Value && DateTime.Now < deadline) System.Threading.Thread.Sleep(100);
      Console.WriteLine($"After the program ended: processes {Processes(session)}; snapshots {Snapshots(session)}; finished {session.SessionIsFinished.Value}");
      // TerminateSession is called synchronously even when the session has finished, then the
      // frontend's CanStartProfiling is printed again.
      session.TerminateSession.Sync(JetBrains.Core.Unit.Instance);
      Console.WriteLine($"Session terminated: can start another: {frontend.CanStartProfiling.Value}");

      // A new configuration is built because the one above was changed. Its IIS argument is a web
      // target, and the refused result's status and error message are printed instead of a
      // session.
      configuration = StoreConfiguration(new OsAndRuntime(CurrentOs, Runtime.Net));
      configuration.Argument = new IISArgument();
      var refused = launcher.StartNewSession(configuration).Result.Value;
      Console.WriteLine($"Web configuration: {refused.Status}: {refused.Error?.Message}; can start another: {frontend.CanStartProfiling.Value}");
      // Returns the first session, the one that ran the program; the refused start is only
      // printed.
      return session;
    }

    // Job 2: the viewer API opens a snapshot file in a tab of the tool window; the frontend closes the tab by its path.
    public static void OpenSnapshot(HostSolution solution, DotTraceHost host, FileSystemPath path)
    {
      var viewer = solution.GetComponent<IDotTraceViewerApi>();
      string Tabs() => $"tabs [{string.Join(", ", host.OpenedSnapshots.Select(s => s.TabName.Value))}], " +
                       $"viewer API snapshots [{string.Join(", ", viewer.Snapshots.Select(s => s.SnapshotPath.Name))}]";
      // The second argument is passed as null. The tabs and the viewer API's own snapshot list are
      // printed side by side after opening and again after closing.
      viewer.OpenSnapshot(path, null);
      Console.WriteLine($"Snapshot opened: {Tabs()}, selected {Path.GetFileName(host.OpenedSnapshotPath.Value)}");
      Console.WriteLine($"Snapshot list: {SnapshotList(host)}");
      // Single throws unless exactly one tab is open, and its view must be a BeSnapshot for the
      // cast.
      ShowSnapshotView(solution, (BeSnapshot) host.OpenedSnapshots.Single().View.Value);
      // The close request carries the full path string of the opened file, so the tab is found by
      // path rather than by tab name.
      host.CloseSnapshotByPathRequest.Fire(path.FullPath);
      Console.WriteLine($"Snapshot closed by path: {Tabs()}");
    }

    // The snapshot's view as the frontend shows it: the call tree, top methods and flame graph tabs, and the filters panel, where
    // the user opens the threads filter's popup and picks a thread.
    private static void ShowSnapshotView(HostSolution solution, BeSnapshot view)
    {
      // A tree grid's rows as text: every cell must be a label, and its text is trimmed. Cells are
      // joined by spaces and rows by semicolons, so a row with cells App.Run and 300 reads App.Run
      // 300.
      string Rows(BeControl grid) => string.Join("; ", ((BeTreeGrid) grid).Rows.Select(r => string.Join(" ", r.Cells.Cast<BeLabel>().Select(c => c.Text.Value.Trim()))));
      Console.WriteLine($"Snapshot view: call tree [{Rows(view.CallTree)}]");
      Console.WriteLine($"Snapshot view: top methods [{Rows(view.TopMethods)}], shown: {view.ShowTopMethods.Value}");
      // The flame graph is a grid of level grids, each holding labels; labels of one level are
      // joined by commas and levels by slashes.
      Console.WriteLine($"Snapshot view: flame graph [{string.Join(" / ", ((BeGrid) view.Icicle).Children.Cast<BeGrid>().Select(level => string.Join(", ", level.Children.Cast<BeLabel>().Select(l => l.Text.Value))))}], shown: {view.ShowFlameGraph.Value}");
      var buttons = ((BeToolbar) view.FiltersPanel).Items.OfType<EnumFilterButton>().ToList();
      // Each filter button shows its header, its applied value's text, and (applied) when that
      // value is set. The same buttons are read before and after the pick, so the change shows in
      // the second print.
      string Filters() => string.Join(", ", buttons.Select(b => $"{b.Header}: {b.AppliedValue.Value.Text}{(b.AppliedValue.Value.IsApplied ? " (applied)" : "")}"));
      Console.WriteLine($"Filters: {Filters()}");
      var threads = buttons.Single(b => b.Header == "Threads");
      // Clicking the threads filter shows a popup, read back from the solution's popup menus; its
      // non-string keys are printed as (all).
      threads.OnClick.Fire(new FilterButtonClick("threads"));
      var menu = solution.GetComponent<JetBrains.Application.UI.Controls.JetPopupMenu.JetPopupMenus>().Shown;
      Console.WriteLine($"Threads popup: {string.Join(", ", menu.ItemKeys.Select(k => k as string ?? "(all)"))}; Worker picked");
      // Firing ItemClicked with Worker acts as the user picking that thread in the popup.
      menu.ItemClicked.Fire("Worker");
      Console.WriteLine($"Filters: {Filters()}");
    }

    // Job 5: the IDE's test runner runs the current session's tests through the Profile host: the test runner process
    // starts under the profiler, one run at a time, and shows in the active session.
    public static UnitTestLaunch ProfileTests(HostSolution solution, DotTraceHost host)
    {
      // Host providers are registered from a new catalog, then the performance provider is added
      // to the test host under both of its provider interfaces.
      solution.Register(Catalog().ComponentsMarkedWith(typeof(UnitTestHostProviderAttribute)));
      var provider = solution.GetComponent<PerformanceHostProvider>();
      UnitTestHost.Instance.Register(provider);
      UnitTestHost.Instance.Register((IHostProviderDescriptor) provider);
      // One test element, with a framework id built from version 10.0, forms both the solution's
      // elements and the session's.
      var tests = new IUnitTestElement[] { new CoverageIde.TestElement("AppTests.Adds", new TargetFrameworkId(true, new Version(10, 0))) };
      UnitTestLauncher.Instance.SolutionElements = tests;
      UnitTestLauncher.Instance.Solution = solution;
      // Each runner process is replaced by a shell that echoes and sleeps one second, whatever the
      // element, so the exit codes printed come from that command.
      UnitTestLauncher.Instance.RunnerStartInfo = _ => new System.Diagnostics.ProcessStartInfo("/bin/sh", "-c \"echo test runner; sleep 1\"");
      var session = new UnitTestSession("Tests", new ElementsCriterion(tests), tests);
      // The action finds the session through the data context's current-session key; the launch it
      // makes is then read back as LastLaunch.
      new ProfileAllTestsFromCurrentSessionAction().Execute(new DictionaryDataContext().With(UnitTestDataConstants.Session.CURRENT, session), null);
      var launch = UnitTestLauncher.Instance.LastLaunch;
      Console.WriteLine($"Tests profiled through host '{launch.HostId}': parallel runs {launch.Settings.MaxParallelRunsInLaunch.Value}, " +
                        $"exit timeout {launch.Settings.TestRunner.HangingTestRunner.ExitTimeout.Value}s; " +
                        $"runner exit codes {string.Join(", ", launch.Processes.Select(p => p.ExitCode))}; session '{host.ActiveSession.Value?.Message}' processes {Processes(host.ActiveSession.Value)}");
      return launch;
    }

    /// <summary>
    /// Any platform other than Windows and macOS maps to Linux.
    /// </summary>
    private static Os CurrentOs =>
      PlatformUtil.RuntimePlatform switch { JetPlatform.Windows => Os.Windows, JetPlatform.MacOsX => Os.MacOS, _ => Os.Linux };

    // The store's default profiling configuration for the OS and runtime.
    public static ProfileConfiguration StoreConfiguration(OsAndRuntime osAndRuntime)
    {
      // The default id for the OS and runtime must match exactly one template; Single throws on
      // none or several.
      var id = ConfigurationsStore.DefaultSelectedProfileConfigurationId[osAndRuntime];
      return ConfigurationsStore.CreateConfigurationFromTemplate(ConfigurationsStore.Templates.Single(t => t.Id.Id == id), id).Configuration;
    }

    private static string Processes(DotTraceActiveSession session) =>
      string.Join(", ", session.SessionProcesses.Select(p => $"{p.Name.Value} {p.Status.Value}"));

    private static string Snapshots(DotTraceActiveSession session) =>
      string.Join(", ", session.SessionSnapshots.Select(s => $"{s.Process.Value} {s.Status.Value} {Path.GetFileName(s.Path.Value)} {s.Size.Value}"));

    // The options dialog's part: creates the page with what its constructor asks for.
    public static DotTraceIdeGeneralOptionsPage OpenGeneralOptionsPage(ComponentContainer shell)
    {
      // A child container on the shell's lifetime supplies the page's constructor arguments: a
      // Rider page context, the settings store bound application-wide, an icon host and the page
      // type itself.
      var dialog = new ComponentContainer(shell.Lifetime, shell)
        .Register(new OptionsPageContext { IsRider = true })
        .Register(new OptionsSettingsSmartContext(shell.GetComponent<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide)))
        .Register(new IconHostBase())
        .Register(new[] { typeof(DotTraceIdeGeneralOptionsPage) });
      return dialog.GetComponent<DotTraceIdeGeneralOptionsPage>();
    }

    // What the frontend shows of the page: its controls, grids opened.
    public static T[] Find<T>(BeSimpleOptionsPage page) where T : BeControl
    {
      // Depth-first, each control before its children, with grids opened at every depth. A grid
      // holding a label and an inner grid with a checkbox yields grid, label, inner grid,
      // checkbox, the order that First and Last rely on.
      IEnumerable<BeControl> Open(BeControl control) =>
        new[] { control }.Concat(control is BeGrid grid ? grid.Children.SelectMany(Open) : Enumerable.Empty<BeControl>());
      return page.Controls.SelectMany(c => Open(c.Control)).OfType<T>().ToArray();
    }

    public static ComponentContainer StartShell(Lifetime lifetime)
    {
      var catalog = Catalog();
      // Registers the catalog, an in-memory settings store, product configurations, a message box
      // model and every shell component without composing; Run composes later.
      var shell = new ComponentContainer(lifetime).Register(catalog).Register(new InMemorySettingsStore()).Register(new JetBrains.Application.Environment.RunsProducts.ProductConfigurations()).Register(new JetBrains.Rider.Model.MessageBox.MessageBoxModel()).Register(catalog.ComponentsMarkedWith(typeof(ShellComponentAttribute)));
      // Context navigation: the providers with their searches (feature parts).
      shell.Register(new FeatureParts(shell))
        .Register(catalog.ComponentsMarkedWith(typeof(JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation.ContextNavigationProviderAttribute)))
        .Register(catalog.ComponentsMarkedWith(typeof(ShellFeaturePartAttribute)));
      // Sets the global shell instance, so code that reaches the shell through it gets this
      // container.
      JetBrains.ReSharper.Resources.Shell.Shell.Instance = shell;
      return shell;
    }

    public static HostSolution StartSolution(Lifetime lifetime, ComponentContainer shell, Frontend frontend)
    {
      var solution = new HostSolution(lifetime, shell);
      // The solution is registered with the shell's solutions manager before its own parts. Then
      // come its models, the frontend and the catalog's solution components; Compose builds them,
      // and the result is cast back.
      shell.Register(new SolutionsManager { Solution = solution });
      solution.Register(new SolutionModel(new Solution())).Register(new IconHostBase()).Register(new JetBrains.IDE.UI.IconHost()).Register(frontend).Register(new JetBrains.Rider.Model.Notifications.NotificationsModel());
      solution.Register(Catalog().ComponentsMarkedWith(typeof(SolutionComponentAttribute)));
      return (HostSolution) solution.Compose();
    }

    // What the frontend shows of the snapshot list, in the order the backend gives: application and size.
    public static string SnapshotList(DotTraceHost host)
    {
      var list = host.SnapshotsView.Value;
      // ViewToModelMap gives item indexes in view order: a map of 2, 0 prints item 2 first, then
      // item 0.
      return string.Join(", ", list.ViewToModelMap.Value.Select(i => $"{list.Items[i].Application} ({list.Items[i].SizeText})"));
    }

    // What the frontend shows of the disk tab's rows: snapshot, profiling type and size.
    public static string DiskTab(DotTraceHost host) =>
      string.Join(", ", ((BeGrid) host.DiskManagementTab.Value).Children.OfType<BeTreeGrid>().Single().Rows
        .Select(r => $"{((BeLiveLabel) r.Cells[1]).Text} {((BeLabel) r.Cells[2]).Text} {((BeLiveLabel) r.Cells[4]).Text}"));

    // What the frontend shows of the disk toolbar.
    private static string Toolbar(DotTraceHost host) =>
      host.DiskManagementToolbar.Value is BeGrid grid
        ? string.Join(" | ", grid.Children.Select(c => c switch
        {
          BeLiveLabel live => live.Text,
          BeControls.BeLink link => $"[{link.Text}{(link.Enabled.Value ? "" : " (disabled)")}]",
          BeLabel label => label.Text,
          _ => null
        }).Where(t => t != null))
        : "(none)";

    /// <summary>The IDE frontend's dialogs: answers each dialog with its first button, as a user confirming it.</summary>
    public sealed class Frontend : IDialogHost, IOptionsDialogViewOwner, IRdCanStartProfiling
    {
      /// <summary>
      /// Starts true; it is the frontend's side of the start gate, printed after each session step.
      /// </summary>
      public IViewableProperty<bool> CanStartProfiling { get; } = new ViewableProperty<bool>(true);

      public void Show(Func<Lifetime, BeControl> createDialog)
      {
        // The dialog gets a lifetime that ends when Show returns, after its first button has been
        // clicked.
        using var dialogLifetime = new LifetimeDefinition();
        // The cast requires a BeDialog, and the dialog must have at least one button.
        var dialog = (JetBrains.Rider.Model.UIAutomation.BeDialog) createDialog(dialogLifetime.Lifetime);
        Console.WriteLine($"Dialog '{dialog.Title}': {dialog.Buttons[0].Text}");
        dialog.Buttons[0].OnClick?.Invoke();
      }

      /// <summary>
      /// Options dialog requests are only printed.
      /// </summary>
      public void Show(OptionsDialogParameters parameters) => Console.WriteLine($"Options dialog at {parameters.Page}");
    }

    // The profiler stand-in's output: a snapshot file and its description, last written the given days ago.
    public static FileSystemPath WriteSnapshot(FileSystemPath storage, string name, string processName, int daysAgo, Dictionary<string, double> stacks = null)
    {
      // The file name is name plus the storage's snapshot extension.
      var path = storage / (name + RecentSnapshotsStorage.SnapshotExtension);
      // Null stacks become an empty dictionary; the payload is 1024 zero bytes.
      RecentSnapshot.Write(path, new SnapshotInfo { ProcessName = processName, ProfilingType = "Sampling", Stacks = stacks ?? new() }, new byte[1024]);
      // Set after writing, so the write cannot overwrite it; a daysAgo of 30 puts the time 30 days
      // before now.
      File.SetLastWriteTime(path.FullPath, DateTime.Now.AddDays(-daysAgo));
      return path;
    }

    /// <summary>
    /// A new catalog on every call, scanning these assemblies limited to the listed zones; it is
    /// built again for the shell, the solution and the test host providers.
    /// </summary>
    public static ComponentCatalog Catalog() =>
      new(new[]
        {
          typeof(RiderDotTraceHost).Assembly, typeof(ISolutionSessionsProvider).Assembly, typeof(PerformanceHostProvider).Assembly, typeof(RecentSnapshotsCollection).Assembly,
          typeof(ShellComponentAttribute).Assembly, typeof(HostSolution).Assembly
        },
        typeof(IProjectModelZone), typeof(IDotTraceZone), typeof(IViewerOpenerZone), typeof(ILiveRecentSnapshotManagementZone),
        typeof(IRiderModelZone), typeof(ITextControlsZone), typeof(IRiderFeatureZone), typeof(IRiderProductEnvironmentZone),
        typeof(ISubsystemsManagementZone), typeof(ITimelineFrameworkZone), typeof(ILocalSideZone), typeof(JetBrains.DotTrace.Common.DalInterface.Zones.ISnapshotFeaturesZone), typeof(JetBrains.Common.UnitTesting.HostController.IDotCommonUnitTestingZone),
        typeof(JetBrains.ReSharper.Resources.Shell.PsiFeaturesImplZone), typeof(JetBrains.ReSharper.Psi.CSharp.ILanguageCSharpZone));

    private sealed class FeatureParts(ComponentContainer shell) : IFeaturePartsContainer
    {
      /// <summary>
      /// The feature parts of any type are all of the shell's components of that type.
      /// </summary>
      public IEnumerable<T> GetFeatureParts<T>() where T : class => shell.GetComponents<T>();
    }
  }
}
