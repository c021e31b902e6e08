/*
 * Caches command-executing events by command Guid. Add takes an event and returns one of the same
 * type, and TryGet looks an event up by id using the Try pattern.
 */
using System;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;

namespace DPA.Core.Session.Impl
{
  public interface IExecutingCommandCache
  {
    EventWithTimestamp<EventWithCallstack<CommandExecuting>> Add(EventWithTimestamp<EventWithCallstack<CommandExecuting>> commandExecuting);
    bool TryGet(Guid commandId, out EventWithTimestamp<EventWithCallstack<CommandExecuting>> commandExecuting);
  }
}
