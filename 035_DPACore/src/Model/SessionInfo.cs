using System;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
  /// <summary>
  /// A session of the analysis: the process's name and path and when it started.
  /// </summary>
  public class SessionInfo
  {
    public SessionInfo(SessionId id, string name, string path, DateTime startTimestampUtc)
    {
      Id = id;
      Name = name;
      Path = path;
      StartTimestampUtc = startTimestampUtc;
    }

    /// <summary>
    /// A session not yet stored, named after the process's file.
    /// </summary>
    public SessionInfo(string path, DateTime startTimestampUtc)
      : this(SessionId.Empty, System.IO.Path.GetFileNameWithoutExtension(path), path, startTimestampUtc)
    {
    }

    public SessionId Id { get; }
    public string Name { get; }
    public string Path { get; }
    public DateTime StartTimestampUtc { get; }
    public DateTime StartTimestampLocal => StartTimestampUtc.ToLocalTime();

    public override string ToString() => $"{Name} ({Id}) {StartTimestampUtc:u}";
  }
}
