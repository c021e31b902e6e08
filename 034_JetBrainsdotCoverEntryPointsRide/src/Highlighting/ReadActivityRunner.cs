/*
 * Runs a coverage markup update as an interruptible read activity, restarting it whenever it is
 * cancelled until it completes or the caller's interruption lifetime ends. The caller's
 * TaskCompletionSource is resolved with Missing.Value after the completion callback runs, or
 * cancelled once that lifetime is dead. ReadActivityContext carries the document, the markup, the
 * statement sets and the results the start, run and completed callbacks collect. Statements turns
 * a coverage-changed event into the sets of statements whose backgrounds and line markers must be
 * removed or refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Threading;
using JetBrains.DocumentModel;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Background;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.Lifetimes;
using JetBrains.RdBackend.Common.Features.Daemon;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;
using Contract = JetBrains.dotCover.Workspace.Contract;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting
{
  [UsedImplicitly]
  internal class ReadActivityRunner : IReadActivityRunner
  {
    /// <summary>
    /// Component lifetime that owns the activity and any postponed restart; the per-call
    /// interruptionLifetime is separate.
    /// </summary>
    private readonly Lifetime myLifetime;
    private readonly IShellLocks myShellLocks;

    public ReadActivityRunner(Lifetime lifetime, IShellLocks shellLocks)
    {
      myLifetime = lifetime;
      myShellLocks = shellLocks;
    }

    public Task<Missing> Start(
      Lifetime interruptionLifetime,
      TaskCompletionSource<Missing> taskCompletionSource,
      ReadActivityContext context,
      Action<ReadActivityContext> actionStart,
      Action<ReadActivityContext> actionRun,
      Action<ReadActivityContext> actionCompleted)
    {
      // Calls the local function below, which calls itself again to retry after a cancellation.
      Start();
      return taskCompletionSource.Task;

      void Start()
      {
        // Each attempt builds a fresh interruption set tied to interruptionLifetime, so ending
        // that lifetime interrupts the running attempt.
        InterruptionSet interruptionSet = new InterruptionSet(LifetimeInterruptionSource.Create(interruptionLifetime));
        var activity = new InterruptableReadActivityThe(myLifetime, myShellLocks, interruptionSet)
        {
          FuncStart = () => actionStart(context),
          FuncRun = () => actionRun(context),
          FuncCompleted = () =>
          {
            // Once the caller's lifetime is dead, the result is not set and the task is cancelled
            // instead.
            if (IsInterruptionLifetimeDead())
              return;
            actionCompleted(context);
            taskCompletionSource.TrySetResult(Missing.Value);
          },
          FuncCancelled = () =>
          {
            if (IsInterruptionLifetimeDead())
              return;
            // A cancelled attempt restarts from actionStart with the same context object, so
            // anything the callbacks stored in it is not cleared between attempts.
            Start();
          }
        };

        try
        {
          activity.DoStart();
        }
        catch (OperationCanceledException)
        {
          // If starting throws a cancellation, the retry is queued on the shell locks after 100 ms
          // and bound to the component lifetime.
          IThreadingEx.QueueAt(myShellLocks, myLifetime, "DotCoverRiderMarkupModelContributor.PostponedStartReadActivity", 100.Milliseconds(), () =>
          {
            if (IsInterruptionLifetimeDead())
              return;
            Start();
          });
        }
      }

      // Has a side effect: returning true also cancels the task, and TrySetCanceled makes repeated
      // calls harmless.
      bool IsInterruptionLifetimeDead()
      {
        if (!interruptionLifetime.IsAlive)
        {
          taskCompletionSource.TrySetCanceled();
          return true;
        }

        return false;
      }
    }
  }

  /// <summary>
  /// Mutable state shared by all three callbacks of one update; the readonly fields are fixed at
  /// construction, and the collections are filled while the activity runs.
  /// </summary>
  public class ReadActivityContext
  {
    internal readonly IDocument Document;
    internal readonly IDocumentCoverageMarkup DocumentCoverageMarkup;
    internal readonly RiderMarkupModelContributor MarkupModelContributor;
    internal readonly Statements Statements;
    internal readonly DocumentHighlightersInfo ValidDocumentInfo;
    /// <summary>
    /// A statement can own several backgrounds, while one line marker can stand for several
    /// statements, hence the opposite key directions of the two maps.
    /// </summary>
    internal readonly OneToListMap<Contract.DocumentsMarkup.StatementId, RiderCoverageBackgroundHighlighter> BackgroundsToAdd = new OneToListMap<Contract.DocumentsMarkup.StatementId, RiderCoverageBackgroundHighlighter>();
    internal readonly JetHashSet<IHighlighter> HighlightersToUpdate = new JetHashSet<IHighlighter>();
    internal readonly OneToListMap<RiderCoverageLineMarkerHighlighter, Contract.DocumentsMarkup.StatementId> LineMarkersToAdd = new OneToListMap<RiderCoverageLineMarkerHighlighter, Contract.DocumentsMarkup.StatementId>();
    /// <summary>
    /// Left null until a callback assigns it.
    /// </summary>
    internal IEnumerable<Pair<TextRange, StatementCoverageInfo>> NewDocumentCoverageInfo;

    internal ReadActivityContext(RiderMarkupModelContributor markupModelContributor, IDocumentCoverageMarkup documentCoverageMarkup, IDocument document, Statements statements, DocumentHighlightersInfo validDocumentInfo)
    {
      MarkupModelContributor = markupModelContributor;
      DocumentCoverageMarkup = documentCoverageMarkup;
      Document = document;
      Statements = statements;
      ValidDocumentInfo = validDocumentInfo;
    }
  }

  public class Statements
  {
    /// <summary>
    /// True when either the changed ranges or the changed coverage details are unknown (null); in
    /// that case StatementsToRemoveOrUpdateHighlighters is left empty.
    /// </summary>
    public readonly bool EverythingChanged;
    public readonly JetHashSet<Contract.DocumentsMarkup.StatementId> StatementsToRemoveBackgrounds = new JetHashSet<Contract.DocumentsMarkup.StatementId>();
    public readonly JetHashSet<Contract.DocumentsMarkup.StatementId> StatementsToRemoveLineMarkers = new JetHashSet<Contract.DocumentsMarkup.StatementId>();
    public readonly JetHashSet<Contract.DocumentsMarkup.StatementId> StatementsToRemoveOrUpdateHighlighters = new JetHashSet<Contract.DocumentsMarkup.StatementId>();
    public readonly JetHashSet<Contract.DocumentsMarkup.StatementId> StatementsToUpdateBackgrounds = new JetHashSet<Contract.DocumentsMarkup.StatementId>();
    public readonly JetHashSet<Contract.DocumentsMarkup.StatementId> StatementsToUpdateLineMarkers = new JetHashSet<Contract.DocumentsMarkup.StatementId>();

    internal Statements(CoverageChangedEventArgs args, DocumentHighlightersInfo validDocumentInfo, HighlightingMode highlightingMode)
    {
      // Unknown ranges mean the whole document: every existing background and marker is removed,
      // and nothing is kept for update.
      if (args.StatementsWithChangedRanges == null)
      {
        EverythingChanged = true;
        StatementsToRemoveBackgrounds.AddRange(validDocumentInfo.StatementBackgrounds.Keys);
        StatementsToRemoveLineMarkers.AddRange(validDocumentInfo.StatementLineMarkers.Keys);
      }
      else
      {
        // In markers-only mode every background goes; otherwise only statements whose ranges
        // changed lose theirs.
        if (highlightingMode == HighlightingMode.OnlyMarkers)
          StatementsToRemoveBackgrounds.AddRange(validDocumentInfo.StatementBackgrounds.Keys);
        else if (args.StatementsWithChangedRanges.Count > 0)
          StatementsToRemoveBackgrounds.AddRange(args.StatementsWithChangedRanges);

        // Line-backgrounds-only mode shows no line markers, so all are removed.
        if (highlightingMode == HighlightingMode.OnlyFullLine)
          StatementsToRemoveLineMarkers.AddRange(validDocumentInfo.StatementLineMarkers.Keys);
        else if (args.StatementsWithChangedRanges.Count > 0)
        {
          // Removing a changed statement's marker also removes markers for every statement that
          // shares one with it; for example, if A and B share a marker and only A's range changed,
          // both A and B land here.
          IEnumerable<Contract.DocumentsMarkup.StatementId> s = args.StatementsWithChangedRanges.SelectMany(id => validDocumentInfo.GetStatementsWithCommonLineMarkers(id));
          StatementsToRemoveLineMarkers.AddRange(s);
        }

        // Unknown coverage details mean every highlighter that survives removal is refreshed.
        if (args.NodesWithChangedCoverageDetails == null)
        {
          EverythingChanged = true;

          StatementsToUpdateBackgrounds.AddRange(validDocumentInfo.StatementBackgrounds.Keys.Where(id => !StatementsToRemoveBackgrounds.Contains(id)));
          StatementsToUpdateLineMarkers.AddRange(validDocumentInfo.StatementLineMarkers.Keys.Where(id => !StatementsToRemoveLineMarkers.Contains(id)));
        }
        else if (args.NodesWithChangedCoverageDetails.Count > 0)
        {
          // Only surviving statements whose method node is in the changed set are refreshed; with
          // backgrounds S1 in M1 and S2 in M2, and changed nodes {M1}, only S1 is added.
          StatementsToUpdateBackgrounds.AddRange(validDocumentInfo.StatementBackgrounds.Keys.Where(id => !StatementsToRemoveBackgrounds.Contains(id) && args.NodesWithChangedCoverageDetails.Contains(id.MethodNodeId)));
          StatementsToUpdateLineMarkers.AddRange(validDocumentInfo.StatementLineMarkers.Keys.Where(id => !StatementsToRemoveLineMarkers.Contains(id) && args.NodesWithChangedCoverageDetails.Contains(id.MethodNodeId)));
        }
      }

      // For partial updates, the union of all four sets lists every statement whose individual
      // highlighters must be touched.
      if (!EverythingChanged)
      {
        StatementsToRemoveOrUpdateHighlighters.AddRange(StatementsToRemoveBackgrounds);
        StatementsToRemoveOrUpdateHighlighters.AddRange(StatementsToRemoveLineMarkers);

        StatementsToRemoveOrUpdateHighlighters.AddRange(StatementsToUpdateBackgrounds);
        StatementsToRemoveOrUpdateHighlighters.AddRange(StatementsToUpdateLineMarkers);
      }
    }
  }
}
