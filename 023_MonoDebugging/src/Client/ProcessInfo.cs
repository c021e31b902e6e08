/*
 * Holds an optional process id and a name. Is64BitProcess is static and reports the bitness of the
 * current process, not of the process described.
 */
using System;

namespace Mono.Debugging.Client
{
  public class ProcessInfo
  {
    public ProcessInfo(long? id, string name)
    {
      Id = id;
      Name = name;
    }

    public long? Id { get; }
    public string Name { get; }

    public static bool Is64BitProcess => Environment.Is64BitProcess;
  }
}
