/*
 * Connects two DialogModel instances over a loopback socket, one as the frontend and one as the
 * process, and drives the process-side dialog wrapper against the frontend's folder endpoint. The
 * frontend handler records each request and returns whatever the answer variable holds when the
 * call arrives. The test changes that variable between calls to check three things: a chosen
 * folder is returned, a call with no folder chosen returns null, and the next request still starts
 * from the folder chosen earlier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using JetBrains.Application.Settings;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Components;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Util.Logging;

namespace JetBrains.Profilers.Tests;

public class RiderFileDialogTests
{
  [Fact]
  public void FolderDialogIsAnsweredByTheFrontendAndCancelKeepsTheRememberedFolder()
  {
    using var definition = new LifetimeDefinition();
    var lifetime = definition.Lifetime;
    var logger = Logger.GetLogger("test");
    // Each side of the wire runs on its own scheduler thread.
    var serverWire = new SocketWire.Server(lifetime, SingleThreadScheduler.RunOnSeparateThread(lifetime, "frontend"), null, "frontend");
    var clientWire = new SocketWire.Client(lifetime, SingleThreadScheduler.RunOnSeparateThread(lifetime, "process"),
      new IPEndPoint(IPAddress.Loopback, serverWire.Port), "process");
    var frontendModel = new DialogModel();
    // Both protocols bind the model under the same name so they address the same remote entities;
    // only their identity kinds differ, server and client.
    frontendModel.BindProtocolModel(new Protocol("frontend", new Serializers(), new Identities(IdKind.Server), SynchronousScheduler.Instance, serverWire, lifetime),
      nameof(DialogModel), lifetime, logger);
    var processModel = new DialogModel();
    processModel.BindProtocolModel(new Protocol("process", new Serializers(), new Identities(IdKind.Client), SynchronousScheduler.Instance, clientWire, lifetime),
      nameof(DialogModel), lifetime, logger);
    var asked = new List<FileDialogParams>();
    var answer = Directory.CreateTempSubdirectory().FullName;
    // The handler closes over the answer variable, so later assignments change what it returns.
    frontendModel.BrowseForOpenFolder.Set((_, request) =>
    {
      asked.Add(request);
      return new RdFileSystemPath(answer);
    });
    // Waits at most ten seconds for the client to connect; the result is not checked.
    SpinWait.SpinUntil(() => clientWire.Connected.Value, TimeSpan.FromSeconds(10));
    var dialogs = new RiderFileDialog(lifetime, processModel, new SettingsStore());

    // The first call returns the temporary folder the frontend answered with.
    Assert.Equal(answer, dialogs.BrowseForFolder("Pick")!.FullPath);
    var chosen = answer;
    answer = "";
    Assert.Null(dialogs.BrowseForFolder("Pick"));
    dialogs.BrowseForFolder("Pick");

    // The title passes through to the frontend unchanged.
    Assert.Equal("Pick", asked[0].Title);
    // The third request, made after the null result, still opens at the folder chosen by the first
    // call, so a cancelled dialog does not replace the remembered folder.
    Assert.Equal(chosen, asked[2].InitialDirectory.Path);
    Directory.Delete(chosen);
  }
}
