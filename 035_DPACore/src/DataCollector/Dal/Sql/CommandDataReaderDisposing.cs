/*
 * Value record holding the thread, the command ID and a read count for a disposed data reader.
 */
using System;

namespace DPA.Core.DataCollector.Dal.Sql;

public readonly record struct CommandDataReaderDisposing(uint ThreadId, Guid CommandId, long ReadCount);
