// Stands in for the profiler libraries' value with a unit, printed for people.
using System;
using System.Globalization;

namespace JetBrains.Common.Util.Units
{
  public readonly struct UnitValue<TUnit> where TUnit : struct, Enum
  {
    public readonly double Value;
    public readonly TUnit Unit;

    public UnitValue(double value, TUnit unit)
    {
      Value = value;
      Unit = unit;
    }

    public override string ToString() => Value.ToString("0.##", CultureInfo.InvariantCulture) + " " + Unit.ToString().ToLowerInvariant();

    /// <summary>A time in the largest unit that keeps it at 1 or more, e.g. 90000 ms as "1.5 minute"; other units as they are.</summary>
    public string ToMajorPart()
    {
      if (Unit is not TimeUnits unit)
        return ToString();
      var ms = Value * unit switch { TimeUnits.Second => 1e3, TimeUnits.Minute => 6e4, TimeUnits.Hour => 3.6e6, _ => 1 };
      var major = ms >= 3.6e6 ? TimeUnits.Hour : ms >= 6e4 ? TimeUnits.Minute : ms >= 1e3 ? TimeUnits.Second : TimeUnits.Millisecond;
      var divisor = major switch { TimeUnits.Second => 1e3, TimeUnits.Minute => 6e4, TimeUnits.Hour => 3.6e6, _ => 1 };
      return new UnitValue<TimeUnits>(ms / divisor, major).ToString();
    }
  }
}
