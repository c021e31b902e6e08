/*
 * Plays the IDE frontend and the UI process against each other over a loopback socket. Connect
 * binds one protocol model per side, and frontend handlers answer the requests. The process side
 * is wrapped in the file dialog, alert and dialog service classes under test. Each test checks how
 * the frontend's answer comes back through these classes, including cancel and asynchronous
 * replies.
 */
using System.Threading;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;
using JetBrains.Profilers.Components;
using JetBrains.Profilers.Settings;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Util;
using JetBrains.Util.Logging;
using ChooseFileType = JetBrains.Application.UI.Controls.FileSystem.ChooseFileType;

namespace JetBrains.Profilers.Tests;

/// <summary>The UI process's dialogs are shown by the IDE frontend, played here over a socket.</summary>
public class DialogTests
{
  /// <summary>
  /// Each side runs on its own single-thread scheduler. The server side takes server identities and
  /// the client side client identities, and the client connects to the server's port. Both models
  /// bind under the same name, typeof(T).Name, so that they pair with each other.
  /// </summary>
  private static (T frontend, T process) Connect<T>(Lifetime lifetime) where T : RdExtBase, new()
  {
    var logger = Logger.GetLogger("test");
    var frontendScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "frontend");
    var server = new SocketWire.Server(lifetime, frontendScheduler);
    var processScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "process");
    var client = new SocketWire.Client(lifetime, processScheduler, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, server.Port));
    var (frontend, process) = (new T(), new T());
    frontend.BindProtocolModel(new Protocol("frontend", new Serializers(), new Identities(IdKind.Server), frontendScheduler, server, lifetime), typeof(T).Name, lifetime, logger);
    process.BindProtocolModel(new Protocol("process", new Serializers(), new Identities(IdKind.Client), processScheduler, client, lifetime), typeof(T).Name, lifetime, logger);
    return (frontend, process);
  }

  [Fact]
  public void FileDialogsAnswerTheFrontendsChoiceAndCancelKeepsTheFolder()
  {
    using var lifetimeDefinition = new LifetimeDefinition();
    var (frontend, process) = Connect<DialogModel>(lifetimeDefinition.Lifetime);
    string answer = "/tmp/snapshots/a.dmw";
    FileDialogParams asked = null;
    // Records the request and answers null while answer is null, which acts as cancel.
    frontend.BrowseForOpenFile.Set((_, request) =>
    {
      asked = request;
      return answer == null ? null : new RdFileSystemPath(answer);
    });
    var settings = new SettingsStore();
    var dialogs = new RiderFileDialog(lifetimeDefinition.Lifetime, process, settings);

    Assert.Equal("/tmp/snapshots/a.dmw", dialogs.BrowseForOpenFile("Open", new[] { new ChooseFileType("Workspaces", "*.dmw") }).FullPath);
    // The frontend receives the title, and the file type's "*.dmw" arrives as the bare extension
    // "dmw".
    Assert.Equal(("Open", "dmw"), (asked.Title, asked.FileTypes[0].Extensions[0]));
    answer = null;
    Assert.Null(dialogs.BrowseForOpenFile("Open", ChooseFileType.AllFilesOnly));
    // After the cancel the stored open-folder setting still holds the value from the earlier pick.
    Assert.Equal("/tmp/snapshots/a.dmw", settings.GetValue((CommonFileDialogsSettings s) => s.OpenFolder));
  }

  [Fact]
  public void MessageBoxesAnswerTheButtonChosen()
  {
    using var lifetimeDefinition = new LifetimeDefinition();
    var (frontend, process) = Connect<MessageBoxModel>(lifetimeDefinition.Lifetime);
    // The frontend answers No to yes/no boxes and Cancel to anything else.
    frontend.MessageBox.Set((_, request) => request.Type == RdMessageBoxType.YesNo ? RdMessageBoxResponse.No : RdMessageBoxResponse.Cancel);
    var alerts = new RiderAlertUser(process, lifetimeDefinition.Lifetime);

    Assert.Equal(DialogBoxCommandId.No, alerts.Alert("Close the workspace?", MessageBoxFlags.YesNo));
    var answered = new ManualResetEventSlim();
    var result = DialogBoxCommandId.OK;
    // The callback may run on another thread, so the test waits up to 5000 ms on the event before
    // reading result.
    alerts.AlertAsync("Stop?", MbButton.OK_CANCEL, MbIcon.QUESTION, id =>
    {
      result = id;
      answered.Set();
    });
    Assert.True(answered.Wait(5000));
    Assert.Equal(DialogBoxCommandId.Cancel, result);

    IDialogService dialogs = new RiderDialog(process, lifetimeDefinition.Lifetime);
    // The answer comes as a task. The frontend's No turns into false.
    var closing = dialogs.ShowMessageDialog("Close the workspace?", "dotMemory", MessageBoxOptions.YesNo);
    Assert.True(closing.Wait(5000));
    Assert.False(closing.Result);
  }
}
