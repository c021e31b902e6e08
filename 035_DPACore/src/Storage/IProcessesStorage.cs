/*
 * Records launched process names as StringIds; the bool from TryAddProcessName reports whether a
 * name was added.
 */
using System.Collections.Generic;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage
{
  public interface IProcessesStorage
  {
    bool TryAddProcessName(StringId processName);
    IReadOnlyList<StringId> GetLaunchedProcesses();
  }
}
