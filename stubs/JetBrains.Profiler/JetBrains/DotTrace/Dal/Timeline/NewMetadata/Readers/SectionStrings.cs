// Stands in for the profiler's string encoding in sections: UTF-16, null-terminated.
using System;
using System.Text;
using JetBrains.Common.MemoryMappedStorage;

namespace JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers
{
  internal static class SectionStrings
  {
    public static bool TryRead(IMemoryMappedSectionData data, ref long position, out string value)
    {
      var text = new StringBuilder();
      Span<byte> c = stackalloc byte[2];
      for (var at = position; data.TryRead(at, c); at += 2)
      {
        var ch = (char) (c[0] | c[1] << 8);
        if (ch == '\0')
        {
          position = at + 2;
          value = text.ToString();
          return true;
        }
        text.Append(ch);
      }
      value = null;
      return false;
    }
  }
}
