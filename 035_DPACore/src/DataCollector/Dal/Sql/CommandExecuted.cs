/*
 * Value record of a thread and command ID, with a duration that may be null.
 */
using System;

namespace DPA.Core.DataCollector.Dal.Sql;

public readonly record struct CommandExecuted(uint ThreadId, Guid CommandId, TimeSpan? Duration);
