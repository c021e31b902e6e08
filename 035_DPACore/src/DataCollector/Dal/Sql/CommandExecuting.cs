/*
 * Value record for a command about to run; its factory normalizes the line endings in the command
 * text.
 */
using System;
using DPA.Core.DataCollector.Dal.Sql;

namespace DPA.Core.DataCollector.Dal.Sql;

public readonly record struct CommandExecuting(SqlProviderType SqlProviderType, uint ThreadId, Guid CommandId,
                                               string        CommandText) {
  /// <summary>
  /// Only CR-LF pairs become LF, so a lone CR stays; a null commandText throws here, while the
  /// primary constructor keeps text unchanged.
  /// </summary>
  public static CommandExecuting CreateInstance(SqlProviderType sqlProviderType, uint threadId, Guid commandId,
                                                string          commandText)
    => new(sqlProviderType, threadId, commandId, commandText.Replace("\r\n", "\n"));
}
