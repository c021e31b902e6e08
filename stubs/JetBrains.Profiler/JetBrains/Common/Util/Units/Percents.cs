// Stands in for the profiler libraries' share in percent.
namespace JetBrains.Common.Util.Units;

public readonly record struct Percents(double Value)
{
  public override string ToString() => Value.ToString("0.00");
}
