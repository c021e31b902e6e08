/*
 * Turns each open document's coverage markup into Rider highlighters: background highlighters over
 * covered or uncovered statement text, and line markers with tooltips for each line a statement
 * spans. For each markup adapter that has coverage markup, the constructor subscribes to three
 * triggers: coverage changes, highlighting-setting changes and the enabled flag. Each trigger
 * schedules UpdateHighlightersAsync through the task runner. That method hands DoFuncStart,
 * DoFuncRun and DoFuncCompleted to the read-activity runner, and they share one
 * ReadActivityContext. DoFuncStart fills NewDocumentCoverageInfo, which DoFuncRun reads to build
 * new and changed highlighters. DoFuncCompleted sends those highlighters to the markup model and
 * records them in myDocumentsInfo, the per-document state that the next update diffs against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.Daemon;
using JetBrains.Rider.Model;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.EntryPoints.Legacy.Highlighting;
using JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;
using JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Background;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.LineMarkers;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.dotCover.Workspace.Contract.CoverageTree;
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class DotCoverRiderMarkupModelContributor
{
  /// <summary>
  /// Below this combined count of added, removed and updated highlighters, SendHighlighters makes
  /// one OnHighlighterChanged call; at or above it, the lists are cut into chunks scaled to this
  /// many per call.
  /// </summary>
  private const int SendHighlightersLimit = 200;

  /// <summary>
  /// Highlighters already sent for each document, keyed by document. An entry is created on a
  /// document's first update and dropped when its adapter lifetime terminates, so a reopened
  /// document starts with no recorded highlighters.
  /// </summary>
  private readonly IDictionary<IDocument, DocumentHighlightersInfo> myDocumentsInfo;

  private readonly IHighlightingAttributeRegistry myHighlightingAttributeRegistry;

  /// <summary>
  /// When false, DoFuncRun computes nothing new, so an update only carries the removals chosen by
  /// the Statements object.
  /// </summary>
  private readonly IProperty<bool> myHighlightingEnabled;

  private readonly ILogger myLogger;

  /// <summary>
  /// Settings are read again on every update rather than cached, and any change to them fires the
  /// shared settings signal set up in the constructor.
  /// </summary>
  private readonly Properties myProperties;

  private readonly IReadActivityRunner myReadActivityRunner;

  private readonly ISimpleCoverageMarkerTooltipBuilder mySimpleCoverageMarkerTooltipBuilder;

  private readonly ITaskRunner myTaskRunner;

  private readonly IUnitTestsCoverageMarkerTooltipBuilder myUnitTestsCoverageMarkerTooltipBuilder;

  /// <summary>
  /// Builds Properties from application-wide settings and creates the default read-activity and
  /// async task runners, then delegates all wiring to the other constructor.
  /// </summary>
  public DotCoverRiderMarkupModelContributor(
    Lifetime lifetime,
    ILogger logger,
    IMarkupAdaptersProvider riderMarkupHost,
    IGlobalHighlightingState highlightingState,
    IDocumentCoverageMarkupProvider documentCoverageMarkupProvider,
    IHighlightingAttributeRegistry highlightingAttributeRegistry,
    ISimpleCoverageMarkerTooltipBuilder simpleCoverageMarkerTooltipBuilder,
    IUnitTestsCoverageMarkerTooltipBuilder unitTestsCoverageMarkerTooltipBuilder,
    ISettingsStore settingsStore,
    IShellLocks shellLocks)
    : this(
      lifetime, 
      logger, 
      riderMarkupHost, 
      highlightingState.HighlightingEnabled, 
      documentCoverageMarkupProvider, 
      highlightingAttributeRegistry, 
      simpleCoverageMarkerTooltipBuilder, 
      unitTestsCoverageMarkerTooltipBuilder, 
      Properties.Create(lifetime, settingsStore), 
      new ReadActivityRunner(lifetime, shellLocks), 
      new TaskRunnerAsync(logger, shellLocks))
  {
  }

  /// <summary>
  /// Does all the wiring; every collaborator, including the enabled flag, settings and both
  /// runners, arrives as a parameter.
  /// </summary>
  public DotCoverRiderMarkupModelContributor(
    Lifetime lifetime,
    ILogger logger,
    IMarkupAdaptersProvider riderMarkupHost,
    IProperty<bool> highlightingEnabled,
    IDocumentCoverageMarkupProvider documentCoverageMarkupProvider,
    IHighlightingAttributeRegistry highlightingAttributeRegistry,
    ISimpleCoverageMarkerTooltipBuilder simpleCoverageMarkerTooltipBuilder,
    IUnitTestsCoverageMarkerTooltipBuilder unitTestsCoverageMarkerTooltipBuilder,
    Properties properties,
    IReadActivityRunner readActivityRunner,
    ITaskRunner taskRunner)
  {
    myLogger = logger;
    myHighlightingEnabled = highlightingEnabled;
    myHighlightingAttributeRegistry = highlightingAttributeRegistry;
    mySimpleCoverageMarkerTooltipBuilder = simpleCoverageMarkerTooltipBuilder;
    myUnitTestsCoverageMarkerTooltipBuilder = unitTestsCoverageMarkerTooltipBuilder;
    myReadActivityRunner = readActivityRunner;
    myTaskRunner = taskRunner;
    myDocumentsInfo = new Dictionary<IDocument, DocumentHighlightersInfo>();
    myProperties = properties;
    // One signal for all three settings; Properties.Advise fires it, and each adapter subscribed
    // below turns it into an update of its document.
    SimpleSignal highlightingSettingsChanged = new SimpleSignal("DotCoverRiderMarkupModelContributor.HighlightingSettingsChanged");
    myProperties.Advise(lifetime, highlightingSettingsChanged, myLogger);
    // The handler runs for each adapter in the collection, with a lifetime that ends when the
    // adapter leaves it, so every subscription below is torn down per adapter.
    riderMarkupHost.MarkupAdapters.View(lifetime, delegate(Lifetime adapterLifetime, IRiderMarkupModelAdapter adapter)
    {
      // Only adapters that are RiderMarkupModelContributor instances and wrap a DocumentMarkup get
      // coverage highlighting; all others are ignored.
      if (adapter is not RiderMarkupModelContributor markupModelContributor) {
        return;
      }
      if (adapter.DocumentMarkup is not DocumentMarkup) {
        return;
      }
      IDocument document = markupModelContributor.DocumentMarkup.Document;
      IDocumentCoverageMarkup documentCoverageMarkup = documentCoverageMarkupProvider.TryGetOrCreateCoverageMarkup(document, adapterLifetime);
      // No coverage markup for this document means nothing is subscribed and no entry is ever made
      // in myDocumentsInfo.
      if (documentCoverageMarkup == null) {
        return;
      }
      adapterLifetime.OnTermination(delegate
      {
        myDocumentsInfo.Remove(document);
      });
      documentCoverageMarkup.CoverageChanged.Advise(adapterLifetime, delegate(CoverageChangedEventArgs args)
      {
        OnDocumentCoverageChanged(adapterLifetime, args, markupModelContributor, documentCoverageMarkup);
      });
      // A settings change sends an empty changed-statement set instead of EverythingChanged. The
      // Statements object, built from it together with the current mode and the stored
      // highlighters, decides what gets rebuilt.
      highlightingSettingsChanged.Advise(adapterLifetime, delegate
      {
        OnDocumentCoverageChanged(adapterLifetime, new CoverageChangedEventArgs(JetHashSet<StatementId>.Empty, null), markupModelContributor, documentCoverageMarkup);
      });
      myHighlightingEnabled.Change.Advise_NoAcknowledgement(adapterLifetime, delegate
      {
        OnDocumentCoverageChanged(adapterLifetime, CoverageChangedEventArgs.EverythingChanged, markupModelContributor, documentCoverageMarkup);
      });
      // Initial full pass, so an adapter that appears after coverage already exists gets
      // highlighters without waiting for a change.
      OnDocumentCoverageChanged(adapterLifetime, CoverageChangedEventArgs.EverythingChanged, markupModelContributor, documentCoverageMarkup);
    });
  }

  /// <summary>
  /// Only schedules work; the computation runs through the task runner under the adapter's
  /// lifetime.
  /// </summary>
  private void OnDocumentCoverageChanged(
    Lifetime lifetime,
    CoverageChangedEventArgs args,
    RiderMarkupModelContributor markupModelContributor, 
    IDocumentCoverageMarkup documentCoverageMarkup)
  {
    myTaskRunner.Run(lifetime, () => UpdateHighlightersAsync(lifetime, args, markupModelContributor, documentCoverageMarkup));
  }

  private Task UpdateHighlightersAsync(
    Lifetime lifetime,
    CoverageChangedEventArgs args,
    RiderMarkupModelContributor markupModelContributor,
    IDocumentCoverageMarkup documentCoverageMarkup)
  {
    IDocument document = markupModelContributor.DocumentMarkup.Document;
    string documentMoniker = document.Moniker;
    myLogger.Trace($"Updating highlighters in document '{documentMoniker}'");
    // The stored highlighters for the document; an empty record on the first update.
    DocumentHighlightersInfo validDocumentInfo = myDocumentsInfo.GetOrCreateValue(document, () => new DocumentHighlightersInfo());
    // An unparsable setting string falls back to the default mode.
    HighlightingMode highlightingMode = HighlightingModeSerializer.ParseOrGetDefault(myProperties.HighlightingModeString.Value);
    Statements statements = new Statements(args, validDocumentInfo, highlightingMode);
    // Its result type carries no data; the source is passed to the runner as the completion signal
    // for this update.
    TaskCompletionSource<Missing> taskCompletionSource = new TaskCompletionSource<Missing>();
    if (myLogger.IsTraceEnabled())
    {
      // Logs whether the update was canceled, faulted or finished, and is attached only when
      // tracing is on.
      taskCompletionSource.Task.ContinueWith(delegate(Task<Missing> t)
      {
        string id = t.IsCanceled ? "canceled" : t.IsFaulted ? "faulted" : "finished";
        myLogger.Trace($"Updating highlighters in document '{documentMoniker}' {id}");
      }, TaskContinuationOptions.ExecuteSynchronously);
    }

    ReadActivityContext readActivityContext = new ReadActivityContext(markupModelContributor, documentCoverageMarkup, document, statements, validDocumentInfo);
    // The context object carries state between the three callbacks: DoFuncRun depends on
    // NewDocumentCoverageInfo set in DoFuncStart, and DoFuncCompleted depends on the add and
    // update lists filled in DoFuncRun.
    return myReadActivityRunner.Start(lifetime, taskCompletionSource, readActivityContext, DoFuncStart, DoFuncRun, DoFuncCompleted);
  }

  private void DoFuncStart(ReadActivityContext context)
  {
    // If the coverage markup has not caught up with edits, the update is cancelled by exception
    // rather than applying ranges to text that has changed since.
    if (!context.DocumentCoverageMarkup.IsSyncWithDocument())
    {
      myLogger.Trace("Coverage markup has unprocessed document changes");
      throw new OperationCanceledException();
    }

    context.NewDocumentCoverageInfo = ExtractDocumentCoverageInfo(context);
    string value = StringUtil.Join(context.NewDocumentCoverageInfo.Select(delegate(Pair<TextRange, StatementCoverageInfo> p)
    {
      IStatementInfo statementInfo = p.Second.StatementInfo;
      return $"[Range={p.First}, " + $"Status={statementInfo.RangeStatus}, " + $"ZIndex={statementInfo.ZIndex}, " + string.Format("IsCovered={0}]", p.Second.CoverageDetails.IsCovered);
    }), ", ");

    myLogger.Trace("New coverage info: " + value);
  }

  /// <summary>
  /// EverythingChanged takes coverage over the whole document range. Otherwise each changed
  /// statement is looked up, and pairs are kept once per StatementId: if lookups for A and B both
  /// return a pair for A, that pair is kept only once.
  /// </summary>
  private IEnumerable<Pair<TextRange, StatementCoverageInfo>> ExtractDocumentCoverageInfo(ReadActivityContext parameters)
  {
    if (parameters.Statements.EverythingChanged)
    {
      myLogger.Trace($"Everything changed signal received. DocumentRange={parameters.Document.DocumentRange}");
      return parameters.DocumentCoverageMarkup.GetCoverageOver(parameters.Document.DocumentRange);
    }

    myLogger.Trace("Specific statements changed signal received");
    List<Pair<TextRange, StatementCoverageInfo>> list = new List<Pair<TextRange, StatementCoverageInfo>>();
    JetHashSet<StatementId> jetHashSet = new JetHashSet<StatementId>();
    foreach (StatementId statementsToRemoveOrUpdateHighlighter in parameters.Statements.StatementsToRemoveOrUpdateHighlighters)
    {
      foreach (Pair<TextRange, StatementCoverageInfo> coverageInfoPair in parameters.DocumentCoverageMarkup.TryGetStatementCoverage(statementsToRemoveOrUpdateHighlighter))
      {
        if (jetHashSet.Add(coverageInfoPair.Second.StatementInfo.StatementId))
        {
          list.Add(coverageInfoPair);
        }
      }
    }

    return list;
  }

  /// <summary>
  /// Works in four steps. Each coverage pair is mapped onto lines and may yield new backgrounds.
  /// Existing backgrounds of statements to update get new attributes. Existing line markers that
  /// touch updated statements are recomputed. Finally one new line marker is made per collected
  /// line. Interruption checks between items let a running update be abandoned.
  /// </summary>
  private void DoFuncRun(ReadActivityContext context)
  {
    if (!myHighlightingEnabled.Value)
    {
      myLogger.Trace("Highlighting is disabled. Do not need calculate highlighters.");
    }
    else
    {
      List<LineInfo> linesInfo = GetLinesInfo(context.Document);
      string value = StringUtil.Join(linesInfo.Select((LineInfo l) => $"[{l.Number}, {l.Range}]"), ", ");
      myLogger.Trace("Lines info: " + value);
      StatementLineContext statementLineContext = new StatementLineContext();
      foreach (Pair<TextRange, StatementCoverageInfo> item in context.NewDocumentCoverageInfo)
      {
        // ProcessDocumentCoverageInfo also fills statementLineContext, which the later steps read,
        // so this loop must come first.
        item.Deconstruct(out var first, out var second);
        TextRange textRange = first;
        StatementCoverageInfo statementCoverageInfo = second;
        Interruption.Current.CheckAndThrow();
        ProcessDocumentCoverageInfo(textRange, statementCoverageInfo, linesInfo, statementLineContext, context);
      }

      foreach (StatementId statementsToUpdateBackground in context.Statements.StatementsToUpdateBackgrounds)
      {
        Interruption.Current.CheckAndThrow();
        // Only statements present in this run's coverage info are restyled; the rest keep their
        // old attributes and are not sent as updates.
        if (statementLineContext.StatementToCoverageInfo.TryGetValue(statementsToUpdateBackground, out var coverageInfo))
        {
          SetBackgroundHighlightersProperties(context.ValidDocumentInfo.StatementBackgrounds[statementsToUpdateBackground].ToArray(), coverageInfo);
          context.HighlightersToUpdate.AddRange(context.ValidDocumentInfo.StatementBackgrounds[statementsToUpdateBackground]);
        }
      }

      foreach (RiderCoverageLineMarkerHighlighter statementLineMarkerToUpdate in CollectLineMarkersToUpdate(context.Statements.StatementsToUpdateLineMarkers, context.ValidDocumentInfo))
      {
        Interruption.Current.CheckAndThrow();
        // A marker is recomputed from all statements it covers that appear in this run, not only
        // the changed one.
        IEnumerable<StatementId> involvedStatements = context.ValidDocumentInfo.GetInvolvedStatements(statementLineMarkerToUpdate);
        SetLineMarkerHighlighterProperties(statementLineMarkerToUpdate, CollectStatementsCoverageInfo(involvedStatements, statementLineContext.StatementToCoverageInfo));
        context.HighlightersToUpdate.Add(statementLineMarkerToUpdate);
      }

      if (statementLineContext.PerLineStatements.Count != 0)
      {
        UpdateLineMarkers(context, statementLineContext);
      }
    }
  }

  /// <summary>
  /// Lines are visited in ascending order. Each line's marker spans the trimmed text of the line,
  /// and its statements are ordered by descending ZIndex. The marker is mapped to its statement set
  /// so that later removals by statement can find it.
  /// </summary>
  private void UpdateLineMarkers(ReadActivityContext context, StatementLineContext statementLineContext)
  {
    foreach (Int32<DocLine> key in statementLineContext.PerLineStatements.Keys.OrderBy().ToList())
    {
      Interruption.Current.CheckAndThrow();
      int offset = GetStartOffsetInValuableLineRange(key);
      ISet<StatementId> set = statementLineContext.PerLineStatements[key];
      // The lookup cannot miss: every id entered in PerLineStatements was first stored in
      // StatementToCoverageInfo by ProcessDocumentCoverageInfo.
      List<StatementCoverageInfo> statementsCoverageInfo = (from id in set select statementLineContext.StatementToCoverageInfo[id]).OrderByDescending((StatementCoverageInfo info) => info.StatementInfo.ZIndex).ToList();
      TextRange range = new TextRange(offset, GetEndOffsetInValuableLineRange(key));
      RiderCoverageLineMarkerHighlighter riderCoverageLineMarkerHighlighter = CreateLineMarkerHighlighter(context.Document, range, statementsCoverageInfo);
      context.LineMarkersToAdd.AddValueRange(riderCoverageLineMarkerHighlighter, set);
      int GetStartOffsetInValuableLineRange(Int32<DocLine> lineNumber)
      {
        if (!statementLineContext.ValuableLineRanges.TryGetValue(lineNumber, out var lineRange))
        {
          return context.Document.GetLineStartOffset(lineNumber);
        }

        return lineRange.StartOffset;
      }
      int GetEndOffsetInValuableLineRange(Int32<DocLine> lineNumber)
      {
        if (!statementLineContext.ValuableLineRanges.TryGetValue(lineNumber, out var value))
        {
          return context.Document.GetLineEndOffsetNoLineBreak(lineNumber);
        }

        return value.EndOffset;
      }
    }
  }

  /// <summary>
  /// Union of the line markers linked to any of the given statements; a marker shared by several
  /// statements appears once.
  /// </summary>
  private JetHashSet<RiderCoverageLineMarkerHighlighter> CollectLineMarkersToUpdate(JetHashSet<StatementId> statements, DocumentHighlightersInfo validDocumentInfo)
  {
    JetHashSet<RiderCoverageLineMarkerHighlighter> jetHashSet = new JetHashSet<RiderCoverageLineMarkerHighlighter>();
    foreach (StatementId statement in statements)
    {
      foreach (RiderCoverageLineMarkerHighlighter item in validDocumentInfo.StatementLineMarkers[statement])
      {
        jetHashSet.Add(item);
      }
    }

    return jetHashSet;
  }

  /// <summary>
  /// Statements absent from this run's coverage info are skipped, so the result may be shorter than
  /// the input.
  /// </summary>
  private static List<StatementCoverageInfo> CollectStatementsCoverageInfo(IEnumerable<StatementId> statements, Dictionary<StatementId, StatementCoverageInfo> statementToCoverageInfo)
  {
    List<StatementCoverageInfo> list = new List<StatementCoverageInfo>();
    foreach (StatementId statement in statements)
    {
      if (statementToCoverageInfo.TryGetValue(statement, out var value))
      {
        list.Add(value);
      }
    }

    return list;
  }

  /// <summary>
  /// Records the statement's coverage and decides what it lacks. A background is needed unless the
  /// mode is OnlyMarkers, and only when none is stored or the stored one is being removed; line
  /// markers follow the same rule with OnlyFullLine. It then finds the non-empty lines the
  /// statement's range overlaps.
  /// </summary>
  private void ProcessDocumentCoverageInfo(
    TextRange textRange, 
    StatementCoverageInfo statementCoverageInfo, 
    List<LineInfo> linesInfo, 
    StatementLineContext statementLineContext, 
    ReadActivityContext context)
  {
    StatementId statementId = statementCoverageInfo.StatementInfo.StatementId;
    statementLineContext.StatementToCoverageInfo[statementId] = statementCoverageInfo;
    bool needsBackground = HighlightingModeSerializer.ParseOrGetDefault(myProperties.HighlightingModeString.Value) != HighlightingMode.OnlyMarkers && (!context.ValidDocumentInfo.StatementBackgrounds.ContainsKey(statementId) || context.Statements.StatementsToRemoveBackgrounds.Contains(statementId));
    bool needsLineMarkers = HighlightingModeSerializer.ParseOrGetDefault(myProperties.HighlightingModeString.Value) != HighlightingMode.OnlyFullLine && (!context.ValidDocumentInfo.StatementLineMarkers.ContainsKey(statementId) || context.Statements.StatementsToRemoveLineMarkers.Contains(statementId));
    if (!needsBackground && !needsLineMarkers)
    {
      return;
    }

    // FindLine's comparator ranks a line below an offset when it ends at or before it, and above
    // when it starts at or after it. With lines [0,10) and [11,20), start offset 10 gives index 1,
    // and the method returns if the range starts after the last non-empty line.
    int nearestIndexNotBelowTargetOrCount = FindLine(linesInfo, textRange.StartOffset).NearestIndexNotBelowTargetOrCount;
    if (nearestIndexNotBelowTargetOrCount == linesInfo.Count)
    {
      return;
    }

    // End offset 11 in the same example gives index 0, the last line starting before it. Since 0
    // is less than 1, the range [10,11) touches only a line break and is dropped.
    int nearestIndexNotAboveTargetOrMinus = FindLine(linesInfo, textRange.EndOffset).NearestIndexNotAboveTargetOrMinus1;
    if (nearestIndexNotAboveTargetOrMinus < nearestIndexNotBelowTargetOrCount)
    {
      return;
    }

    // Trimmed line ranges are computed once per line per run and shared by all statements on that
    // line.
    for (int i = nearestIndexNotBelowTargetOrCount; i <= nearestIndexNotAboveTargetOrMinus; i++)
    {
      if (!statementLineContext.ValuableLineRanges.ContainsKey(linesInfo[i].Number))
      {
        statementLineContext.ValuableLineRanges[linesInfo[i].Number] = GetValuableLineRange(linesInfo[i], context.Document);
      }
    }

    if (needsLineMarkers)
    {
      // Counts document line numbers, not indices into linesInfo, so empty lines inside the span
      // also get this statement.
      for (Int32<DocLine> firstPerLineStatementsLineNumber = linesInfo[nearestIndexNotBelowTargetOrCount].Number; firstPerLineStatementsLineNumber <= linesInfo[nearestIndexNotAboveTargetOrMinus].Number; firstPerLineStatementsLineNumber++)
      {
        statementLineContext.PerLineStatements.Add(firstPerLineStatementsLineNumber, statementId);
      }
    }

    if (!needsBackground)
    {
      return;
    }

    IReadOnlyCollection<TextRange> valuableTextRangeParts = GetValuableTextRangeParts(textRange, linesInfo, nearestIndexNotBelowTargetOrCount, nearestIndexNotAboveTargetOrMinus, statementLineContext.ValuableLineRanges);
    if (myLogger.IsTraceEnabled())
    {
      string value = StringUtil.Join(valuableTextRangeParts.Select((TextRange r) => r.ToString()), ", ");

      myLogger.Trace($"Valuable text ranges: {textRange} => [{value}]");
    }

    // Empty when every touched line is whitespace only or the clipped parts have zero length.
    if (valuableTextRangeParts.IsEmpty())
    {
      return;
    }

    // One background per line part, all recorded under the statement so they can later be restyled
    // or removed together.
    IEnumerable<RiderCoverageBackgroundHighlighter> highlightersRange = valuableTextRangeParts.Select((TextRange rangePart) => CreateBackgroundHighlighter(context.Document, rangePart, statementCoverageInfo));
    context.BackgroundsToAdd.AddValueRange(statementId, highlightersRange);
  }

  /// <summary>
  /// Sends the diff, then updates the stored state. Removals are read from the stored state before
  /// it changes, and Remove runs before Add, so a statement in both sets keeps only its new
  /// highlighters. An exception is logged and swallowed; if sending throws, the stored state is
  /// left as it was.
  /// </summary>
  private void DoFuncCompleted(ReadActivityContext context)
  {
    try
    {
      JetHashSet<IHighlighter> hightlightersToRemove = new JetHashSet<IHighlighter>();
      hightlightersToRemove.AddRange(context.Statements.StatementsToRemoveBackgrounds.SelectMany((StatementId id) => context.ValidDocumentInfo.StatementBackgrounds[id]));
      hightlightersToRemove.AddRange(context.Statements.StatementsToRemoveLineMarkers.SelectMany((StatementId id) => context.ValidDocumentInfo.StatementLineMarkers[id]));
      // New highlighters are every new background plus every new line marker, the keys of
      // LineMarkersToAdd.
      List<IHighlighter> list = context.BackgroundsToAdd.Values.Cast<IHighlighter>().Concat(context.LineMarkersToAdd.Keys).ToList();
      if (myLogger.IsTraceEnabled())
      {
        myLogger.Trace("Highlighters to add: " + StringUtil.Join(list.Select((IHighlighter h) => h.ToString()), ", "));
        myLogger.Trace("Highlighters to remove: " + StringUtil.Join(hightlightersToRemove.Select((IHighlighter h) => h.ToString()), ", "));
        myLogger.Trace("Highlighters to update: " + StringUtil.Join(context.HighlightersToUpdate.Select((IHighlighter h) => h.ToString()), ", "));
      }

      SendHighlighters(context.MarkupModelContributor, list, hightlightersToRemove, context.HighlightersToUpdate);
      context.ValidDocumentInfo.RemoveBackgrounds(context.Statements.StatementsToRemoveBackgrounds);
      context.ValidDocumentInfo.AddBackgrounds(context.BackgroundsToAdd);
      context.ValidDocumentInfo.RemoveLineMarkers(context.Statements.StatementsToRemoveLineMarkers);
      context.ValidDocumentInfo.AddLineMarkers(context.LineMarkersToAdd);
    }
    catch (Exception exception)
    {
      myLogger.LogException(exception);
    }
  }

  /// <summary>
  /// Cuts a statement range into one part per line using trimmed line ranges, skipping
  /// whitespace-only lines. Example: a statement [5,30) over trimmed lines [2,12), [14,20) and
  /// [22,40) gives [5,12), [14,20) and [22,30). Middle lines are taken whole; only the first and
  /// last are clipped.
  /// </summary>
  private static IReadOnlyCollection<TextRange> GetValuableTextRangeParts(
    TextRange textRange,
    IReadOnlyList<LineInfo> linesInfo, 
    int firstLineRangeIndex, 
    int lastLineRangeIndex, 
    IDictionary<Int32<DocLine>, TextRange> valuableLineRanges)
  {
    List<TextRange> list = new List<TextRange>();
    for (int i = firstLineRangeIndex; i <= lastLineRangeIndex; i++)
    {
      TextRange textRange2 = valuableLineRanges[linesInfo[i].Number];
      if (!textRange2.IsEmpty)
      {
        if (i > firstLineRangeIndex && i < lastLineRangeIndex)
        {
          list.Add(textRange2);
          continue;
        }

        int startOffset = ((i == firstLineRangeIndex) ? Math.Max(textRange.StartOffset, textRange2.StartOffset) : textRange2.StartOffset);
        int endOffset = ((i == lastLineRangeIndex) ? Math.Min(textRange.EndOffset, textRange2.EndOffset) : textRange2.EndOffset);
        if (startOffset < endOffset)
        {
          list.Add(new TextRange(startOffset, endOffset));
        }
      }
    }

    return list;
  }

  private static HighlighterLayer GetBackgroundHighlighterLayer(int statementZIndex)
  {
    // The layer rises with ZIndex, e.g. ZIndex 2 gives 1012, so higher-ZIndex statements get
    // higher layers.
    return (HighlighterLayer)(1010 + statementZIndex);
  }

  /// <summary>
  /// Without the test-results setting, or for details other than unit-test details, only IsCovered
  /// decides. With it, zero tests means Uncovered, any failed test means Covered by Failed Tests,
  /// and otherwise the result is Covered by Successful Tests.
  /// </summary>
  private string GetBackgroundHighlighterAttributeId(ICoverageDetails coverageDetails)
  {
    if (!myProperties.ConsiderTestResults.Value || coverageDetails is not IUnitTestsCoverageDetails unitTestsCoverageDetails)
    {
      if (!coverageDetails.IsCovered)
      {
        return "dotCover Code Highlighter (Uncovered)";
      }

      return "dotCover Code Highlighter (Covered)";
    }

    if (unitTestsCoverageDetails.TotalTestsCount == 0)
    {
      return "dotCover Code Highlighter (Uncovered)";
    }

    if (unitTestsCoverageDetails.FailedTestsCount <= 0)
    {
      return "dotCover Code Highlighter (Covered by Successful Tests)";
    }

    return "dotCover Code Highlighter (Covered by Failed Tests)";
  }

  private RiderCoverageBackgroundHighlighter CreateBackgroundHighlighter(
    IDocument document, 
    TextRange range, 
    StatementCoverageInfo statementCoverageInfo)
  {
    RiderCoverageBackgroundHighlighter riderCoverageBackgroundHighlighter = new RiderCoverageBackgroundHighlighter(myHighlightingAttributeRegistry, range.CreateRangeMarker(document));
    SetBackgroundHighlightersProperties(new RiderCoverageBackgroundHighlighter[1] { riderCoverageBackgroundHighlighter }, statementCoverageInfo);
    return riderCoverageBackgroundHighlighter;
  }

  /// <summary>
  /// Attribute and layer are computed once and applied to every highlighter of the statement, as
  /// all its line parts share one coverage state.
  /// </summary>
  private void SetBackgroundHighlightersProperties(
    RiderCoverageBackgroundHighlighter[] highlighters, 
    StatementCoverageInfo statementCoverageInfo)
  {
    string backgroundHighlighterAttributeId = GetBackgroundHighlighterAttributeId(statementCoverageInfo.CoverageDetails);
    HighlighterLayer backgroundHighlighterLayer = GetBackgroundHighlighterLayer(statementCoverageInfo.StatementInfo.ZIndex);
    RiderCoverageBackgroundHighlighter[] array = highlighters;
    foreach (RiderCoverageBackgroundHighlighter riderCoverageBackgroundHighlighter in array)
    {
      riderCoverageBackgroundHighlighter.AttributeId = backgroundHighlighterAttributeId;
      riderCoverageBackgroundHighlighter.Layer = backgroundHighlighterLayer;
    }
  }

  private RiderCoverageLineMarkerHighlighter CreateLineMarkerHighlighter(IDocument document, TextRange range, IReadOnlyCollection<StatementCoverageInfo> statementsCoverageInfo)
  {
    RiderCoverageLineMarkerHighlighter riderCoverageLineMarkerHighlighter = new RiderCoverageLineMarkerHighlighter(myHighlightingAttributeRegistry, range.CreateRangeMarker(document));
    SetLineMarkerHighlighterProperties(riderCoverageLineMarkerHighlighter, statementsCoverageInfo);
    return riderCoverageLineMarkerHighlighter;
  }

  /// <summary>
  /// If any statement has unit-test details, the summary, id, fading and tooltip come from those
  /// statements alone. Otherwise a simple summary over all statements is used, and the marker is
  /// faded unless all ranges are normal. The stored coverage details always cover every given
  /// statement.
  /// </summary>
  private void SetLineMarkerHighlighterProperties(RiderCoverageLineMarkerHighlighter highlighter, IReadOnlyCollection<StatementCoverageInfo> statementsCoverageInfo)
  {
    RichTextBlock richTextBlock;
    bool faded;
    List<StatementCoverageInfo<IUnitTestsCoverageDetails>> list = statementsCoverageInfo.SelectNotNull((StatementCoverageInfo info) => info.TryCastCoverageDetails<IUnitTestsCoverageDetails>()).ToList();

    string attributeId;
    if (list.Count > 0)
    {
      CoverageSummary coverageSummary = HighlightingUtils.GetCoverageSummary(list);
      attributeId = HighlightingUtils.GetHighlighterId(coverageSummary, myProperties.ConsiderTestResults.Value);
      faded = HighlightingUtils.IsFadingNeeded(coverageSummary, myProperties.ConsiderTestResults.Value);
      richTextBlock = myUnitTestsCoverageMarkerTooltipBuilder.BuildTooltip(list);
    }
    else
    {
      SimpleCoverageSummary simpleCoverageSummary = HighlightingUtils.GetSimpleCoverageSummary(statementsCoverageInfo);
      attributeId = HighlightingUtils.GetHighlighterId(simpleCoverageSummary);
      faded = !simpleCoverageSummary.AllRangesAreNormal;
      richTextBlock = mySimpleCoverageMarkerTooltipBuilder.BuildTooltip(simpleCoverageSummary.CoveredStatementsCount, simpleCoverageSummary.UncoveredStatementsCount, simpleCoverageSummary.AllRangesAreNormal);
    }

    RdDotCoverLineMarkerShape markerShape = HighlightingUtils.GetMarkerShape(myProperties.UseShapedMarkers.Value, myProperties.ConsiderTestResults.Value, attributeId);
    highlighter.AttributeId = attributeId;
    highlighter.RichTextToolTip = richTextBlock;
    highlighter.Faded = faded;
    highlighter.LineMarkerShape = markerShape;
    highlighter.StatementsCoverageDetails = statementsCoverageInfo.Select((StatementCoverageInfo info) => info.CoverageDetails).ToList();
  }

  private static void SendHighlighters(RiderMarkupModelContributor markupModelContributor, IReadOnlyCollection<IHighlighter> added, IReadOnlyCollection<IHighlighter> removed, IReadOnlyCollection<IHighlighter> updated)
  {
    // An empty diff sends nothing.
    int highlightersCount = added.Count + removed.Count + updated.Count;
    if (highlightersCount == 0)
    {
      return;
    }

    if (highlightersCount < SendHighlightersLimit)
    {
      markupModelContributor.OnHighlighterChanged(added.AsCollection(), removed.AsCollection(), updated.AsCollection());
      return;
    }

    List<List<IHighlighter>> addedChunks = GetChunks(added);
    List<List<IHighlighter>> removedChunks = GetChunks(removed);
    List<List<IHighlighter>> updatedChunks = GetChunks(updated);
    for (int i = 0; i < Math.Max(Math.Max(addedChunks.Count, removedChunks.Count), updatedChunks.Count); i++)
    {
      List<IHighlighter> addedChunk = ((i < addedChunks.Count) ? addedChunks[i] : null);
      List<IHighlighter> removedChunk = ((i < removedChunks.Count) ? removedChunks[i] : null);
      List<IHighlighter> updatedChunk = ((i < updatedChunks.Count) ? updatedChunks[i] : null);
      markupModelContributor.OnHighlighterChanged(addedChunk, removedChunk, updatedChunk);
    }

    // Each list's chunk size is its share of the total, scaled to 200. With 300 added, 100 removed
    // and 0 updated, the total is 400, so chunk sizes are 150 and 50. Each list splits into 2
    // chunks, and 2 calls go out, each with 150 added and 50 removed.
    List<List<IHighlighter>> GetChunks(IReadOnlyCollection<IHighlighter> collection)
    {
      int num = collection.Count == 0 ? 0 : Math.Max(1, (int)((float)collection.Count / (float)highlightersCount * 200f));
      // A share of zero happens only for an empty collection here, because any non-empty
      // collection gets a chunk size of at least one.
      if (num == 0)
      {
        return new List<List<IHighlighter>>();
      }

      if (num < collection.Count)
      {
        return RiderMarkupUtils.SplitByLimit(collection, num);
      }

      // A list no longer than its chunk size goes out whole in the first call.
      return new List<List<IHighlighter>>(1) { collection.AsList() };
    }
  }

  /// <summary>
  /// Keeps only non-empty lines, in ascending order. FindLine's binary search relies on this order
  /// and on the lines not overlapping.
  /// </summary>
  private static List<LineInfo> GetLinesInfo(IDocument document)
  {
    List<LineInfo> list = new List<LineInfo>();
    for (Int32<DocLine> key = Int32<DocLine>.O; key < document.GetLineCount(); key++)
    {
      int lineStartOffset = document.GetLineStartOffset(key);
      int lineEndOffsetNoLineBreak = document.GetLineEndOffsetNoLineBreak(key);
      if (lineStartOffset != lineEndOffsetNoLineBreak)
      {
        list.Add(new LineInfo(key, new TextRange(lineStartOffset, lineEndOffsetNoLineBreak)));
      }
    }

    return list;
  }

  private static BinarySearchResult<LineInfo> FindLine(IList<LineInfo> linesInfo, int offset)
  {
    return linesInfo.BinarySearchEx((LineInfo r) => (r.Range.EndOffset <= offset) ? (-1) : ((r.Range.StartOffset >= offset) ? 1 : 0));
  }

  /// <summary>
  /// Trims whitespace from both ends of a line. "  foo ;  " at [100,109) gives [102,107). For a
  /// whitespace-only line, trailing trimming is skipped and the result is an empty range at the
  /// line's end.
  /// </summary>
  private static TextRange GetValuableLineRange(LineInfo lineInfo, IDocument document)
  {
    string lineText = document.GetLineText(lineInfo.Number);
    int leadingWhitespace = 0;
    int trailingWhitespace = 0;
    while (leadingWhitespace < lineText.Length && char.IsWhiteSpace(lineText, leadingWhitespace))
    {
      leadingWhitespace++;
    }

    if (leadingWhitespace < lineText.Length)
    {
      while (trailingWhitespace < lineText.Length && char.IsWhiteSpace(lineText, lineText.Length - trailingWhitespace - 1))
      {
        trailingWhitespace++;
      }
    }

    return new TextRange(lineInfo.Range.StartOffset + leadingWhitespace, lineInfo.Range.EndOffset - trailingWhitespace);
  }

  /// <summary>
  /// A document line number with its offsets, excluding the line break.
  /// </summary>
  private readonly record struct LineInfo(Int32<DocLine> Number, TextRange Range);

  /// <summary>
  /// Scratch state for one DoFuncRun. It maps each line to the statements needing a marker there,
  /// each statement to this run's coverage info, and each line to its trimmed range.
  /// </summary>
  private class StatementLineContext
  {
    public readonly OneToSetMap<Int32<DocLine>, StatementId> PerLineStatements = new OneToSetMap<Int32<DocLine>, StatementId>();

    public readonly Dictionary<StatementId, StatementCoverageInfo> StatementToCoverageInfo = new Dictionary<StatementId, StatementCoverageInfo>();

    public readonly Dictionary<Int32<DocLine>, TextRange> ValuableLineRanges = new Dictionary<Int32<DocLine>, TextRange>();
  }

  /// <summary>
  /// The three live settings used during highlighting. Create binds them application-wide, and
  /// Advise turns their changes into the shared signal.
  /// </summary>
  public class Properties
  {
    public readonly IProperty<bool> ConsiderTestResults;

    public readonly IProperty<string> HighlightingModeString;

    public readonly IProperty<bool> UseShapedMarkers;

    public Properties(IProperty<string> highlightingModeString, IProperty<bool> useShapedMarkers, IProperty<bool> considerTestResults)
    {
      ConsiderTestResults = considerTestResults;
      HighlightingModeString = highlightingModeString;
      UseShapedMarkers = useShapedMarkers;
    }

    internal static Properties Create(Lifetime lifetime, ISettingsStore settingsStore)
    {
      IContextBoundSettingsStoreLive contextBoundSettingsStoreLive = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      IProperty<string> valueProperty = contextBoundSettingsStoreLive.GetValueProperty<EditorSettingsKey, string>(lifetime, EditorSettingsKey.HighlightingModeStringExpression);
      IProperty<bool> valueProperty2 = contextBoundSettingsStoreLive.GetValueProperty<EditorSettingsKey, bool>(lifetime, EditorSettingsKey.UseShapedMarkersExpression);
      IProperty<bool> valueProperty3 = contextBoundSettingsStoreLive.GetValueProperty<EditorSettingsKey, bool>(lifetime, EditorSettingsKey.ConsiderUnitTestResultsInHighlightingColorsExpression);
      return new Properties(valueProperty, valueProperty2, valueProperty3);
    }

    public void Advise(Lifetime lifetime, SimpleSignal signal, ILogger logger)
    {
      // Changes fire the signal without acknowledging the current value, so subscribing alone does
      // not trigger an update.
      HighlightingModeString.Change.Advise_NoAcknowledgement(lifetime, signal.Fire);
      HighlightingModeString.LogChanges(lifetime, logger);
      UseShapedMarkers.Change.Advise_NoAcknowledgement(lifetime, signal.Fire);
      UseShapedMarkers.LogChanges(lifetime, logger);
      ConsiderTestResults.Change.Advise_NoAcknowledgement(lifetime, signal.Fire);
      ConsiderTestResults.LogChanges(lifetime, logger);
    }
  }

  /// <summary>
  /// Decides how each scheduled update is started; the default constructor supplies
  /// TaskRunnerAsync.
  /// </summary>
  public interface ITaskRunner
  {
    void Run(Lifetime lifetime, Func<Task> func);
  }
}
