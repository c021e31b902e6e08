// Stands in for the profiler libraries' formatting of a point in time for people.
using System;
using System.Globalization;

namespace JetBrains.Common.Util.Units;

public static class HumanReadableTimePresenter
{
  // The date in the user's time zone and culture, with the time of day when asked for.
  public static string ConvertUtcToHumanReadableDateAndTime(DateTime time, bool withTime)
  {
    var local = time == DateTime.MinValue ? time : time.ToLocalTime();
    return local.ToString(withTime ? "g" : "d", CultureInfo.CurrentCulture);
  }
}
