// Stands in for the host platform's release wave as the build steps see it: the same number as JetBrains.Application.BuildScript.Application.WaveInfo.
namespace JetBrains.Application.BuildScript;

public sealed record WaveInfo(int Number)
{
  public static WaveInfo Current { get; } = new(Application.WaveInfo.Current.Number);
}
