/*
 * Converts between byte counts, durations and short display text using localized unit labels from
 * Strings. It also parses text made of a number followed by one of those labels back into bytes or
 * a TimeSpan.
 */
using System;
using System.Text.RegularExpressions;
using DPA.Core.Resources;
using JetBrains.Annotations;

namespace DPA.Core.Util
{
  public static class SizeConverter
  {
    private const long BytesInKilobyte = 1024L;
    private const long BytesInMegabyte = BytesInKilobyte * 1024L;
    private const long BytesInGigabyte = BytesInMegabyte * 1024L;
    private const long BytesInTerabyte = BytesInGigabyte * 1024L;
    
    [NotNull]
    public static string ConvertToMB(this long value)
    {
      // Values under 1024 are shown in bytes. Larger values are divided by 1,048,576 and shown
      // with one decimal, so 5,242,880 becomes 5.0 with the megabyte label.
      if (value < BytesInKilobyte)
      {
        return $"{value} {Strings.BytesShort}";
      }
      
      return $"{value/(double)BytesInMegabyte:N1} {Strings.MegaBytesShort}";
    }

    public static long? TryParseBytes(string input)
    {
      // The whole input must be digits, optional whitespace and one unit label; the captured unit
      // is then compared with each label in turn.
      var regex = new Regex($"^(\\d+)\\s*({Strings.BytesShort}|{Strings.KiloBytesShort}|{Strings.MegaBytesShort}|{Strings.GigaBytesShort}|{Strings.TeraBytesShort})$");
      var m = regex.Match(input);
      if (m.Groups.Count != 3)
        return null;
      
      // A run of digits too long for a long fails to parse and gives null.
      if (!long.TryParse(m.Groups[1].Value, out var value))
        return null;
      
      if (m.Groups[2].Value == Strings.BytesShort)
        return value;
      
      if (m.Groups[2].Value == Strings.KiloBytesShort)
        return value * BytesInKilobyte;
      
      // For example, 3 with the megabyte label gives 3 × 1,048,576 = 3,145,728.
      if (m.Groups[2].Value == Strings.MegaBytesShort)
        return value * BytesInMegabyte;
      
      if (m.Groups[2].Value == Strings.GigaBytesShort)
        return value * BytesInGigabyte;
      
      if (m.Groups[2].Value == Strings.TeraBytesShort)
        return value * BytesInTerabyte;

      return null;
    }
    
    public static TimeSpan? TryParseTime(string input)
    {
      var regex = new Regex($"^(\\d+)\\s*({Strings.MillisecondsShort}|{Strings.SecondsShort}|{Strings.MinutesShort})$");
      var m = regex.Match(input);
      if (m.Groups.Count != 3)
        return null;
      
      if (!long.TryParse(m.Groups[1].Value, out var value))
        return null;
      
      if (m.Groups[2].Value == Strings.MillisecondsShort)
        return TimeSpan.FromMilliseconds(value);
      
      // For example, 90 with the seconds label gives one minute thirty seconds.
      if (m.Groups[2].Value == Strings.SecondsShort)
        return TimeSpan.FromSeconds(value);
      
      if (m.Groups[2].Value == Strings.MinutesShort)
        return TimeSpan.FromMinutes(value);

      return null;
    }

    public static int ToMsCeiling(this TimeSpan duration)
    {
      // For a duration of 1.2 ms this gives 2, while ToMsFloor gives 1.
      return (int)Math.Ceiling(duration.TotalMilliseconds);
    }

    public static int ToMsFloor(this TimeSpan duration)
    {
      return (int)Math.Floor(duration.TotalMilliseconds);
    }

    public static string ToShortTime(TimeSpan duration)
    {
      // Both tests are strict. Exactly one minute shows as 60.0 seconds and exactly one second as
      // 1000 ms, while 90 seconds shows as 1.5 minutes.
      if (duration.TotalMinutes > 1)
      {
        return $"{duration.TotalMinutes:N1} {Strings.MinutesShort}";
      }
      
      if (duration.TotalSeconds > 1)
      {
        return $"{duration.TotalSeconds:N1} {Strings.SecondsShort}";
      }

      return $"{ToMsFloor(duration)} {Strings.MillisecondsShort}";
    }

    public static int BytesToMBCeiling(this long bytes)
    {
      // 1,572,864 bytes is 1.5 MB, so this gives 2 and BytesToMBFloor gives 1.
      return (int)Math.Ceiling(bytes / 1024d / 1024d);
    }
    
    public static int BytesToMBFloor(this long bytes)
    {
      return (int)Math.Floor(bytes / 1024d / 1024d);
    }
    
    public static long MBToBytes(this int megabytes)
    {
      // The int is promoted to long before multiplying, so 4096 gives 4,294,967,296 with no int
      // overflow.
      return megabytes * BytesInMegabyte;
    }
  }
}
