/*
 * Value record of the thread and connection ID for a closed connection.
 */
using System;

namespace DPA.Core.DataCollector.Dal.Sql;

public readonly record struct ConnectionClosed(uint ThreadId, Guid ConnectionId);
