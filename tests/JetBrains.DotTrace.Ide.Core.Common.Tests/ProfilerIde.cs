// Starts the plug-in's components as the IDE does (through the component host), with the snapshot storage in a fresh folder.
using System;
using System.IO;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.IDE.UI;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Common.Util.Shell;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;
using Host.Jobs;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public sealed class ProfilerIde : IDisposable
{
  /// <summary>
  /// Owns the shell and every solution opened from it. Dispose terminates it.
  /// </summary>
  private readonly LifetimeDefinition myLifetime = new();
  public ComponentCatalog Catalog => myCatalog;

  /// <summary>
  /// Field initializers run before the constructor body, so the catalog is ready when Shell is
  /// built from it.
  /// </summary>
  private readonly ComponentCatalog myCatalog = ProfilerIdeJob.Catalog();

  public ProfilerIde()
  {
    // The shell is filled with the catalog, in-memory settings, product configurations, a
    // message-box model and every ShellComponent type. It is not composed here; Start composes it.
    Shell = new ComponentContainer(myLifetime.Lifetime).Register(myCatalog).Register(new InMemorySettingsStore()).Register(new JetBrains.Application.Environment.RunsProducts.ProductConfigurations()).Register(new JetBrains.Rider.Model.MessageBox.MessageBoxModel()).Register(myCatalog.ComponentsMarkedWith(typeof(ShellComponentAttribute)));
    Settings = Shell.GetComponent<IDotTraceSnapshotsSettingsProvider>();
    // Each instance stores snapshots in a new folder under the temp path. The "N" format gives 32
    // hex digits with no hyphens.
    Settings.SnapshotsStoragePath.Value = FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "profiler-ide-tests", Guid.NewGuid().ToString("N")));
    Directory.CreateDirectory(Storage.FullPath);
    // Keeps the first folder, so Dispose deletes it even after a test moves the storage path.
    myRoot = Storage.FullPath;
  }

  private readonly string myRoot;

  public ComponentContainer Shell { get; }

  public FrontendDialogs Frontend { get; } = new();

  public JetBrains.Rider.Model.Notifications.NotificationsModel Notifications { get; } = new();

  /// <summary>The frontend's dialogs: each is answered with the button the test picks.</summary>
  public sealed class FrontendDialogs : IDialogHost, IOptionsDialogViewOwner, JetBrains.Profiler.Configurations.IRdCanStartProfiling
  {
    public JetBrains.Collections.Viewable.IViewableProperty<bool> CanStartProfiling { get; } = new JetBrains.Collections.Viewable.ViewableProperty<bool>(true);

    /// <summary>
    /// The index of the dialog button to press. It defaults to 0, the first button.
    /// </summary>
    public int Answer { get; set; }
    public string? OpenedOptionsPage { get; private set; }

    /// <summary>
    /// The dialog is built under its own lifetime, which ends when Show returns. The cast expects a
    /// BeDialog, and an Answer beyond its buttons throws. A button with no handler does nothing.
    /// </summary>
    public void Show(Func<Lifetime, BeControl> createDialog)
    {
      using var dialogLifetime = new LifetimeDefinition();
      ((JetBrains.Rider.Model.UIAutomation.BeDialog) createDialog(dialogLifetime.Lifetime)).Buttons[Answer].OnClick?.Invoke();
    }

    /// <summary>
    /// Records the requested page's id without showing anything.
    /// </summary>
    public void Show(OptionsDialogParameters parameters) => OpenedOptionsPage = parameters.Page;
  }
  public IDotTraceSnapshotsSettingsProvider Settings { get; }
  public FileSystemPath Storage => Settings.SnapshotsStoragePath.Value;

  /// <summary>
  /// Composing the shell creates the components, and the recent-snapshots collection is returned
  /// for the test to inspect.
  /// </summary>
  public IRecentSnapshotsCollection Start() => Shell.Compose().GetComponent<IRecentSnapshotsCollection>();

  // The IDE keeps the open solution in its solutions manager.
  public HostSolution OpenSolution()
  {
    // The solution shares the shell and is put into a SolutionsManager before its components are
    // composed. Frontend is registered as its dialog host and start flag.
    var solution = new HostSolution(myLifetime.Lifetime, Shell);
    Shell.Register(new SolutionsManager { Solution = solution });
    return (HostSolution) solution.Register(new SolutionModel(new Solution())).Register(new IconHostBase()).Register(new JetBrains.IDE.UI.IconHost()).Register(Frontend).Register(Notifications).Register(myCatalog.ComponentsMarkedWith(typeof(SolutionComponentAttribute))).Compose();
  }

  // What the profiler stand-in leaves in a folder: a snapshot file of the given size and its description.
  public FileSystemPath WriteSnapshot(string name, string processName, int daysAgo, long size = 1024, FileSystemPath folder = null, SnapshotInfo info = null)
  {
    // The file goes into the given folder, or into the storage folder if none is given, with the
    // snapshot extension added to the name.
    var path = (folder ?? Storage) / (name + RecentSnapshotsStorage.SnapshotExtension);
    info ??= new SnapshotInfo();
    info.ProcessName = processName;
    RecentSnapshot.Write(path, info, new byte[0]);
    // The description is written with empty content, then SetLength pads or truncates the file to
    // exactly size bytes.
    using (var file = File.OpenWrite(path.FullPath)) file.SetLength(size);
    // Moves the modified time back by daysAgo days, for date-based cleanup to see.
    File.SetLastWriteTime(path.FullPath, DateTime.Now.AddDays(-daysAgo));
    return path;
  }

  /// <summary>
  /// Sorted by name, so comparisons don't depend on the collection's order.
  /// </summary>
  public static string[] Names(System.Collections.Generic.IEnumerable<ILiveRecentSnapshot> snapshots) =>
    snapshots.Select(s => s.Name.Value).OrderBy(n => n).ToArray();

  public void Dispose()
  {
    // Ends the components' lifetime before the folder, subfolders included, is deleted.
    myLifetime.Terminate();
    Directory.Delete(myRoot, true);
  }
}
