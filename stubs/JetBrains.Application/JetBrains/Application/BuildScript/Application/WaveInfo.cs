// Stands in for the host platform's release wave: the number of the product version's year and release.
namespace JetBrains.Application.BuildScript.Application;

public sealed class WaveInfo
{
  public static WaveInfo Current { get; } = new(int.Parse(GlobalDefines.SemanticVersion.Split('.')[0]));

  private WaveInfo(int number) => Number = number;

  public int Number { get; }
}
