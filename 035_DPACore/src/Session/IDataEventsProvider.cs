/*
 * Exposes the subset of data events that downstream consumers use: allocations, SQL commands and
 * connections, ASP events and debugger events, plus streaming-finished and session-started
 * signals. Several members are plain ISignal even where IClrEvents has a timestamped version.
 */
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.Sql;
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace DPA.Core.Session
{
  public interface IDataEventsProvider
  {
    /// <summary>
    /// A plain signal here, while the matching IClrEvents member is timestamped.
    /// </summary>
    ISignal<EventWithCallstack<AllocationTick>> OnAllocationTick { get; }

    /// <summary>
    /// Only the two command signals and the ASP signals keep their timestamps in this interface.
    /// </summary>
    ISignalWithTimestamp<EventWithCallstack<CommandExecuting>> OnCommandExecuting { get; }
    ISignalWithTimestamp<CommandExecuted> OnCommandExecuted { get; }
    ISignal<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; }
    ISignal<EventWithCallstack<ConnectionOpened>> OnConnectionOpened { get; }
    ISignal<ConnectionClosed> OnConnectionClosed { get; }

    ISignalWithTimestamp<AspBeforeEvent> OnAspBeforeEvent { get; }
    ISignalWithTimestamp<AfterControllerActionMethod> OnAfterControllerActionMethod { get; }
    ISignalWithTimestamp<AfterHandlerMethod> OnAfterHandlerMethod { get; }
    ISignalWithTimestamp<AfterViewComponent> OnAfterViewComponent { get; }

    ISignal<DebuggerBreak> OnDebuggerBreak { get; }
    ISignal<DebuggerContinue> OnDebuggerContinue { get; }

    /// <summary>
    /// Unit carries no data, so the signal only says that streaming finished.
    /// </summary>
    ISignal<Unit> StreamingFinished { get; }
    ISignal<SessionStarted> SessionStarted { get; }
  }
}
