/*
 * Formats durations, counts and sizes for display, with group separators from the current culture
 * and an optional unit word after the number.
 */
using System;
using DPA.Core.Resources;

namespace DPA.Core.Util
{
  public static class UnitPresenter
  {
    public static string Duration(TimeSpan duration, bool withUnits = true)
    { 
      // The duration is first floored to whole milliseconds, so 1234.7 ms gives 1,234 with the
      // millisecond label in a culture that uses comma separators.
      return !withUnits ? SizeConverter.ToMsFloor(duration).ToString("N0") 
        : $"{SizeConverter.ToMsFloor(duration):N0} {Strings.MillisecondsShort}";
    }
    
    public static string Records(long recordsCount, bool withUnits = true)
    {
      // The unit word comes from Strings.Choice, given the plural resource and the count.
      return !withUnits ? recordsCount.ToString("N0") : 
        $"{recordsCount:N0} {Strings.Choice(Strings.Record_Plural, recordsCount)}";
    }
    
    public static string Commands(long commandCount, bool withUnits = true)
    {
      return !withUnits ? commandCount.ToString("N0") : 
        $"{commandCount:N0} {Strings.Choice(Strings.Command_Plural, commandCount)}";
    }
    
    public static string Times(long times, bool withUnits = true)
    {
      return !withUnits ? times.ToString("N0") : $"{times:N0} {Strings.Choice(Strings.Time_Plural, times)}";
    }
    
    public static string Connections(long connectionCount, bool withUnits = true)
    {
      return !withUnits ? connectionCount.ToString("N0") : 
        $"{connectionCount:N0} {Strings.Choice(Strings.Connection_Plural, connectionCount)}";
    }
    
    public static string Issues(long issuesCount, bool withUnits = true)
    {
      // Unlike the other counts, the with-units text is only what Strings.Choice returns; the
      // count is not put in front of it here.
      return !withUnits ? issuesCount.ToString("N0") : 
        Strings.Choice(Strings.Issue_Plural, issuesCount);
    }
    
    public static string Megabytes(long allocationAmount)
    {
      // Delegates to ConvertToMB, so values under 1024 come out in bytes.
      return SizeConverter.ConvertToMB(allocationAmount);
    }
    
    public static string Bytes(long allocationAmount)
    {
      return $"{allocationAmount:N0} {Strings.BytesShort}";
    }
  }
}
