/*
 * Shows dynamic program analysis issue frames as editor highlighters and gutter marks in open
 * documents. For each visible text control, the constructor subscribes to the aggregator's
 * collection of stack frame ids for that document's path. Add and remove events go into one shared
 * concurrent queue. A background actor drains the queue inside a read that waits for committed
 * PSI, resolves each frame to text ranges, and posts every markup change to a UI actor on the main
 * thread. A shared task counter moves the public state to Processing and back to Ready. Ranges of
 * edited documents are saved when a control closes and restored later when checksums match.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.PsiComponents;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Ide.Core.DocumentsMarkup;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.DocumentManagers;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Impl;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.TextControl;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.DocumentMarkup.Adornments;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using JetBrains.Util.Logging;

namespace DPA.Core.Presentation.Impl
{
  [UsedImplicitly]
  public partial class HighlightingService
  {
    /// <summary>
    /// Markup key for per-frame highlighters. Only this key is removed when highlighting is
    /// switched off; gutter marks stay so the highlighters can be rebuilt from them.
    /// </summary>
    public const string DpaHighlightingKey = "DpaHighlighting";
    public const string DpaGutterKey = "DpaGutter";
    /// <summary>
    /// Key for temporary highlighters that HoverHandler adds while the pointer is over a gutter
    /// mark.
    /// </summary>
    public const string DpaHoverKey = "DpaHover";
    
    /// <summary>
    /// A frame spanning this many lines or more gets a highlighter on its first line only (see
    /// RequiresReduce).
    /// </summary>
    private const int LinesCountRequiresReduce = 5;
    
    private static readonly ILogger ourLogger = Logger.GetLogger<HighlightingService>();

    [NotNull] private readonly IShellLocks myLocks;
    [NotNull] private readonly IDocumentMarkupManager myDocumentMarkupManager;
    [NotNull] private readonly IHighlightingSettingsService myHighlightingSettingsService;
    [NotNull] private readonly FrameAggregator myFrameAggregator;
    [NotNull] private readonly IDocumentChecksumsCache myChecksumsCache;
    [NotNull] private readonly ModifiedRangeStorage myModifiedRangeStorage;
    [NotNull] private readonly FilterByStackFrame myFilterByStackFrame;
    [NotNull] private readonly HighlightingTooltipProvider myHighlightingTooltipProvider;
    [NotNull] private readonly SuppressActionsGenerator mySuppressActionsGenerator;
    [NotNull] private readonly ISolution mySolution;
    [NotNull] private readonly MethodDeclarationsCache myMethodDeclarationsCache;
    /// <summary>
    /// Reanalyze callback of the codebase filter service, handed to each FrameInfosHighlighting
    /// created here.
    /// </summary>
    [NotNull] private readonly Action myReanalyzeAction;
    [NotNull] private readonly ISolutionStatistics myStatistics;
    /// <summary>
    /// Every markup mutation is posted here; the handler simply invokes the action on the guarded
    /// main-thread scheduler until the solution closes.
    /// </summary>
    [NotNull] private readonly Actor<Action> myUiActor;
    /// <summary>
    /// Ready when idle, Processing while queued frame events are outstanding; set by the
    /// subscription callback and by Decrement.
    /// </summary>
    [NotNull] private readonly IAsyncDataController<ProcessingState> myState = DataProviders.CreateAsync(ProcessingState.Ready);
    
    /// <summary>
    /// Number of enqueued frame events not yet finished. It is incremented on the main thread and
    /// decremented from the background and UI actors, hence Interlocked.
    /// </summary>
    private int myTaskCount;
    
    public IDataProvider<ProcessingState> State => myState.SwitchToMainThread();

    public HighlightingService([NotNull] IShellLocks locks, [NotNull] IDocumentMarkupManager documentMarkupManager,
      [NotNull] ITextControlManager textControlManager, [NotNull] ICodebaseFilterService codebaseFilterService, 
      [NotNull] IHighlightingSettingsService highlightingSettingsService, [NotNull] FrameAggregator frameAggregator,
      [NotNull] IDocumentChecksumsCache checksumsCache, [NotNull] PdbFileNameToSolutionFile pathResolverCache,
      [NotNull] ModifiedRangeStorage modifiedRangeStorage, [NotNull] FilterByStackFrame filterByStackFrame,
      [NotNull] HighlightingTooltipProvider highlightingTooltipProvider, 
      [NotNull] SuppressActionsGenerator suppressActionsGenerator, [NotNull] ISolution solution,
      [NotNull] MethodDeclarationsCache methodDeclarationsCache, ISolutionStatistics statistics,
      MainThreadLifetime mainThreadLifetime, Lifetime lifetime)
    {
      myStatistics = statistics;
      myLocks = locks;
      myDocumentMarkupManager = documentMarkupManager;
      myHighlightingSettingsService = highlightingSettingsService;
      myFrameAggregator = frameAggregator ?? throw new ArgumentNullException(nameof(frameAggregator));
      myChecksumsCache = checksumsCache;
      myModifiedRangeStorage = modifiedRangeStorage;
      myFilterByStackFrame = filterByStackFrame;
      myHighlightingTooltipProvider = highlightingTooltipProvider;
      mySuppressActionsGenerator = suppressActionsGenerator;
      mySolution = solution;
      myMethodDeclarationsCache = methodDeclarationsCache;
      // Captured as a delegate once so every highlighting shares the same reanalyze action.
      myReanalyzeAction = codebaseFilterService.Reanalyze;
      myUiActor = new Actor<Action>("HighlightingService.UpdateUI", solution.GetSolutionLifetimes().UntilSolutionCloseLifetime, action => action(), locks.Tasks.GuardedMainThreadScheduler);
      
      // Shared by all text-control subscriptions (producers) and the single background actor
      // (consumer).
      var frameEventsQueue = new ConcurrentQueue<FrameEvent>();
      var onBackgroundActor = OnCommitBackgroundReadLockRetryingActor(lifetime, frameEventsQueue);

      // On service shutdown, DPA highlighters are removed from every text control, not only the
      // visible ones.
      lifetime.OnTermination(() =>
      {
        foreach (var textControl in textControlManager.TextControls)
        {
          myUiActor.SendAsync(() => RemoveAllHighlightings(textControl.Document));
        }
      });
      
      // Runs once per text control while it is visible; textControlLifetime ends when the control
      // leaves the visible set.
      textControlManager.VisibleTextControls.View(lifetime, (textControlLifetime, textControl) =>
      {
        // The trace brackets log when the control enters and leaves the visible set, only when
        // tracing is on.
        if (ILoggerEx.IsTraceEnabled(ourLogger))
        {
          var moniker = textControl.Document.GetShortDocumentMoniker();
          textControlLifetime.Bracket(
            () => ILoggerEx.Trace(ourLogger, $"VisibleTextControls Add: {moniker}"),
            () => ILoggerEx.Trace(ourLogger, $"VisibleTextControls Remove: {moniker}"));
        }
        var path = textControl.Document.TryGetFilePath();
        // Frames are matched to documents by file path, so a control without a file can show
        // nothing.
        if (path.IsEmpty)
        {
          ILoggerEx.Trace(ourLogger, "No file for textControl: {0}", textControl);
          return;
        }
        
        // Creates and registers an empty frame collection for the path when none exists, so this
        // control always has a collection to subscribe to.
        if (!myFrameAggregator.DocumentsToStackFrames.TryGetValue(path, out var frames))
        {
          frames = myFrameAggregator.DocumentsToStackFrames[path] = new CollectionEvents<StackFrameId>($"frames in document: {path}");
        }

        // The combined lifetime ends as soon as the control leaves view, the control is disposed,
        // or the main-thread lifetime ends.
        var intersectionLifetime = textControlLifetime.Intersect(textControl.Lifetime);
        intersectionLifetime = intersectionLifetime.Intersect((Lifetime)mainThreadLifetime);
        
        
        // Removes highlighters left in the document for frames that are no longer in the
        // collection.
        myUiActor.SendAsync(() => RemoveHighlightingsExcept(textControl, frames));
        // When the combined lifetime ends, ranges of edited frames are saved before the markup
        // goes away.
        ScheduleRangesUpdateAfterClose(intersectionLifetime, textControl.Document);
        
        frames.AddRemove.Advise(intersectionLifetime, args =>
        {
          intersectionLifetime.TryExecute(() =>
          {
            // State and counter are updated before enqueueing, so the state is Processing before
            // any consumer can decrement.
            myState.Value = ProcessingState.Processing;
            Interlocked.Increment(ref myTaskCount);
            frameEventsQueue.Enqueue(new FrameEvent(args.Action, textControl, intersectionLifetime, args.Value));
            // Only the enqueue that makes the queue non-empty wakes the actor; events added while
            // it runs are picked up by the same drain loop.
            if (frameEventsQueue.Count == 1)
            {
              onBackgroundActor.SendAsync(Unit.Instance);
            }
          });
        });
      });

      // Toggling the setting hides or rebuilds highlighters on the UI actor; gutter marks are
      // untouched either way.
      highlightingSettingsService.HighlightingsEnabled.Change.Advise(lifetime, isEnabled =>
      {
        myUiActor.SendAsync(() =>
        {
          if (isEnabled)
            RestoreHighlightings(textControlManager);
          else
            HideHighlightings(textControlManager);
        });
      });
    }

    /// <summary>
    /// Each message drains the queue inside a background read that starts once documents are
    /// committed. If that read is cancelled, the actor waits one second and sends itself another
    /// message, so events that were not yet dequeued are retried.
    /// </summary>
    private Actor<Unit> OnCommitBackgroundReadLockRetryingActor(Lifetime lifetime, ConcurrentQueue<FrameEvent> stackFramesToProcess)
    {
      // The handler must post to its own actor. The variable is filled right after construction,
      // before any message can be sent.
      Actor<Unit> thisActor = null;
      Actor<Unit> onBackgroundActor = new Actor<Unit>(
        "Highlightings processing actor",
        lifetime, async unit =>
        {
          // A message that arrives when the queue is already empty, or after the lifetime ended,
          // does nothing.
          if (!stackFramesToProcess.IsEmpty && lifetime.IsAlive)
          {
            bool retry = false;
            try
            {
              // ProcessStackFramesQueue runs under a read lock after commit; awaiting the task
              // surfaces a cancelled read as OperationCanceledException.
              var startBackground = mySolution.GetPsiServices().Files.StartBackgroundReadOnCommit(lifetime, () => ProcessStackFramesQueue(stackFramesToProcess));
              await startBackground;
            }
            catch (OperationCanceledException)
            {
              retry = true;
            }

            if (retry)
            {
              var logWithLevel = ourLogger.WhenTrace();
              if (logWithLevel != null)
                logWithLevel.Value.Log($"OperationCanceledException caught, actual activities: {lifetime.IsAlive}. Waiting timeout...");
              try
              {
                // The delay is tied to the lifetime. If the lifetime ends, the cancellation is
                // swallowed and the retry message finds the lifetime dead at the check above.
                await Task.Delay(TimeSpan.FromSeconds(1), lifetime);
              }
              catch (TaskCanceledException)
              {}
              
              ILoggerEx.Trace(ourLogger, "OperationCanceledException caught. Retrying...");
              // Undrained events are still in the queue, so resending the same message resumes
              // where the cancelled read stopped.
              thisActor?.SendAsync(unit);
            }
          }
        }, myLocks.Tasks.GuardedMainThreadScheduler);
      thisActor = onBackgroundActor;
      return onBackgroundActor;
    }

    /// <summary>
    /// Runs in the background read. Every dequeued event leads to exactly one Decrement, either
    /// right away or after its UI action runs, so the counter returns to zero.
    /// </summary>
    private void ProcessStackFramesQueue(ConcurrentQueue<FrameEvent> stackFramesToProcess)
    {
      mySolution.GetPsiServices().Files.AssertAllDocumentAreCommitted();
      while (true)
      {
        if (stackFramesToProcess.Count == 0)
        {
          break;
        }
        // Interruption is checked before dequeuing, so a cancellation never loses an event that
        // was already taken off the queue.
        Interruption.Current.CheckAndThrow();
        if (!stackFramesToProcess.TryDequeue(out var frameEvent))
        {
          break;
        }
        var (action, textControl, lifetime, frameId) = frameEvent;
        
        // The text control's lifetime ended after the event was queued; the event is dropped but
        // still counted as finished.
        if (!lifetime.IsAlive)
        {
          Decrement();
          continue;
        }
        switch (action)
        {
          case AddRemove.Add:
            // The aggregator has no issue data for this id, so there is nothing to draw.
            if (!myFrameAggregator.StackFrameToIssues.TryGetValue(frameId, out var frame))
            {
              Decrement();
              continue;
            }
          
            // Ranges are resolved here under the read lock; only the markup change is deferred to
            // the main thread.
            var frameInfosInDocument = TryGetFrameInfoInDocument(frame, textControl.Document);
          
            if (!frameInfosInDocument.IsEmpty())
            {
              myUiActor.SendAsync(() =>
              {
                // The control may close before the UI actor runs. TryExecute then skips the work,
                // but Decrement still runs.
                lifetime.TryExecute(() => AddHighlighters(textControl.Document, textControl, frame, frameInfosInDocument));
                Decrement();
              });
            }
            else
            {
              Decrement();
            }
            continue;
          case AddRemove.Remove:
            myUiActor.SendAsync(() => 
            {
              lifetime.TryExecute(() => RemoveHighlightings(textControl.Document, frameId));
              Decrement();
            });
            continue;
        }
        // Reached only for an AddRemove value other than Add or Remove.
        throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Counter drop to zero marks all queued work done. Example: three events enqueued give 3; the
    /// third completion brings it to 0 and sets Ready.
    /// </summary>
    private void Decrement()
    {
      if (Interlocked.Decrement(ref myTaskCount) == 0)
      {
        myState.Value = ProcessingState.Ready;
      }
    }

    /// <summary>
    /// On termination, reads the DPA gutter marks under a read lock and records modified ranges for
    /// their still-valid sequence-point frames, so edits survive closing and reopening the
    /// document.
    /// </summary>
    private void ScheduleRangesUpdateAfterClose(Lifetime lifetime, IDocument document)
    {
      lifetime.OnTermination(() =>
      {
        ourLogger.WhenTrace()?.Log("Saving modified ranges for: " + document.GetShortDocumentMoniker());
        using (ourLogger.PerformanceCookie("DPA-Saving-Modified-Ranges"))
        using (myLocks.UsingReadLock())
        {
          var markup = myDocumentMarkupManager.GetMarkupModel(document);
          foreach (var highlighter in markup.GetHighlightersEnumerable(DpaGutterKey))
          {
            foreach (SequencePointFrameInfoInDocument frame in 
              highlighter.GetHighlighting<FrameInfosHighlighting>().FrameInfos.OfType<SequencePointFrameInfoInDocument>().Where(frame => frame.Marker.IsValid))
            {
              UpdateModifiedRangeIfNecessary(frame, document);
            }
          }
        }
      });
    }

    /// <summary>
    /// If the document checksum again equals the frame's initial checksum, the stored entry is
    /// dropped because the sequence-point coordinates are valid once more. Otherwise the marker's
    /// current range, its start coordinates and the current checksum are stored under the frame id.
    /// GetActualTextRange reuses that entry only while the checksum still matches.
    /// </summary>
    private void UpdateModifiedRangeIfNecessary(SequencePointFrameInfoInDocument frameInfoInDocument, IDocument document)
    {
      var currentChecksum = myChecksumsCache.GetOrCalculateChecksum(document, frameInfoInDocument.InitialChecksum.AlgorithmId);
      
      if (ArrayUtil.StructuralEquals(frameInfoInDocument.InitialChecksum.Value, currentChecksum))
      {
        myModifiedRangeStorage.Remove(frameInfoInDocument.Id);
        return;
      }

      var documentRange = frameInfoInDocument.Marker.DocumentRange;
      ourLogger.Trace("SF.Id {0} saving modified range {1}", frameInfoInDocument.Id, documentRange.TextRange);
      var marker = documentRange.StartOffset.ToDocumentCoords();
      myModifiedRangeStorage.CreateOrUpdate(frameInfoInDocument.Id, documentRange.TextRange, marker, currentChecksum);
    }

    /// <summary>
    /// Collects highlighters of both DPA keys whose frame infos include the given frame id.
    /// </summary>
    private static List<IHighlighter> GetCurrentHighlightersAndGutters(IDocumentMarkup markup, StackFrameId frameId)
    {
      var highlightersToRemove = new List<IHighlighter>();
      foreach (var highlighter in markup.GetHighlightersEnumerable(DpaHighlightingKey).Union(markup.GetHighlightersEnumerable(DpaGutterKey)))
      {
        if (highlighter.GetHighlighting<FrameInfosHighlighting>().FrameInfos.Any(frameInfo => frameInfo.Id == frameId))
        {
          highlightersToRemove.Add(highlighter);
        }
      }

      return highlightersToRemove;
    }

    /// <summary>
    /// Ids of all frames currently shown in the document by either highlighters or gutter marks.
    /// </summary>
    private static ISet<StackFrameId> GetCurrentHighlightedFrames(IDocumentMarkup markup)
    {
      var set = new HashSet<StackFrameId>();
      foreach (var highlighter in markup.GetHighlightersEnumerable(DpaHighlightingKey).Union(markup.GetHighlightersEnumerable(DpaGutterKey)))
      {
        var frameInfosHighlighting = highlighter.GetHighlighting<FrameInfosHighlighting>();

        set.AddRange(frameInfosHighlighting.FrameInfos.Select(frame => frame.Id));
      }

      return set;
    }

    /// <summary>
    /// Used for frames without document positions. It lazily yields the name range of every
    /// declaration of the frame's user method in each PSI source file of the document.
    /// </summary>
    private IEnumerable<TextRange> TryGetMethodNameHighlighterRange(FrameInfo frameInfo, IDocument document)
    {
      foreach (var sourceFile in document.GetPsiSourceFiles(mySolution))
      {
        if (myMethodDeclarationsCache.TryGetDeclaredElement(frameInfo.UserMethod, sourceFile, out var method))
        {
          foreach (var declaration in method.GetDeclarationsIn(sourceFile))
          {
            yield return declaration.GetNameDocumentRange().TextRange;
          }
        }
      }
    }
    
    /// <summary>
    /// Only the highlighters are removed; gutter marks keep their frame infos so
    /// RestoreHighlightings can rebuild from them.
    /// </summary>
    private void HideHighlightings(ITextControlManager textControlManager)
    {
      myLocks.IsOnMainThreadGuarded();
      foreach (var textControl in textControlManager.TextControls)
      {
        var document = textControl.Document;
        myDocumentMarkupManager.GetMarkupModel(document).RemoveHighlighters(DpaHighlightingKey);
      }
    }
    
    /// <summary>
    /// Rebuilds highlighters for each text control from the union of frame infos held by its gutter
    /// marks.
    /// </summary>
    private void RestoreHighlightings(ITextControlManager textControlManager)
    {
      myLocks.IsOnMainThreadGuarded();
      foreach (var textControl in textControlManager.TextControls)
      {
        var document = textControl.Document;
        var frameInfos = myDocumentMarkupManager.GetMarkupModel(document)
          .GetHighlightersEnumerable(DpaGutterKey)
          .Select(highlighter => highlighter.GetHighlighting<FrameInfosHighlighting>().FrameInfos).Aggregate((IEnumerable<FrameInfoInDocument>)EmptyArray<FrameInfoInDocument>.Instance, (a, b) => a.Union(b));
        RestoreHighlightings(document, frameInfos);
      }
    }


    private void RestoreHighlightings(IDocument document, IEnumerable<FrameInfoInDocument> frameInfos)
    {
      myLocks.IsOnMainThreadGuarded();
      using var cookie = ourLogger.PerformanceCookie("DPA-Adding-Highlighters");
      var markup = myDocumentMarkupManager.GetMarkupModel(document);
      var framesProcessed = 0;

      foreach (FrameInfoInDocument frameInfoInDocument in frameInfos)
      {
        framesProcessed++;
        // A marker becomes invalid when edits delete its range; such frames are skipped.
        if (frameInfoInDocument.Marker.IsValid)
        {
          ourLogger.Trace("SF.Id {0} restore highlighter {1}", frameInfoInDocument.Id, frameInfoInDocument.Marker.DocumentRange.TextRange);
          var firstLine = frameInfoInDocument.Marker.DocumentRange.StartOffset.ToDocumentCoords().Line;
          var lastLine =  frameInfoInDocument.Marker.DocumentRange.EndOffset.ToDocumentCoords().Line;
          var highlighter = AddHighlighter(markup, frameInfoInDocument, firstLine, RequiresReduce(firstLine, lastLine));
          
          // Merges the new highlighter with any DPA highlighter it overlaps, so one range shows
          // the combined frames.
          FixOverlappedHighlighters(markup, highlighter);
        }
      }
      ourLogger.Trace("Frames processed: {0}, in document: {1}", framesProcessed, document.GetShortDocumentMoniker());
    }

    /// <summary>
    /// Runs on the main thread for one frame. It first clears invalid highlighters and gutter marks
    /// left for this frame id. Then, for each resolved range, it adds a gutter mark, and adds a
    /// highlighter only while highlighting is enabled.
    /// </summary>
    private void AddHighlighters(IDocument document, ITextControl textControl, FrameInfo frame, FrameInfoInDocument[] frameInfosInDocument)
    {
      myLocks.IsOnMainThreadGuarded();
      using var cookie = ourLogger.PerformanceCookie("DPA-Adding-Highlighters");
      var markup = myDocumentMarkupManager.GetMarkupModel(document);
      foreach (var highlighter in GetCurrentHighlightersAndGutters(markup, frame.Id))
      {
        var valid = highlighter.IsValid;
        ourLogger.Trace("SF.Id {0} existing highlighter range: {1}, isValid: {2}", frame.Id, highlighter.Range, valid);
        if (!valid)
        {
          // Gutter marks are removed directly; plain highlighters go through DeleteHighlighter so
          // gutter marks stop referencing them.
          if (highlighter.GetHighlighting<FrameInfosHighlighting>() is FrameInfosGutterHighlighting)
          {
            markup.RemoveHighlighter(highlighter);
          }
          else
          {
            DeleteHighlighter(markup, highlighter);
          }
        }
      }
      
      foreach (var frameInfoInDocument in frameInfosInDocument)
      {
        var documentRange = frameInfoInDocument.Marker.DocumentRange;
        ourLogger.Trace("SF.Id {0} adding highlighter {1}", frame.Id, documentRange.TextRange);
        var firstLine = documentRange.StartOffset.ToDocumentCoords().Line;
        
        AddGutterMark(frameInfoInDocument, markup, firstLine, documentRange.TextRange, textControl);
        
        if (myHighlightingSettingsService.HighlightingsEnabled.Value)
        {
          var lastLine = documentRange.EndOffset.ToDocumentCoords().Line;
          var highlighter = AddHighlighter(markup, frameInfoInDocument, firstLine, RequiresReduce(firstLine, lastLine));
          
          FixOverlappedHighlighters(markup, highlighter);
        }
      }
      ourLogger.Trace("Frame info processed: {0}, in document: {1}", frame.Id, document.GetShortDocumentMoniker());
    }

    /// <summary>
    /// Maps a sequence-point position to a document range. The coordinates are used when the
    /// document checksum matches the one recorded for the sequence point. Otherwise a saved
    /// modified range is used if it was stored for this same checksum. In every other case the
    /// result is TextRange.InvalidRange.
    /// </summary>
    private TextRange GetActualTextRange(FrameInfo frameInfo, IDocument document, DocumentPosition documentPosition)
    {
      TextRange documentRange = TextRange.InvalidRange;
      var currentChecksum = myChecksumsCache.GetOrCalculateChecksum(document, frameInfo.SequencePoint.Document.ChecksumAlgorithmId);

      if(ArrayUtil.StructuralEquals(frameInfo.SequencePoint.Document.Checksum, currentChecksum))
      {
        documentRange = document.TextRangeFromSequencePointCoords((Int32<DocLine>)documentPosition.StartLine, (Int32<DocColumn>)documentPosition.StartColumn, (Int32<DocLine>)documentPosition.EndLine, (Int32<DocColumn>)documentPosition.EndColumn);
        ourLogger.Trace("SF.Id {0} creating text range from sequence point", frameInfo.Id);
      }
      else if(myModifiedRangeStorage.TryGetValue(frameInfo.Id, out var modifiedRanges))
      {
        ourLogger.Trace("SF.Id {0} checking modified text range {1}", frameInfo.Id, modifiedRanges.Range);
        if(ArrayUtil.StructuralEquals(modifiedRanges.DocumentChecksum, currentChecksum))
        {
          documentRange = modifiedRanges.Range;
          ourLogger.Trace("SF.Id {0} successfully restored modified range {1}", frameInfo.Id, documentRange);
        }
        else
        {
          ourLogger.Trace("SF.Id {0} modified range not restored because of checksum mismatch", frameInfo.Id);
        }
      }
      else
      {
        ourLogger.Trace("SF.Id {0} initial checksum mismatch and no saved modified text range", frameInfo.Id);
      }

      return documentRange;
    }

    /// <summary>
    /// Returns false only when the name is ambiguous: it occurs twice in one position, or once in
    /// each of two positions. Otherwise it returns true, with the range set when the name was found
    /// exactly once and left invalid when it was not found. Example: text "Foo(Bar(x))" with name
    /// "Bar" is found at index 4, a second search from 5 finds nothing, so the range is start+4 to
    /// start+7.
    /// </summary>
    private bool TryGetHighlighterTextRangeForMethodName(
      IDocument document, 
      FrameInfo frameInfo,
      string methodName,
      out TextRange highlighterTextRange)
    {
      highlighterTextRange = TextRange.InvalidRange;

      foreach (var documentPosition in frameInfo.SequencePoint.DocumentPositions)
      {
        var actualTextRange = GetActualTextRange(frameInfo, document, documentPosition);
        if (actualTextRange.IsValid)
        {
          var text = document.GetText(actualTextRange);
          var index = IndexOfName(0, text, methodName);
          if (index != -1)
          {
            // A second match, either in an earlier position or later in this text, makes the call
            // site ambiguous, and the range is discarded.
            if (highlighterTextRange.IsValid || IndexOfName(index + 1, text, methodName) != -1)
            {
              highlighterTextRange = TextRange.InvalidRange;
              return false;
            }

            highlighterTextRange = new TextRange(actualTextRange.StartOffset + index, actualTextRange.StartOffset + index + methodName.Length);
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Ordinal search for the name as a whole identifier. Example: in "FooBar Foo", the match at 0
    /// is followed by 'B', so it is skipped and the search resumes at 4; the match at 7 ends at the
    /// text end and is returned.
    /// </summary>
    private int IndexOfName(int searchFromIndex, string text, string name)
    {
      do
      {
        var index = text.IndexOf(name, searchFromIndex, StringComparison.Ordinal);
        if (index == -1)
        {
          return -1;
        }

        var indexOfTheEndOfName = index + name.Length;

        // A match counts only when it is not glued to identifier characters on either side.
        if (index == 0 || !text[index - 1].IsIdentifierPart())
        {
          if (indexOfTheEndOfName >= text.Length || !text[indexOfTheEndOfName].IsIdentifierPart())
          {
            return index;
          }
        }
        searchFromIndex = indexOfTheEndOfName + 1;
      } while (searchFromIndex < text.Length);

      return -1;
    }

    /// <summary>
    /// Prefers highlighting the callee's name (the next frame's method) inside the sequence point,
    /// then the property name for accessor methods. Failing both, it falls back to the whole span
    /// from the first position's start to the last position's end, trimmed of surrounding
    /// whitespace. Returns false only when that span cannot be mapped.
    /// </summary>
    private bool TryGetSequencePointHighlighterRange(FrameInfo stackFrame, IDocument document, out TextRange highlighterTextRange)
    {
      highlighterTextRange = TextRange.InvalidRange;
      if (stackFrame.NextFrameMethod != null)
      {
        var nextMethodName = stackFrame.NextFrameMethod.NameParts.Name;

        if (!TryGetHighlighterTextRangeForMethodName(document, stackFrame, nextMethodName, out highlighterTextRange))
        {
          // Accessors appear in source under the property name. Example: "get_Count" is searched
          // as "Count".
          if (nextMethodName.StartsWith("get_"))
          {
            var propertyName = nextMethodName.Substring("get_".Length);
            TryGetHighlighterTextRangeForMethodName(document, stackFrame, propertyName, out highlighterTextRange);
          }
          else if (nextMethodName.StartsWith("set_"))
          {
            var propertyName = nextMethodName.Substring("set_".Length);
            TryGetHighlighterTextRangeForMethodName(document, stackFrame, propertyName, out highlighterTextRange);
          }
        }
      }

      if (highlighterTextRange.IsValid)
      {
        return true;
      }

      highlighterTextRange = GetActualTextRange(stackFrame, document, new DocumentPosition(
        stackFrame.SequencePoint.DocumentPositions.First().StartLine,
        stackFrame.SequencePoint.DocumentPositions.First().StartColumn,
        stackFrame.SequencePoint.DocumentPositions.Last().EndLine,
        stackFrame.SequencePoint.DocumentPositions.Last().EndColumn));
      
      if (!highlighterTextRange.IsValid)
      {
        return false;
      }

      var text = document.GetText(highlighterTextRange);
      var length = text.Length;

      // Leaves length at the index of the last non-whitespace character. Example: "a = b;  " stops
      // at 5, so the end becomes start+6.
      while (length-- > 0)
      {
        if (!char.IsWhiteSpace(text[length]))
        {
          break;
        }
      }
      highlighterTextRange = new TextRange(highlighterTextRange.StartOffset, highlighterTextRange.StartOffset + length + 1);

      // Counts leading whitespace and moves the start past it, keeping the trimmed end.
      var startOffset = 0;
      for (; startOffset < text.Length; startOffset++)
      {
        if (!char.IsWhiteSpace(text[startOffset]))
        {
          break;
        }
      }
      highlighterTextRange = new TextRange(highlighterTextRange.StartOffset + startOffset, highlighterTextRange.EndOffset);
      return true;
    }
    
    /// <summary>
    /// Frames without document positions get one entry per method-name declaration found. Frames
    /// with positions get a single sequence-point entry, or none when no range can be mapped.
    /// </summary>
    private FrameInfoInDocument[] TryGetFrameInfoInDocument(FrameInfo frame, IDocument document)
    {
      if (frame.SequencePoint.DocumentPositions.IsEmpty())
      {
        return TryGetMethodNameHighlighterRange(frame, document)
          .Select(highlighterTextRange => 
            (FrameInfoInDocument)new MethodNameFrameInfoInDocument(frame, CreateNonGreedyRangeMarker(document, highlighterTextRange))).ToArray();
      }
      else
      {
        if (!TryGetSequencePointHighlighterRange(frame, document, out var highlighterTextRange))
        {
          return EmptyArray<FrameInfoInDocument>.Instance;
        }
        
        var rangeMarker = CreateNonGreedyRangeMarker(document, highlighterTextRange);
        return new FrameInfoInDocument[] { new SequencePointFrameInfoInDocument(frame, rangeMarker) };
      }
    }
    
    /// <summary>
    /// Repeatedly takes the first other DPA highlighter over the current range. The two are merged
    /// by moving the frame infos of the one treated as contained into the other and deleting it.
    /// The loop continues from the surviving highlighter while the last search found more than one
    /// overlap.
    /// </summary>
    private void FixOverlappedHighlighters(IDocumentMarkup markup, IHighlighter currentHighlighter)
    {
      IHighlighter[] overlappedHighlighters;
      do
      {
        overlappedHighlighters = markup.GetHighlightersOver(currentHighlighter.Range).Where(h => 
          h.Key == DpaHighlightingKey && !ReferenceEquals(h, currentHighlighter)).ToArray();
        
        if (overlappedHighlighters.Length == 0) 
          break;  
        
        if (ourLogger.IsTraceEnabled())
        {
          ourLogger.Trace("Merging overlap, Count: {0},", overlappedHighlighters.Length);
          foreach (var highlighter in overlappedHighlighters)
          {
            ourLogger.Trace(" `{0}` ", highlighter.Document.GetText(highlighter.Range));
          }
        }


        var anotherHighlighter = overlappedHighlighters[0];
        IHighlighter containedInHighlighter;
        IHighlighter containingHighlighter;
        // Unless the current range lies inside the other, the other highlighter is the one
        // absorbed, even for a partial overlap.
        if (currentHighlighter.Range.ContainedIn(anotherHighlighter.Range))
        {
          containedInHighlighter = currentHighlighter;
          containingHighlighter = anotherHighlighter;
        }
        else
        {
          containedInHighlighter = anotherHighlighter;
          containingHighlighter = currentHighlighter;
        }

        var currentHighlighting = containingHighlighter.GetHighlighting<FrameInfosHighlighting>();
        var anotherHighlighting = containedInHighlighter.GetHighlighting<FrameInfosHighlighting>();
        currentHighlighting.AddFrameInfo(anotherHighlighting.FrameInfos);
        
        DeleteHighlighter(markup, containedInHighlighter);
        
        currentHighlighter = containingHighlighter;
      } while (overlappedHighlighters.Length > 1);
    }

    /// <summary>
    /// Creates the highlighting object and registers a highlighter for it: the full exact range, or
    /// from the frame start to the end of its first line when reduced. It then attaches the
    /// highlighting to every gutter mark over the frame range.
    /// </summary>
    private IHighlighter AddHighlighter(IDocumentMarkup markup, FrameInfoInDocument frame, Int32<DocLine> firstLine, bool requiresReduce)
    {
      var info = new FrameInfosHighlighting(frame, frame.Marker, myReanalyzeAction, myHighlightingSettingsService, myFilterByStackFrame, mySuppressActionsGenerator);

      var (textRange, areaType) = requiresReduce ? ReducedTextRange() : FullTextRange();

      var highlighter = markup.AddHighlighterRegistered(
        DpaHighlightingKey,
        textRange,
        areaType, HighlighterLayer.IDE_TOP, "Dynamic Program Analysis Highlighter (Issue frame)", null, myHighlightingTooltipProvider, null,
        new UserDataWrapper(info));
      ourLogger.Trace($"Add new highlighter: {highlighter.Range}");
      foreach (var gutterHighlighter in markup.GetHighlightersOver(frame.Marker.DocumentRange.TextRange).Where(gutterHighlighter => gutterHighlighter.Key == DpaGutterKey))
      {
        // The gutter learns about the highlighting and whether it is reduced; HoverHandler reads
        // this to decide whether to show ranges on hover.
        gutterHighlighter.GetHighlighting<FrameInfosGutterHighlighting>().AddRelatedHighlighting(info, requiresReduce);
        ourLogger.Trace($"Add new highlighter: {highlighter.Range} for gutter: {gutterHighlighter.Range}");
      }
      
      myStatistics.HighlighterAdded();

      return highlighter;

      (TextRange textRange, AreaType type) ReducedTextRange()
      {
        var startOffset = frame.Marker.DocumentRange.TextRange.StartOffset;
        return (new TextRange(startOffset, markup.Document.GetLineEndOffsetNoLineBreak(firstLine)), AreaType.LINE);
      }

      (TextRange textRange, AreaType type) FullTextRange()
      {
        return (frame.Marker.DocumentRange.TextRange, AreaType.EXACT_RANGE);
      }
    }

    /// <summary>
    /// Non-greedy markers do not grow when text is typed at either edge, so the range keeps
    /// covering the original code.
    /// </summary>
    private static IRangeMarker CreateNonGreedyRangeMarker(IDocument document, TextRange textRange)
    {
      var rangeMarker = textRange.CreateRangeMarker(document);
      rangeMarker.IsGreedyToLeft = false;
      rangeMarker.IsGreedyToRight = false;
      rangeMarker.ReallyGreedy = false;

      return rangeMarker;
    }

    /// <summary>
    /// Removes highlighters for frames that are shown in the document but absent from the control's
    /// current frame collection.
    /// </summary>
    private void RemoveHighlightingsExcept(ITextControl textControl, CollectionEvents<StackFrameId> frames)
    {
      var currentFrames = GetCurrentHighlightedFrames(myDocumentMarkupManager.GetMarkupModel(textControl.Document));
      currentFrames.ExceptWith(frames);
      RemoveHighlightings(textControl.Document, currentFrames);
    }
    
    private void RemoveAllHighlightings(IDocument document) => RemoveHighlightings(document, _ => true);

    private void RemoveHighlightings(IDocument document, ISet<StackFrameId> stackFrameIds) => RemoveHighlightings(document, stackFrameIds.Contains);
    
    private void RemoveHighlightings(IDocument document, StackFrameId stackFrameId) => RemoveHighlightings(document, frameId => frameId == stackFrameId);

    /// <summary>
    /// Gutter marks are processed first, then highlighters. The enumerations are copied with
    /// ToArray because removal changes the markup during iteration.
    /// </summary>
    private void RemoveHighlightings(IDocument document, Func<StackFrameId, bool> stackFrameFilter)
    {
      myLocks.IsOnMainThreadGuarded();
      myLocks.IsReadAccessAllowed();
      var markup = myDocumentMarkupManager.GetMarkupModel(document);
      
      foreach (var highlighter in markup.GetHighlightersEnumerable(DpaGutterKey).ToArray())
      {
        RemoveHighlightedFrames(markup, document, highlighter, true, stackFrameFilter);
      }

      foreach (var highlighter in markup.GetHighlightersEnumerable(DpaHighlightingKey).ToArray()) 
      {
        RemoveHighlightedFrames(markup, document, highlighter, false, stackFrameFilter);
      }
    }

    /// <summary>
    /// Removes the frames matching removeIf from one highlighter. It iterates backwards so RemoveAt
    /// does not shift unvisited entries. Before a valid sequence-point frame is dropped, its
    /// modified range is saved. A highlighter left with no frames is removed, and FrameInfos is
    /// replaced only when something was removed.
    /// </summary>
    private void RemoveHighlightedFrames(
      IDocumentMarkup markup, IDocument document, IHighlighter highlighter, bool isGutter, 
      Func<StackFrameId, bool> removeIf)
    {
      var points = highlighter.GetHighlighting<FrameInfosHighlighting>();
      var list = points.FrameInfos.ToList();
      var removed = 0;
      for (var i = list.Count - 1; i >= 0; i--)
      {
        var frameInfo = list[i];
        if (removeIf(frameInfo.Id))
        {
          removed++;
          ourLogger.Trace("Removing frame ({0}) from highlighter {1}", frameInfo, highlighter.Range);
          if (frameInfo is SequencePointFrameInfoInDocument && frameInfo.Marker.IsValid)
          {
            UpdateModifiedRangeIfNecessary((SequencePointFrameInfoInDocument)frameInfo, document);
          }
          list.RemoveAt(i);
        }
      }

      if (list.Count == 0)
      {
        ourLogger.Trace("Removing highlighter {0}", highlighter.Range);
        if (isGutter)
        {
          markup.RemoveHighlighter(highlighter);
        }
        else
        {
          DeleteHighlighter(markup, highlighter);
        }
      }

      if (removed > 0)
      {
        points.FrameInfos = ImmutableArray.ToImmutableArray(list);
        ourLogger.Trace($"RemoveHighlightedFrames removed {removed} points from document: {document.GetShortDocumentMoniker()}");
      }
    }

    /// <summary>
    /// Unlinks the highlighting from every gutter mark's related list before removing the
    /// highlighter itself.
    /// </summary>
    private void DeleteHighlighter(IDocumentMarkup markup, IHighlighter highlighter)
    {
      foreach (var gutterHighlighter in markup.GetHighlightersEnumerable(DpaGutterKey).Select(gutterHighlighter => gutterHighlighter.GetHighlighting<FrameInfosGutterHighlighting>()))
      {
        gutterHighlighter.RelatedHighlighters.Remove(highlighter.GetHighlighting<FrameInfosHighlighting>());
        ourLogger.Trace($"Remove highlighter: {highlighter.Range} from gutter: {gutterHighlighter.Marker.DocumentRange.TextRange}");
      }
      markup.RemoveHighlighter(highlighter);
    }

    /// <summary>
    /// While the pointer is over a gutter mark, temporarily shows exact ranges of the mark's
    /// frames. It does this only when full highlighting is off or a related highlighter was reduced
    /// to one line.
    /// </summary>
    private class HoverHandler : IGutterMarkHoverHandler
    {
      private readonly IDocumentMarkup myDocumentMarkup;
      private readonly FrameInfosGutterHighlighting myGutterHighlighting;
      private readonly IReadonlyProperty<bool> myHighlightingsEnabled;
      private readonly List<IHighlighter> myActiveHighlighters = new List<IHighlighter>();

      public HoverHandler(IDocumentMarkup documentMarkup, FrameInfosGutterHighlighting gutterHighlighting, IReadonlyProperty<bool> highlightingsEnabled)
      {
        myDocumentMarkup = documentMarkup;
        myGutterHighlighting = gutterHighlighting;
        myHighlightingsEnabled = highlightingsEnabled;
      }

      public void OnHover(Lifetime lifetime)
      {
        // With highlighting on and nothing reduced, the exact ranges are already visible, so
        // hovering adds nothing.
        if (myHighlightingsEnabled.Value && !myGutterHighlighting.ContainsReducedHighlighting)
        {
          return;
        }
        
        // Hover highlighters are added when hovering starts and removed when the hover lifetime
        // ends.
        lifetime.Bracket(() =>
        {
          myActiveHighlighters.AddRange(myGutterHighlighting.FrameInfos.Select(info =>
            myDocumentMarkup.AddHighlighterRegistered(DpaHoverKey, info.Marker.DocumentRange.TextRange, 
              AreaType.EXACT_RANGE, HighlighterLayer.IDE_TOP, "Dynamic Program Analysis Highlighter (Issue frame)", 
              null, null, null)));
        }, () =>
        {
          foreach (var highlighter in myActiveHighlighters)
          {
            myDocumentMarkup.RemoveHighlighter(highlighter);
          }
        });
      }
    }
    
    private bool RequiresReduce(Int32<DocLine> firstLine, Int32<DocLine> lastLine) => ((int)(lastLine - firstLine).Plus1()) >= LinesCountRequiresReduce;

    /// <summary>
    /// One queued change of a document's frame collection, with the control and lifetime it applies
    /// to; value equality compares all four members.
    /// </summary>
    private struct FrameEvent : IEquatable<FrameEvent>
    {
      public AddRemove AddRemove { get; set; }
      public ITextControl TextControl { get; set; }
      public Lifetime Lifetime { get; set; }
      public StackFrameId StackFrameId { get; set; }
  
      public FrameEvent(AddRemove AddRemove, ITextControl TextControl, Lifetime Lifetime, StackFrameId StackFrameId)
      {
        this.AddRemove = AddRemove;
        this.TextControl = TextControl;
        this.Lifetime = Lifetime;
        this.StackFrameId = StackFrameId;
      }
  
      public override string ToString()
      {
        var builder = new StringBuilder();
        builder.Append("FrameEvent");
        builder.Append(" { ");
        if (PrintMembers(builder))
          builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
      }

      private bool PrintMembers(StringBuilder builder)
      {
        builder.Append("AddRemove = ");
        builder.Append(this.AddRemove.ToString());
        builder.Append(", TextControl = ");
        builder.Append((object) this.TextControl);
        builder.Append(", Lifetime = ");
        builder.Append(this.Lifetime.ToString());
        builder.Append(", StackFrameId = ");
        builder.Append(this.StackFrameId.ToString());
        return true;
      }

      public static bool operator !=(FrameEvent left, FrameEvent right) => !(left == right);

      public static bool operator ==(FrameEvent left, FrameEvent right) => left.Equals(right);

      /// <summary>
      /// Combines the four member hashes with a fixed multiplier, in the same order Equals compares
      /// them.
      /// </summary>
      public override int GetHashCode() => (((EqualityComparer<AddRemove>.Default.GetHashCode(this.AddRemove) * -1521134295) +
                                             EqualityComparer<ITextControl>.Default.GetHashCode(this.TextControl)) * -1521134295 +
                                            EqualityComparer<Lifetime>.Default.GetHashCode(this.Lifetime)) * -1521134295 +
                                           EqualityComparer<StackFrameId>.Default.GetHashCode(this.StackFrameId);

      public override bool Equals(object obj) => (obj is HighlightingService.FrameEvent) && this.Equals((FrameEvent) obj);

      public bool Equals(FrameEvent other) => EqualityComparer<AddRemove>.Default.Equals(AddRemove, other.AddRemove) &&
                                              EqualityComparer<ITextControl>.Default.Equals(TextControl, other.TextControl) &&
                                              EqualityComparer<Lifetime>.Default.Equals(Lifetime, other.Lifetime) &&
                                              EqualityComparer<StackFrameId>.Default.Equals(StackFrameId, other.StackFrameId);

      /// <summary>
      /// Lets ProcessStackFramesQueue unpack an event into four locals in one statement.
      /// </summary>
      public void Deconstruct(out AddRemove AddRemove, out ITextControl TextControl, out Lifetime Lifetime, out StackFrameId StackFrameId)
      {
        AddRemove = this.AddRemove;
        TextControl = this.TextControl;
        Lifetime = this.Lifetime;
        StackFrameId = this.StackFrameId;
      }
    }
  }
}
