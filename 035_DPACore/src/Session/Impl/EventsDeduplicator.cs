/*
 * Filters repeated SQL command and connection reports on a single thread. For each thread id it
 * remembers the last provider type and text seen. A report is dropped only when that thread's
 * previous entry came from a different provider but has identical text. A command check always
 * clears that thread's connection entry, and a connection check always clears its command entry.
 * Reset clears both.
 */
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal.Sql;

namespace DPA.Core.Session.Impl
{
  public class EventsDeduplicator
  {
    public bool CheckDuplicateCommand(uint threadId, 
      SqlProviderType sqlProviderType,
      string commandText)
    {
      // Example for thread 7: "SELECT 1" from provider A is kept and stored. The same text from
      // provider B is dropped and the entry removed, so a third report is kept again. The same
      // provider twice is never dropped.
      bool shouldDrop = myExecutingCommands.TryGetValue(threadId, out var info)
        && info.Item1 != sqlProviderType
        && info.Item2 == commandText;
      if(!shouldDrop)
      {
        myExecutingCommands[threadId] = (sqlProviderType, commandText);
      }
      else
      {
        myExecutingCommands.Remove(threadId);
      }
      myOpenedConnections.Remove(threadId);
      return !shouldDrop;
    }

    public bool CheckDuplicateConnection(uint threadId, 
      SqlProviderType sqlProviderType,
      string connectionString)
    {
      bool shouldDrop = myOpenedConnections.TryGetValue(threadId, out var info)
        && info.Item1 != sqlProviderType
        && info.Item2 == connectionString;
      if(!shouldDrop)
      {
        myOpenedConnections[threadId] = (sqlProviderType, connectionString);
      }
      else
      {
        myOpenedConnections.Remove(threadId);
      }
      myExecutingCommands.Remove(threadId);
      return !shouldDrop;
    }

    public void Reset(uint threadId)
    {
      myExecutingCommands.Remove(threadId);
      myOpenedConnections.Remove(threadId);
    }
    
    private readonly Dictionary<uint /* ThreadId */, (SqlProviderType, string)> myExecutingCommands = 
      new Dictionary<uint, (SqlProviderType, string)>();
    private readonly Dictionary<uint /* ThreadId */, (SqlProviderType, string)> myOpenedConnections = 
      new Dictionary<uint, (SqlProviderType, string)>();
  }
}
