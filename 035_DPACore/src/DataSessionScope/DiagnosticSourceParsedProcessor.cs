/*
 * Turns diagnostic-source events from a memory-mapped timeline section into typed SQL and ASP.NET
 * Core notifications, fired on the shared CLR events object and stamped with the event tick. The
 * section reader holds the current event in Buffer and the event read just before it in
 * BufferPrev. Connection-opened and command-executing payloads are fired only when the stack-walk
 * record right after them is read. That stack walk supplies the call tree node for the call stack.
 * Callers step one event at a time with ProcessEvent, or drain up to a section offset with
 * ProcessEventsUntilOffset. Both advance the same reader, so the reader position is the only state
 * between calls.
 */
using System;
using BeatyBit.Armature;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.DiagnosticSourceParsed;
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Diagnostics_DiagnosticSource_Parsed.V16;

namespace DPA.Core.DataSessionScope;

/// <summary>
/// Marked as used because the container creates it through its injected constructor rather than by
/// direct calls; callers see it only as an events processor.
/// </summary>
[UsedImplicitly]
public class DiagnosticSourceParsedProcessor : IEventsProcessor
{
  /// <summary>
  /// Class-wide logger; the per-session sublogger below is derived from it. The end-of-data warning
  /// in ProcessEventsUntilOffset writes here, without the session suffix.
  /// </summary>
  private static readonly ILogger ourLogger = Logger.GetLogger<DiagnosticSourceParsedProcessor>();
  private readonly IClrEvents myClrEvents;
  /// <summary>
  /// Parses the section record by record and keeps two buffers, so a stack-walk record can be
  /// matched with the event that preceded it. It also exposes the byte offset and the section type.
  /// </summary>
  private readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
  private readonly ILogger myLogger;

  /// <summary>
  /// The section is chosen by the injection key for the parsed diagnostic-source section type, and
  /// the lifetime passed in bounds the reader built on it. A null events sink throws at once.
  /// </summary>
  public DiagnosticSourceParsedProcessor(MediatorSessionId mediatorSessionId, [NotNull] IClrEvents clrEvents,
    [Inject(TimelineSectionTypes.DiagnosticSourceParsed)] JetBrains.Common.MemoryMappedStorage.IMemoryMappedSection section, Lifetime lifetime)
  {
    myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
    myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
    // The mediator session id in the sublogger name lets trace lines from several sessions be told
    // apart.
    myLogger = ourLogger.GetSublogger($"ClrDataProvider_{mediatorSessionId}");
  }
  
  /// <summary>
  /// Returns false when the reader has no current event, for example once the section is exhausted.
  /// The reader, not this class, decides the timestamp value.
  /// </summary>
  public bool TryGetCurrentEventTimestamp(out ulong timestamp)
  {
    return myReader.TryGetTimestamp(out timestamp);
  }

  /// <summary>
  /// Dispatches the event in the current buffer. A stack-walk record completes the previous event,
  /// and any other record is fired on its own. An event ID this method does not list throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  private void ProcessCurrentEvent()
  {
    myLogger.Trace($"{myReader.Buffer.EventId} {myReader.Buffer.SystemData.Tick}");

    // A stack walk has no meaning by itself. It belongs to whichever event was read just before
    // it, so the switch inspects BufferPrev rather than the stack walk.
    if (myReader.Buffer.EventId == EventId.StackWalk)
    {
      // These predecessors never need a call stack, so their trailing stack walk is dropped. Two
      // stack walks in a row are dropped the same way.
      switch (myReader.BufferPrev.EventId)
      {
        case EventId.StackWalk:
        case EventId.EfCoreSqlConnectionErrorId5V1:
        case EventId.EfCoreSqlConnectionClosingId3V1:
        case EventId.EfCoreSqlConnectionClosedId4:
        case EventId.EfCoreSqlCommandCreatedId39V1:
        case EventId.EfCoreSqlCommandExecutedId7:
        case EventId.EfCoreSqlCommandErrorId8V1:
        case EventId.EfCoreSqlCommandDataReaderDisposingId9:
        case EventId.EfCoreSqlTransactionStartedId40V1:
        case EventId.SqlClientSqlConnectionOpenErrorId12V1:
        case EventId.SqlClientSqlConnectionClosingId14V1:
        case EventId.SqlClientSqlConnectionCloseErrorId13V1:
        case EventId.SqlClientSqlConnectionClosedId15:
        case EventId.SqlClientSqlCommandExecutedId17:
        case EventId.SqlClientSqlCommandErrorId18V1:
        case EventId.MicrosoftSqlClientSqlCommandExecutedId21:
        case EventId.MicrosoftSqlClientSqlCommandErrorId27V1:
        case EventId.MicrosoftSqlClientSqlConnectionOpeningId22V1:
        case EventId.MicrosoftSqlClientSqlConnectionOpenErrorId23V1:
        case EventId.MicrosoftSqlClientSqlConnectionClosingId25V1:
        case EventId.MicrosoftSqlClientSqlConnectionClosedId26:
        case EventId.MicrosoftSqlClientSqlConnectionCloseErrorId24V1:
        case EventId.DpaSqlConnectionClosedId29:
        case EventId.DpaSqlCommandExecutedId31:
        case EventId.DpaSqlCommandDataReaderDisposingId32:
        case EventId.AspNetCoreAfterControllerActionMethodId33:
        case EventId.AspNetCoreBeforeControllerActionMethodId34:
        case EventId.AspNetCoreAfterHandlerMethodId35:
        case EventId.AspNetCoreBeforeHandlerMethodId36:
        case EventId.AspNetCoreAfterViewComponentId37:
        case EventId.AspNetCoreBeforeViewComponentId38:
          return;

        //connection opened
        case EventId.SqlClientSqlConnectionOpenedId11:
          // The tick and thread come from the opened event, not from the stack walk, so the
          // notification is timed at the open. An unparseable connection id becomes Guid.Empty.
          // The call tree pointer is turned into a node index.
          myClrEvents.OnConnectionOpenedWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<ConnectionOpened>(
              new ConnectionOpened
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.SqlClient,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.SqlClientSqlConnectionOpenedId11.ConnectionId, out var connectionId)
                  ? connectionId
                  : Guid.Empty,
                myReader.BufferPrev.SqlClientSqlConnectionOpenedId11.ConnectionString
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            ));
          return;

        // Events of this family are reported with the same SqlClient provider type as the
        // SqlClientSqlConnectionOpenedId11 branch above.
        case EventId.MicrosoftSqlClientSqlConnectionOpenedId19:
          myClrEvents.OnConnectionOpenedWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<ConnectionOpened>(
              new ConnectionOpened
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.SqlClient,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.MicrosoftSqlClientSqlConnectionOpenedId19.ConnectionId, out var sqlClientConnectionId)
                  ? sqlClientConnectionId
                  : Guid.Empty,
                myReader.BufferPrev.MicrosoftSqlClientSqlConnectionOpenedId19.ConnectionString
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            ));
          return;

        case EventId.EfCoreSqlConnectionOpenedId2:
          myClrEvents.OnConnectionOpenedWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<ConnectionOpened>(
              new ConnectionOpened
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.EfCore,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.EfCoreSqlConnectionOpenedId2.ConnectionId, out var efConnectionId)
                  ? efConnectionId
                  : Guid.Empty,
                myReader.BufferPrev.EfCoreSqlConnectionOpenedId2.ConnectionString
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            )
          );
          return;

        // Reported with the EfCore provider type, the same value the EF Core branch above uses.
        case EventId.DpaSqlConnectionOpenedId28:
          myClrEvents.OnConnectionOpenedWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<ConnectionOpened>(
              new ConnectionOpened
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.EfCore,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.DpaSqlConnectionOpenedId28.ConnectionId, out var dpaConnectionId)
                  ? dpaConnectionId
                  : Guid.Empty,
                myReader.BufferPrev.DpaSqlConnectionOpenedId28.ConnectionString
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            )
          );
          return;

        //command executing
        case EventId.EfCoreSqlCommandExecutingId6V1:
          // Command notifications are built through the CreateInstance factory rather than a
          // constructor. The command id falls back to Guid.Empty when it does not parse.
          myClrEvents.OnCommandExecutingWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<CommandExecuting>(
              CommandExecuting.CreateInstance
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.EfCore,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.EfCoreSqlCommandExecutingId6V1.CommandId, out var commandId)
                  ? commandId
                  : Guid.Empty,
                myReader.BufferPrev.EfCoreSqlCommandExecutingId6V1.CommandText
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            ));
          return;

        case EventId.DpaSqlCommandExecutingId30:
          myClrEvents.OnCommandExecutingWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<CommandExecuting>(
              CommandExecuting.CreateInstance
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.EfCore,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.DpaSqlCommandExecutingId30.CommandId, out var dpaCommandId)
                  ? dpaCommandId
                  : Guid.Empty,
                myReader.BufferPrev.DpaSqlCommandExecutingId30.CommandText
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            ));
          return;

        // This family has no command id field, so its OperationId is used as the command id. The
        // executed events below read the same field, which lets the two be paired.
        case EventId.SqlClientSqlCommandExecutingId16V1:
          myClrEvents.OnCommandExecutingWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<CommandExecuting>(
              CommandExecuting.CreateInstance
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.SqlClient,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.SqlClientSqlCommandExecutingId16V1.OperationId, out var operationId)
                  ? operationId
                  : Guid.Empty,
                myReader.BufferPrev.SqlClientSqlCommandExecutingId16V1.CommandText
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            ));
          return;

        case EventId.MicrosoftSqlClientSqlCommandExecutingId20V1:
          myClrEvents.OnCommandExecutingWithCallstack.Fire(myReader.BufferPrev.SystemData.Tick,
            new EventWithCallstack<CommandExecuting>(
              CommandExecuting.CreateInstance
              (
                DPA.Core.DataCollector.Dal.Sql.SqlProviderType.SqlClient,
                myReader.BufferPrev.SystemData.ThreadId,
                Guid.TryParse(myReader.BufferPrev.MicrosoftSqlClientSqlCommandExecutingId20V1.OperationId,
                  out var microsoftOperationId)
                  ? microsoftOperationId
                  : Guid.Empty,
                myReader.BufferPrev.MicrosoftSqlClientSqlCommandExecutingId20V1.CommandText
              ),
              CallTreeNode.GetNodeIndex(myReader.Buffer.StackWalk.CallTreePtr)
            ));
          return;

        // Any other predecessor throws, including an event ID the enum gains later. A new event
        // kind must be added to one of the lists above.
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    // Events that are not stack walks carry everything they need, so their own buffer supplies
    // tick, thread and payload.
    switch (myReader.Buffer.EventId)
    {
      // клиент передаёт id соединения
      //connection closed v1
      case EventId.SqlClientSqlConnectionClosedId15:
        // The same Guid parse that fired the opened notification is used here, so a close pairs
        // with its open by connection id. An unparseable id yields Guid.Empty on both sides.
        myClrEvents.OnConnectionClosed.Fire(myReader.Buffer.SystemData.Tick,
          new ConnectionClosed
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.SqlClientSqlConnectionClosedId15.ConnectionId, out var connectionId)
              ? connectionId
              : Guid.Empty
          ));
        break;
      case EventId.MicrosoftSqlClientSqlConnectionClosedId26:
        myClrEvents.OnConnectionClosed.Fire(myReader.Buffer.SystemData.Tick,
          new ConnectionClosed
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.MicrosoftSqlClientSqlConnectionClosedId26.ConnectionId,
              out var microsoftConnectionId)
              ? microsoftConnectionId
              : Guid.Empty
          ));
        break;
      case EventId.EfCoreSqlConnectionClosedId4:
        myClrEvents.OnConnectionClosed.Fire(myReader.Buffer.SystemData.Tick,
          new ConnectionClosed
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.EfCoreSqlConnectionClosedId4.ConnectionId, out var efConnectionId)
              ? efConnectionId
              : Guid.Empty
          ));
        break;
      case EventId.DpaSqlConnectionClosedId29:
        myClrEvents.OnConnectionClosed.Fire(myReader.Buffer.SystemData.Tick,
          new ConnectionClosed
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.DpaSqlConnectionClosedId29.ConnectionId, out var dpaConnectionId)
              ? dpaConnectionId
              : Guid.Empty
          ));
      
        break;
      //command executed v1
      case EventId.EfCoreSqlCommandExecutedId7:
        // A duration that TimeSpan.TryParse rejects, empty text included, is passed as null rather
        // than as zero, so consumers can tell a missing duration from an instant command.
        myClrEvents.OnCommandExecuted.Fire(myReader.Buffer.SystemData.Tick,
          new CommandExecuted
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.EfCoreSqlCommandExecutedId7.CommandId, out var commandId)
              ? commandId
              : Guid.Empty,
            TimeSpan.TryParse(myReader.Buffer.EfCoreSqlCommandExecutedId7.Duration, out var ts) 
              ? ts 
              : (TimeSpan?) null
            
          ));
        break;
      case EventId.DpaSqlCommandExecutedId31:
        myClrEvents.OnCommandExecuted.Fire(myReader.Buffer.SystemData.Tick,
          new CommandExecuted
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.DpaSqlCommandExecutedId31.CommandId, out var dpaCommandId)
              ? dpaCommandId
              : Guid.Empty,
            TimeSpan.TryParse(myReader.Buffer.DpaSqlCommandExecutedId31.Duration, out var dpaTs) 
              ? dpaTs 
              : (TimeSpan?) null
          ));
        break;
      // These events carry no duration field in the code shown, so the duration is always null.
      // The id is the same OperationId used when the command began executing.
      case EventId.SqlClientSqlCommandExecutedId17:
        myClrEvents.OnCommandExecuted.Fire(myReader.Buffer.SystemData.Tick,
          new CommandExecuted
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.SqlClientSqlCommandExecutedId17.OperationId, out var operationId)
              ? operationId
              : Guid.Empty,
            null
          ));
        break;
      case EventId.MicrosoftSqlClientSqlCommandExecutedId21:
        myClrEvents.OnCommandExecuted.Fire(myReader.Buffer.SystemData.Tick,
          new CommandExecuted
          (
            myReader.Buffer.SystemData.ThreadId,
            Guid.TryParse(myReader.Buffer.MicrosoftSqlClientSqlCommandExecutedId21.OperationId,
              out var microsoftOperationId)
              ? microsoftOperationId
              : Guid.Empty,
            null
          ));
        break;
      //command data reader disposing
      case EventId.EfCoreSqlCommandDataReaderDisposingId9:
        // A read count that fails to parse becomes 0, which looks the same as a reader that
        // returned no rows.
        myClrEvents.OnCommandDataReaderDisposing.Fire(myReader.Buffer.SystemData.Tick,
          new CommandDataReaderDisposing
            (
              myReader.Buffer.SystemData.ThreadId,
              Guid.TryParse(myReader.Buffer.EfCoreSqlCommandDataReaderDisposingId9.CommandId, out var readerCommandId)
                ? readerCommandId
                : Guid.Empty,
              int.TryParse(myReader.Buffer.EfCoreSqlCommandDataReaderDisposingId9.ReadCount, out var readerCount)
                ? readerCount
                : 0
            )
          );
        break;
      case EventId.DpaSqlCommandDataReaderDisposingId32:
        myClrEvents.OnCommandDataReaderDisposing.Fire(myReader.Buffer.SystemData.Tick,
          new CommandDataReaderDisposing
            (
              myReader.Buffer.SystemData.ThreadId,
              Guid.TryParse(myReader.Buffer.DpaSqlCommandDataReaderDisposingId32.CommandId, out var dpaReaderCommandId)
                ? dpaReaderCommandId
                : Guid.Empty,
              int.TryParse(myReader.Buffer.DpaSqlCommandDataReaderDisposingId32.ReadCount, out var dpaReaderCount)
                ? dpaReaderCount
                : 0
            )
          );
        break;
      // asp netcore
      // http req after controller action
      case EventId.AspNetCoreAfterControllerActionMethodId33:
        // The module version id and metadata token together identify the action method. A token
        // that fails to parse is cast from 0, and a bad module id becomes Guid.Empty.
        myClrEvents.OnAfterControllerActionMethod.Fire(
          myReader.Buffer.SystemData.Tick,
          new AfterControllerActionMethod
          (
            myReader.Buffer.AspNetCoreAfterControllerActionMethodId33.TraceIdentifier,
            Guid.TryParse(myReader.Buffer.AspNetCoreAfterControllerActionMethodId33.ModuleVersionId,
              out var actionModuleVersionId)
              ? actionModuleVersionId
              : Guid.Empty,
            (JetBrains.Metadata.Access.MetadataToken) (int.TryParse(myReader.Buffer.AspNetCoreAfterControllerActionMethodId33.MetadataToken, out var actionMetadataToken)
              ? actionMetadataToken
              : 0)
          ));
        break;
      // http req before controller action
      case EventId.AspNetCoreBeforeControllerActionMethodId34:
        // All three ASP.NET Core before events go to the single OnAspBeforeEvent with only the
        // trace identifier. Consumers cannot tell a controller action from a handler or view
        // component at this point.
        myClrEvents.OnAspBeforeEvent.Fire(
          myReader.Buffer.SystemData.Tick,
          new AspBeforeEvent
          (
            myReader.Buffer.AspNetCoreBeforeControllerActionMethodId34.TraceIdentifier
          ));
        break;
      // http req after api handler
      case EventId.AspNetCoreAfterHandlerMethodId35:
        // Same shape as the controller-action case, but fired on its own event, so handler methods
        // stay apart from controller actions.
        myClrEvents.OnAfterHandlerMethod.Fire(
          myReader.Buffer.SystemData.Tick,
          new AfterHandlerMethod
          (
            myReader.Buffer.AspNetCoreAfterHandlerMethodId35.TraceIdentifier,
            Guid.TryParse(myReader.Buffer.AspNetCoreAfterHandlerMethodId35.ModuleVersionId,
              out var handlerModuleVersionId)
              ? handlerModuleVersionId
              : Guid.Empty,
            (JetBrains.Metadata.Access.MetadataToken) (int.TryParse(myReader.Buffer.AspNetCoreAfterHandlerMethodId35.MetadataToken, out var handlerMetadataToken)
              ? handlerMetadataToken
              : 0)
          ));
        break;
      // http req before api handler
      case EventId.AspNetCoreBeforeHandlerMethodId36:
        myClrEvents.OnAspBeforeEvent.Fire(
          myReader.Buffer.SystemData.Tick,
          new AspBeforeEvent
          (
            myReader.Buffer.AspNetCoreBeforeHandlerMethodId36.TraceIdentifier
          ));
        break;
      // http req after view component
      case EventId.AspNetCoreAfterViewComponentId37:
        // View components follow the same pattern. The module version id falls back to Guid.Empty
        // and the metadata token to 0.
        myClrEvents.OnAfterViewComponent.Fire(
          myReader.Buffer.SystemData.Tick,
          new AfterViewComponent
          (
            myReader.Buffer.AspNetCoreAfterViewComponentId37.TraceIdentifier,
            Guid.TryParse(myReader.Buffer.AspNetCoreAfterViewComponentId37.ModuleVersionId, out var viewComponentModuleVersionId)
              ? viewComponentModuleVersionId
              : Guid.Empty,
            (JetBrains.Metadata.Access.MetadataToken) (int.TryParse(myReader.Buffer.AspNetCoreAfterViewComponentId37.MetadataToken, out var viewComponentMetadataToken)
              ? viewComponentMetadataToken
              : 0)
          ));
        break;
      // http req before view component
      case EventId.AspNetCoreBeforeViewComponentId38:
        myClrEvents.OnAspBeforeEvent.Fire(
          myReader.Buffer.SystemData.Tick,
          new AspBeforeEvent
          (
            myReader.Buffer.AspNetCoreBeforeViewComponentId38.TraceIdentifier
          ));
        break;
      // These must stay listed so they do not reach the throwing default. The opened and executing
      // events among them are fired later, when their stack walk arrives. Errors, closing,
      // creation and transaction events are dropped in both switches.
      case EventId.EfCoreSqlConnectionErrorId5V1:
      case EventId.EfCoreSqlConnectionOpenedId2:
      case EventId.EfCoreSqlConnectionClosingId3V1:
      case EventId.EfCoreSqlCommandCreatedId39V1:
      case EventId.EfCoreSqlCommandExecutingId6V1:
      case EventId.EfCoreSqlCommandErrorId8V1:
      case EventId.EfCoreSqlTransactionStartedId40V1:
      case EventId.SqlClientSqlConnectionOpenedId11:
      case EventId.SqlClientSqlConnectionOpenErrorId12V1:
      case EventId.SqlClientSqlConnectionClosingId14V1:
      case EventId.SqlClientSqlConnectionCloseErrorId13V1:
      case EventId.SqlClientSqlCommandExecutingId16V1:
      case EventId.SqlClientSqlCommandErrorId18V1:
      case EventId.MicrosoftSqlClientSqlConnectionOpenedId19:
      case EventId.MicrosoftSqlClientSqlCommandExecutingId20V1:
      case EventId.MicrosoftSqlClientSqlCommandErrorId27V1:
      case EventId.MicrosoftSqlClientSqlConnectionOpeningId22V1:
      case EventId.MicrosoftSqlClientSqlConnectionOpenErrorId23V1:
      case EventId.MicrosoftSqlClientSqlConnectionClosingId25V1:
      case EventId.MicrosoftSqlClientSqlConnectionCloseErrorId24V1:
      case EventId.DpaSqlConnectionOpenedId28:
      case EventId.DpaSqlCommandExecutingId30:
        break;
      // An ID missing from both this switch and the stack-walk switch throws here.
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  /// <summary>
  /// Taken from the reader, so it always matches the section injected into the constructor.
  /// </summary>
  public JetBrains.DotTrace.DalInterface.Timeline.TimelineSectionTypes SectionType => myReader.Type;

  /// <summary>
  /// Processes first and advances second, so the reader must already sit on an event. The result of
  /// TryReadNextEvent is ignored, so callers learn of the end through TryGetCurrentEventTimestamp.
  /// Advancing also shifts the current buffer into BufferPrev, which is what the stack-walk pairing
  /// relies on.
  /// </summary>
  public void ProcessEvent()
  {
    ProcessCurrentEvent();
    myReader.TryReadNextEvent();
  }

  /// <summary>
  /// Reads first and processes second, so the event the reader holds on entry is not dispatched
  /// here. The loop stops once Offset reaches the target. If the target is at or behind the current
  /// offset, nothing is read, and the current tick is returned.
  /// </summary>
  public ulong ProcessEventsUntilOffset(ulong offset)
  {
    while (myReader.Offset < offset)
    {
      if (!myReader.TryReadNextEvent())
      {
        // When the section runs out before the target offset, a warning is logged. The tick still
        // held in the current buffer is returned, just as on normal completion.
        ourLogger.Warn($"no events. Current offset: {myReader.Offset}, requested offset {offset}");
        return myReader.Buffer.SystemData.Tick;
      }

      ProcessCurrentEvent();
    }

    // The returned tick belongs to the last event dispatched, so callers can continue timeline
    // processing from that point.
    return myReader.Buffer.SystemData.Tick;
  }
}
