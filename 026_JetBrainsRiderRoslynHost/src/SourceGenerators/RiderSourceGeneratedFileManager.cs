/*
 * Tracks which document locations are open in the IDE and reacts to generated files that are
 * added, modified or removed. Added and modified files pass to the base class, then their content
 * goes to Roslyn through the generated-files facade, and then the source generators appender is
 * told about the change. The facade receives the set of open documents and OnFileWrite as a
 * callback. Each reported write passes through the grouping refresh event, and RefreshOpenedFiles
 * sends the frontend a file system refresh request for just the written paths that are open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Collections.Synchronized;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Utils;
using JetBrains.ProjectModel;
using JetBrains.Rd.Tasks;
using JetBrains.RdBackend.Common.Features.Documents;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.SourceGenerators;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Roslyn.Host.Integration.SourceGenerators;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.Rider.Roslyn.Host.SourceGenerators;

[SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
[ZoneMarker(typeof(IRiderFeatureZone))]
public class RiderSourceGeneratedFileManager : RoslynSourceGeneratedFileManager
{
  private readonly Lifetime myLifetime;
  private readonly ISolution mySolution;
  private readonly IRoslynFacade myRoslynFacade;
  /// <summary>
  /// A synchronized set, because the main thread changes it while the grouped refresh handler and
  /// the facade read it.
  /// </summary>
  private readonly SynchronizedSet<VirtualFileSystemPath> myOpenedDocuments = new();
  private readonly SourceGeneratorsAppender mySourceGeneratorsAppender;
  private readonly RoslynGeneratedFileRefreshEvent myRefreshEvent;

  public RiderSourceGeneratedFileManager(Lifetime lifetime, ILogger logger, ISolution solution, IRoslynFacade roslynFacade, ILazy<IDocumentHost> documentHost,
    IContainerComposing containerComposing,
    SourceGeneratorsAppender sourceGeneratorsAppender) : base(logger, roslynFacade)
  {
    myLifetime = lifetime;
    mySolution = solution;
    myRoslynFacade = roslynFacade;
    mySourceGeneratorsAppender = sourceGeneratorsAppender;
    // The document host is lazy, so watching documents waits until the container is composed. The
    // continuation runs on the guarded main-thread scheduler and is tied to this component's
    // lifetime.
    containerComposing.WhenContainerAsyncComposed().ContinueWith(d => 
    {
      documentHost.Value.ViewDocuments(myLifetime, (lf, _, document, _)
        =>
      {
        // A location is added when its document's lifetime starts and removed when that lifetime
        // ends, so the set only holds documents that are open now.
        lf.Bracket(() => myOpenedDocuments.Add(document.Location), () => { myOpenedDocuments.Remove(document.Location); });
      });
    }, lifetime, TaskContinuationOptions.None, solution.Locks.Tasks.GuardedMainThreadScheduler);

    // Writes are gathered into batches, and RefreshOpenedFiles receives each batch.
    myRefreshEvent = new RoslynGeneratedFileRefreshEvent(lifetime, solution, RefreshOpenedFiles);
  }

  protected override void OnFileWrite(VirtualFileSystemPath path)
  {
    myRefreshEvent.Fire(path);
  }

  private void RefreshOpenedFiles(IReadOnlyList<VirtualFileSystemPath> paths)
  {
    // Example: if three written paths arrive and one of them is open, the request carries one full
    // path. If none are open, nothing is sent.
    var pathsToRefresh = paths.Where(p => myOpenedDocuments.Contains(p)).Select(p => p.FullPath).ToList();
    if (pathsToRefresh.Count == 0)
      return;

    var request = new RdFsRefreshRequest(pathsToRefresh, true);
    // The request is started without waiting for its result.
    Threading.TaskEx.NoAwait(mySolution.GetProtocolSolution().GetFileSystemModel().RefreshPaths.Start(myLifetime, request, null).AsTask());
  }

  public override void OnFileAdded(ISourceGeneratorOutputFile file, Guid roslynProjectId,
      Guid documentId, string fileName, string content, int codePage)
  {
    // The base class runs first, then the content is updated, and only then is the appender
    // notified of the change.
    base.OnFileAdded(file, roslynProjectId, documentId, fileName, content, codePage);
    UpdateFileContent(roslynProjectId, fileName, content, codePage);
    mySourceGeneratorsAppender.ProcessPsiSourceFileChange(file, PsiModuleChange.ChangeType.Added);
  }

  public override void OnFileModified(ISourceGeneratorOutputFile file, Guid roslynProjectId,
    Guid documentId, string fileName, string content, int codePage)
  {
    base.OnFileModified(file, roslynProjectId, documentId, fileName, content, codePage);
    UpdateFileContent(roslynProjectId, fileName, content, codePage);
    mySourceGeneratorsAppender.ProcessPsiSourceFileChange(file, PsiModuleChange.ChangeType.Modified);
  }

  public override void OnFileRemoved(ISourceGeneratorOutputFile file, Guid roslynProjectId, Guid documentId, string fileName)
  {
    base.OnFileRemoved(file, roslynProjectId, documentId, fileName);
    // A removal only notifies the base class and the appender, because there is no content to
    // push.
    mySourceGeneratorsAppender.ProcessPsiSourceFileChange(file, PsiModuleChange.ChangeType.Removed);
  }

  private void UpdateFileContent(Guid roslynProjectId, string fileName, string content, int codePage)
  {
    myRoslynFacade.ScopeFacade<IRoslynGeneratedFilesFacade>(facade =>
    {
      // The facade receives the live open-documents set and OnFileWrite, which lets it report
      // written files into the grouped refresh.
      facade.UpdateContent(roslynProjectId, fileName, content, codePage, myOpenedDocuments, OnFileWrite);
    });
  }
}
