/*
 * Reports the documents known to the solution's document host to the Roslyn host, along with a
 * normalized path and their text. ViewDocuments queues work under a read lock, which then
 * subscribes to the document host and calls viewAction for each non-sandbox document with that
 * document's own lifetime. GetText reads the buffer under a read lock and rewrites line separators
 * to the document's original endings.
 */
using System;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features;
using JetBrains.RdBackend.Common.Features.Documents;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host.Integration.Documents;
using JetBrains.Util;
using JetBrains.Util.Text;

namespace JetBrains.Rider.Roslyn.Host.Documents
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RiderOpenDocumentsProvider : RoslynOpenDocumentsProvider
  {
    private readonly ISolution mySolution;
    private readonly IShellLocks myShellLocks;
    private readonly ILogger myLogger;
    private readonly RiderDocumentOperationsImplCore myDocumentOperations;

    public RiderOpenDocumentsProvider(ISolution solution, IShellLocks shellLocks, ILogger logger,
      RiderDocumentOperationsImplCore documentOperations)
    {
      mySolution = solution;
      myShellLocks = shellLocks;
      myLogger = logger;
      myDocumentOperations = documentOperations;
    }

    public override void ViewDocuments(Lifetime lifetime,
      Action<Lifetime, string, IDocument> viewAction)
    {
      // The work may run now or be queued for later, and by then the solution may be gone, hence
      // the alive check in the callee.
      myShellLocks.ExecuteOrQueueReadLock(nameof(RiderOpenDocumentsProvider), () =>
      {
        ViewDocumentsMainThread(lifetime, viewAction);
      });
    }

    private void ViewDocumentsMainThread(Lifetime lifetime, Action<Lifetime, string, IDocument> viewAction)
    {
      // An unloaded solution gets no subscription, so viewAction is never called for this request.
      if (!mySolution.IsValidAndAlive())
      {
        myLogger.Trace("Solution is unloaded. Skipping.");
        return;
      }

      var documentHost = mySolution.GetDocumentHost();
      // Each callback's document lifetime is passed on to viewAction unchanged.
      documentHost.ViewDocuments(lifetime, (documentLifetime, key, document, moniker) =>
      {
        if (document.IsSandbox())
        {
          myLogger.Trace($"Document is sandbox, ignore: {document.Location}");
          return;
        }

        var rdMonikerValue = DocumentUtil.GetDocumentPathValue(mySolution, key);
        // If normalization fails, the raw path value from DocumentUtil is passed on as it is.
        if (FileSystemPathParser.TryNormalize(rdMonikerValue, InteractionContext.Local, false, out var normalized, out _))
          rdMonikerValue = normalized;

        viewAction(documentLifetime, rdMonikerValue, document);
      });
    }

    public override string GetText(IDocument document)
    {
      using (ReadLockCookie.Create())
      {
        // Use original line endings to match text control, to match offsets.
        var lineEndings = myDocumentOperations.GetOriginalLineEndings(document);
        return document.Buffer.UnifyLineSeparators(lineEndings);
      }
    }
  }
}
