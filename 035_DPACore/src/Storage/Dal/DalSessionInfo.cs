using System;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored session: the ids of its process's name and path, and its start time (UTC).
  /// </summary>
  public readonly record struct DalSessionInfo(StringId ProcessName, StringId ProcessPath, DateTime StartTimestamp);
}
