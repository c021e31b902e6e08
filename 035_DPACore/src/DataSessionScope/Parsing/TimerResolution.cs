using System;

namespace DPA.Core.DataSessionScope.Parsing
{
  /// <summary>
  /// The session timer's ticks per second, as the session start event reports it; turns tick spans into time.
  /// </summary>
  public readonly struct TimerResolution
  {
    public TimerResolution(ulong resolution)
    {
      Resolution = resolution;
    }

    public ulong Resolution { get; }

    public TimeSpan ToTimeSpan(ulong ticks) => TimeSpan.FromSeconds((double) ticks / Resolution);
  }
}
