/*
 * Wires per-issue-type components into three kinds of scope through extension methods. Each method
 * calls RegisterIssueTypeServices once per issue type: the generic arguments choose the
 * implementations and the IssueType argument chooses which type they serve. The frontend
 * processing method pairs a tooltip provider with a suppressor. The backend processing method
 * pairs issue and occurrence payloads with a persistence helper and their DAL forms. The session
 * method registers one inspection for each enabled type. All three methods cover the same ten
 * issue types, so adding an issue type means extending each method, and the session method throws
 * on any type it does not list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing.Impl;
using DPA.Core.Processing.Impl.CodebaseFilterService;
using DPA.Core.Processing.Impl.SuspicionMatcherService;
using DPA.Core.Session.Impl.Inspections.Asp;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Storage.Dal.Issues;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler;

public static class IssueTypeScopesRegistrations
{
  /// <summary>
  /// Registers the presentation-side pieces for every issue type on a processing scope, tied to
  /// lifetime; unlike the session scope method, no issue type is filtered out here.
  /// </summary>
  [SuppressMessage("ReSharper", "ArrangeObjectCreationWhenTypeNotEvident")]
  public static void RegisterFrontendProcessingScopeIssueComponents(
    this ProcessingScope processingScope,
    Lifetime lifetime)
  {
    // Closure allocations get their own suppressor, while the LOH and top SOH registrations below
    // share AllocationIssueTypeSuppressor and differ only in their tooltip provider.
    processingScope.RegisterIssueTypeServices<
      ClosureAllocationIssueTooltipProvider,
      ClosureAllocationIssueTypeSuppressor>(
        lifetime,
        IssueType.AllocationClosure);

    processingScope.RegisterIssueTypeServices<
      LohAllocationIssueTooltipProvider,
      AllocationIssueTypeSuppressor>(
        lifetime,
        IssueType.AllocationLoh);
    processingScope.RegisterIssueTypeServices<
      TopSohAllocationIssueTooltipProvider,
      AllocationIssueTypeSuppressor>(
        lifetime,
        IssueType.AllocationTopSoh);

    // Each SQL issue type has its own tooltip provider and suppressor pair; none of them are
    // shared.
    processingScope.RegisterIssueTypeServices<
      SqlCommandCountIssueTooltipProvider,
      SqlCommandCountIssueTypeSuppressor>(
        lifetime,
        IssueType.SqlCommandCount);
    processingScope.RegisterIssueTypeServices<
      SqlRecordCountIssueTooltipProvider,
      SqlRecordCountIssueTypeSuppressor>(
        lifetime,
        IssueType.SqlRecordCount);
    processingScope.RegisterIssueTypeServices<
      SqlConnectionCountIssueTooltipProvider,
      SqlConnectionCountIssueTypeSuppressor>(
        lifetime,
        IssueType.SqlConnectionCount);
    processingScope.RegisterIssueTypeServices<
      SqlCommandDurationIssueTooltipProvider,
      SqlCommandDurationIssueTypeSuppressor>(
        lifetime,
        IssueType.SqlCommandDuration);

    // The three ASP duration types likewise each get a dedicated tooltip provider and suppressor.
    processingScope.RegisterIssueTypeServices<
      AspControllerActionDurationIssueTooltipProvider,
      AspControllerActionDurationIssueTypeSuppressor>(
        lifetime,
        IssueType.AspControllerActionDuration);
    processingScope.RegisterIssueTypeServices<
      AspHandlerDurationIssueTooltipProvider,
      AspHandlerDurationIssueTypeSuppressor>(
        lifetime,
        IssueType.AspHandlerDuration);
    processingScope.RegisterIssueTypeServices<
      AspViewComponentDurationIssueTooltipProvider,
      AspViewComponentDurationIssueTypeSuppressor>(
        lifetime,
        IssueType.AspViewComponentDuration);
  }

  /// <summary>
  /// Registers the storage-side model for every issue type. The first two type arguments are the
  /// in-memory issue and occurrence payloads, the third is the persistence helper, and the last two
  /// are the DAL issue and occurrence payloads.
  /// </summary>
  [SuppressMessage("ReSharper", "ArrangeObjectCreationWhenTypeNotEvident")]
  public static void RegisterBackendProcessingScopeIssueComponents(
    this ProcessingScope processingScope,
    Lifetime lifetime)
  {
    // All three allocation types use one identical set of payload and persistence types, so only
    // the IssueType argument tells their registrations apart.
    processingScope.RegisterIssueTypeServices<
      AllocationIssuePayload,
      AllocationOccurrencePayload,
      AllocationIssuePersistenceHelper,
      AllocationDalIssuePayload,
      AllocationDalOccurrencePayload>(
        lifetime,
        IssueType.AllocationClosure);

    processingScope.RegisterIssueTypeServices<
      AllocationIssuePayload,
      AllocationOccurrencePayload,
      AllocationIssuePersistenceHelper,
      AllocationDalIssuePayload,
      AllocationDalOccurrencePayload>(
        lifetime,
        IssueType.AllocationLoh);
    processingScope.RegisterIssueTypeServices<
      AllocationIssuePayload,
      AllocationOccurrencePayload,
      AllocationIssuePersistenceHelper,
      AllocationDalIssuePayload,
      AllocationDalOccurrencePayload>(
        lifetime,
        IssueType.AllocationTopSoh);

    // SqlCommandCount, SqlRecordCount and SqlCommandDuration all use the command-text issue
    // payload and its DAL payload. Each pairs it with a different occurrence payload and
    // persistence helper: a total count, a record count or a duration.
    processingScope.RegisterIssueTypeServices<
      SqlCommandTextIssuePayload,
      TotalCountOccurrencePayload,
      SqlCommandCountIssuePersistenceHelper,
      SqlCommandTextDalIssuePayload,
      TotalCountDalOccurrencePayload>(
        lifetime,
        IssueType.SqlCommandCount);
    processingScope.RegisterIssueTypeServices<
      SqlCommandTextIssuePayload,
      SqlRecordCountOccurrencePayload,
      SqlRecordCountIssuePersistenceHelper,
      SqlCommandTextDalIssuePayload,
      SqlRecordCountDalOccurrencePayload>(
        lifetime,
        IssueType.SqlRecordCount);
    // Connection count issues use a connection-string payload but reuse the total-count occurrence
    // payload that SqlCommandCount also uses.
    processingScope.RegisterIssueTypeServices<
      SqlConnectionStringIssuePayload,
      TotalCountOccurrencePayload,
      SqlConnectionCountIssuePersistenceHelper,
      SqlConnectionStringDalIssuePayload,
      TotalCountDalOccurrencePayload>(
        lifetime,
        IssueType.SqlConnectionCount);
    processingScope.RegisterIssueTypeServices<
      SqlCommandTextIssuePayload,
      DurationOccurrencePayload,
      SqlCommandDurationIssuePersistenceHelper,
      SqlCommandTextDalIssuePayload,
      DurationDalOccurrencePayload>(
        lifetime,
        IssueType.SqlCommandDuration);

    // The ASP duration types carry no issue-level payload (the Empty types) and only a duration
    // per occurrence, and all three share one persistence helper.
    processingScope.RegisterIssueTypeServices<
      EmptyIssuePayload,
      DurationOccurrencePayload,
      EmptyIssuePersistenceHelper,
      EmptyDalIssuePayload,
      DurationDalOccurrencePayload>(
        lifetime,
        IssueType.AspControllerActionDuration);
    processingScope.RegisterIssueTypeServices<
      EmptyIssuePayload,
      DurationOccurrencePayload,
      EmptyIssuePersistenceHelper,
      EmptyDalIssuePayload,
      DurationDalOccurrencePayload>(
        lifetime,
        IssueType.AspHandlerDuration);
    processingScope.RegisterIssueTypeServices<
      EmptyIssuePayload,
      DurationOccurrencePayload,
      EmptyIssuePersistenceHelper,
      EmptyDalIssuePayload,
      DurationDalOccurrencePayload>(
        lifetime,
        IssueType.AspViewComponentDuration);
  }

  /// <summary>
  /// Registers one inspection per entry of enabledInspections, so issue types missing from the
  /// collection get no inspection in this session scope. An empty collection registers nothing, and
  /// a repeated entry calls the registration a second time for that type.
  /// </summary>
  [SuppressMessage("ReSharper", "ArrangeObjectCreationWhenTypeNotEvident")]
  public static void RegisterSessionScopeIssueComponents(
    this SessionScope sessionScope,
    Lifetime lifetime,
    [JetBrains.Annotations.NotNull] ICollection<IssueType> enabledInspections)
  {
    foreach (IssueType issueType in enabledInspections)
      switch (issueType)
      {
        case IssueType.AllocationClosure:
          sessionScope.RegisterIssueTypeServices<ClosureInspection>(
            lifetime,
            issueType);
          // continue moves the foreach on to the next issue type; since nothing follows the
          // switch, it behaves like break here.
          continue;
        case IssueType.AllocationLoh:
          sessionScope.RegisterIssueTypeServices<LohInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.AllocationTopSoh:
          sessionScope.RegisterIssueTypeServices<TopSohInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.SqlCommandCount:
          sessionScope.RegisterIssueTypeServices<SqlCommandCountInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.SqlRecordCount:
          sessionScope.RegisterIssueTypeServices<SqlRecordCountInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.SqlConnectionCount:
          sessionScope.RegisterIssueTypeServices<SqlConnectionCountInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.SqlCommandDuration:
          sessionScope.RegisterIssueTypeServices<SqlCommandDurationInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.AspControllerActionDuration:
          sessionScope.RegisterIssueTypeServices<AspControllerActionDurationInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.AspHandlerDuration:
          sessionScope.RegisterIssueTypeServices<AspHandlerDurationInspection>(
            lifetime,
            issueType);
          continue;
        case IssueType.AspViewComponentDuration:
          sessionScope.RegisterIssueTypeServices<AspViewComponentDurationInspection>(
            lifetime,
            issueType);
          continue;
        // Any IssueType value without a case throws ArgumentOutOfRangeException, and by then the
        // inspections for earlier entries in the collection have already been registered. A new
        // issue type therefore needs a case here before it can be enabled.
        default:
          throw new ArgumentOutOfRangeException();
      }
  }
}
