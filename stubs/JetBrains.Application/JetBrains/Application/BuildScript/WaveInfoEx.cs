// Stands in for the host platform's versions derived from its release wave.
using System;

namespace JetBrains.Application.BuildScript;

public static class WaveInfoEx
{
  /// <summary>A subplatform's version unless it sets its own: the wave as the major version.</summary>
  public static Version GetDefaultSubplatformVersion(WaveInfo wave) => new(wave.Number, 0, 0);
}
