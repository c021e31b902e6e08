/*
 * Keeps the latest "command executing" event per command id, with a timestamp and call stack, so
 * later events can look up the command by its Guid. Command texts are interned so equal SQL
 * strings share one instance.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Sql;
namespace DPA.Core.Session.Impl.Inspections.Sql
{
  [UsedImplicitly]
  public class ExecutingCommandCache : IExecutingCommandCache
  {
    private readonly Dictionary<Guid, EventWithTimestamp<EventWithCallstack<CommandExecuting>>> myCommandsMap = new Dictionary<Guid, EventWithTimestamp<EventWithCallstack<CommandExecuting>>>();
    private readonly JetHashSet<string> myCommandTexts = new JetHashSet<string>();
    /// <summary>
    /// Builds a copy of the event with nested with-expressions, replacing only CommandText with its
    /// interned form. The copy is stored under CommandId, overwriting any earlier entry with that
    /// id, and returned so callers hold the interned text.
    /// </summary>
    public EventWithTimestamp<EventWithCallstack<CommandExecuting>> Add(EventWithTimestamp<EventWithCallstack<CommandExecuting>> commandExecuting)
    {
      var withTimestamp = commandExecuting with { Event = commandExecuting.Event with { Event = commandExecuting.Event.Event with{ CommandText = myCommandTexts.Intern(commandExecuting.Event.Event.CommandText) } } };
      myCommandsMap[commandExecuting.Event.Event.CommandId] = withTimestamp;
      return withTimestamp;
    }
    public bool TryGet(Guid commandId, out EventWithTimestamp<EventWithCallstack<CommandExecuting>> commandExecuting)
    {
      // Returns false when no command with this id has been added.
      return myCommandsMap.TryGetValue(commandId, out commandExecuting);
    }
  }
}
