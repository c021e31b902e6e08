/*
 * Pairs an executable path with an optional process id; the one-argument constructor leaves the id
 * null, so ToString prints " (path)".
 */
namespace DPA.Core.Session
{
  public class ProcessInfo
  {
    public int? ProcessId { get; }
    public string ExePath { get; }

    public ProcessInfo(string exePath)
    {
      ExePath = exePath;
      ProcessId = null;
    }
    
    public ProcessInfo(string exePath, int? processId)
    {
      ExePath = exePath;
      ProcessId = processId;
    }

    public override string ToString()
    {
      return $"{ProcessId} ({ExePath})";
    }
  }
}
