/*
 * Tests the component that links the dotMemory backend model to the profiler entry point. A
 * profiling request waits until the process reports Running, then sends a configuration file path
 * over the model's Profile signal and opens a session on the solution's dotMemory host. File
 * dialogs asked by the process go to ICommonFileDialogs, and the answer comes back on
 * ReceiveSingleFilePath. Each test builds the component from the shared fields, so the start flag
 * and the host session it changes can be read back. The order in the tests matters: OnModelCreated
 * comes before any signal is fired or advised, and AppState changes drive the outcome.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.Collections.Viewable;
using JetBrains.DotMemory.Ide.Rider.SolutionComponents;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DotMemory.Ide.Rider.Tests;

public class DotMemoryProcessTests
{
  /// <summary>
  /// Holds the start flag the component shares with the entry point. It starts true, so a test can
  /// see profiling clear it and a finished session set it again.
  /// </summary>
  private sealed class CanStart : IRdCanStartProfiling
  {
    public IViewableProperty<bool> CanStartProfiling { get; } = new ViewableProperty<bool>(true);
  }

  // Plays the frontend's file dialog: answers with the given path, or null for a cancelled dialog.
  private sealed class FileDialogs(string? answer) : ICommonFileDialogs
  {
    /// <summary>
    /// Keeps the filter types of the last dialog, so a test can check which extensions reached the
    /// frontend. It stays null until a dialog is asked.
    /// </summary>
    public ChooseFileType[]? AskedFilter;

    public FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null)
    {
      AskedFilter = filetypes;
      return answer == null ? null : FileSystemPath.Parse(answer);
    }
  }

  /// <summary>
  /// One lifetime serves the dispatcher, the entry point and every Advise in a test. xUnit makes a
  /// new instance per test, so these fields are not shared between tests.
  /// </summary>
  private readonly LifetimeDefinition myLifetime = new();
  private readonly Solution mySolution = new();
  private readonly CanStart myCanStart = new();
  private readonly DotMemoryBackendModel myModel = new();

  /// <summary>
  /// Each call wraps mySolution in a new SolutionModel. The entry points built in the tests wrap
  /// the same Solution, so GetDotMemoryHost sees the session they open.
  /// </summary>
  private DotMemoryRiderExternalProcessComponent CreateProcessComponent(ICommonFileDialogs dialogs) =>
    new(new SolutionModel(mySolution), myCanStart, new RdDispatcher(myLifetime.Lifetime), dialogs, Logger.GetLogger("test"));

  /// <summary>
  /// Allocations are set to Always here. The round-trip test shows a file written directly keeps
  /// that value, while the first test shows the file the component sends does not.
  /// </summary>
  private static ProfileConfiguration MemoryConfiguration() =>
    new() { Info = new MemoryInfo { CollectAllocations = Collect.Always }, HostParameters = new LocalHostParameters() };

  [Fact]
  public void RunProfilingSendsTheProcessAConfigurationFileOnceItRuns()
  {
    var process = CreateProcessComponent(new FileDialogs(null));
    var entryPoint = new DotMemoryProfilerEntryPoint(myLifetime.Lifetime, new SolutionModel(mySolution), myCanStart, Logger.GetLogger("test"), process);
    var sent = new List<string>();

    // The task is read only after the process reports Running, which shows it can be started
    // before the model even exists.
    var task = entryPoint.RunProfiling(MemoryConfiguration(), isAttach: true);
    process.OnModelCreated(myLifetime.Lifetime, myModel);
    myModel.Profile.Advise(myLifetime.Lifetime, sent.Add);
    // Nothing is sent while the process has not reported Running, even though the model is already
    // connected and advised.
    Assert.Empty(sent);
    // Reporting Running triggers the send. It also completes the task with Success, clears the
    // start flag and leaves an unfinished session on the host.
    process.AppState.Value = RemoteApplicationState.Running;

    Assert.Equal(RdTaskStatus.Success, task.Result.Value.Status);
    Assert.False(myCanStart.CanStartProfiling.Value);
    Assert.False(mySolution.GetDotMemoryHost().ProfilingSession.Value.IsFinished.Value);
    var read = new ProfileConfiguration();
    var document = new XmlDocument();
    // XmlDocument.Load with a string opens it as a path, so the Profile signal carries the file's
    // location, not its XML text.
    document.Load(Assert.Single(sent));
    read.ReadFromXml(null!, document.DocumentElement!);
    var info = Assert.IsType<MemoryInfo>(read.Info);
    // For this attach run, the sent file has allocations Off and finalizers on, whatever
    // MemoryConfiguration asked for.
    Assert.Equal(Collect.Off, info.CollectAllocations);
    Assert.True(info.CollectFinalizers);
  }

  [Fact]
  public void FileDialogGoesToTheFrontendAndItsAnswerBackToTheProcess()
  {
    var results = new List<FileDialogResult>();
    var dialogs = new FileDialogs("/tmp/a.dmw");
    CreateProcessComponent(dialogs).OnModelCreated(myLifetime.Lifetime, myModel);
    myModel.ReceiveSingleFilePath.Advise(myLifetime.Lifetime, results.Add);

    // Firing the dialog signal makes the component call BrowseForOpenFile with a single filter
    // built from the extension list. It then sends the chosen path back with the same FileType.
    myModel.OpenSingleFileDialog.Fire(new FileDialogOptions("Open", new List<string> { "dmw" }, FileType.Workspace));

    Assert.Equal(new[] { "dmw" }, Assert.Single(dialogs.AskedFilter!).Extensions);
    Assert.Equal("/tmp/a.dmw", Assert.Single(results).Path);
    Assert.Equal(FileType.Workspace, results[0].FileType);
  }

  [Fact]
  public void CancelledFileDialogSendsNoPath()
  {
    var results = new List<FileDialogResult>();
    CreateProcessComponent(new FileDialogs(null)).OnModelCreated(myLifetime.Lifetime, myModel);
    myModel.ReceiveSingleFilePath.Advise(myLifetime.Lifetime, results.Add);

    myModel.OpenSingleFileDialog.Fire(new FileDialogOptions("Open", new List<string> { "dmw" }, FileType.Workspace));

    // A cancelled dialog still produces exactly one result, with a null Path, rather than no
    // result at all.
    Assert.Null(Assert.Single(results).Path);
  }

  [Fact]
  public void ConfigurationFileRoundTrip()
  {
    var file = MemoryConfiguration().CreateProfileConfigurationFile();

    var document = new XmlDocument();
    document.Load(file.FullPath);
    Assert.Equal("Configuration", document.DocumentElement!.Name);
    var read = new ProfileConfiguration();
    read.ReadFromXml(null!, document.DocumentElement);
    Assert.Equal(Collect.Always, Assert.IsType<MemoryInfo>(read.Info).CollectAllocations);
    Assert.IsType<LocalHostParameters>(read.HostParameters);
    File.Delete(file.FullPath);
  }

  [Fact]
  public void ProfilingIsRefusedWhenTheProcessFailedOrTheConfigurationIsNotMemory()
  {
    var process = CreateProcessComponent(new FileDialogs(null));
    var entryPoint = new DotMemoryProfilerEntryPoint(myLifetime.Lifetime, new SolutionModel(mySolution), myCanStart, Logger.GetLogger("test"), process);

    // A TimelineInfo configuration is Canceled while the process state is still at its default.
    Assert.Equal(RdTaskStatus.Canceled, entryPoint.RunProfiling(new ProfileConfiguration { Info = new TimelineInfo() }, false).Result.Value.Status);
    // Once the process reports Error, even a memory configuration is Canceled.
    process.AppState.Value = RemoteApplicationState.Error;
    Assert.Equal(RdTaskStatus.Canceled, entryPoint.RunProfiling(MemoryConfiguration(), false).Result.Value.Status);
    // Neither refusal clears the start flag.
    Assert.True(myCanStart.CanStartProfiling.Value);
  }

  [Fact]
  public void SessionCommandsReachTheProcessAndItsFinishEndsTheSession()
  {
    var process = CreateProcessComponent(new FileDialogs(null));
    var entryPoint = new DotMemoryProfilerEntryPoint(myLifetime.Lifetime, new SolutionModel(mySolution), myCanStart, Logger.GetLogger("test"), process);
    entryPoint.RunProfiling(MemoryConfiguration(), false);
    process.OnModelCreated(myLifetime.Lifetime, myModel);
    process.AppState.Value = RemoteApplicationState.Running;
    var session = mySolution.GetDotMemoryHost().ProfilingSession.Value;

    // The host-side Restore command reaches the backend model as TakeSnapshot.
    session.SessionCommand.Fire(DotMemoryHostSessionCommandType.Restore);
    Assert.Equal(DotMemoryBackendSessionCommand.TakeSnapshot, myModel.SessionCommand.Value);
    // When the backend reports profiling finished, the host session ends, starting is allowed
    // again and the backend command goes back to NoCommand.
    myModel.IsProfilingFinished.Value = true;

    Assert.True(session.IsFinished.Value);
    Assert.True(myCanStart.CanStartProfiling.Value);
    Assert.Equal(DotMemoryBackendSessionCommand.NoCommand, myModel.SessionCommand.Value);
  }
}
