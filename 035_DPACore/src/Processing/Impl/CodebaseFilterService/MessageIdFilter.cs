using System;
using System.Collections.Generic;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  /// <summary>
  /// One kind of message id filter, as the record-count suppressor reads them: null when no parameter of the
  /// kind is given (it does not block suppression), else whether any of its values matches.
  /// </summary>
  internal static class MessageIdFilter
  {
    public static bool? Matches(IEnumerable<KeyValuePair<string, string>> parameters, string name, Func<string, bool> matches)
    {
      bool? result = null;
      foreach (var (key, value) in parameters)
        if (key == name)
          result = result == true || matches(value);
      return result;
    }

    public static bool CountAtMost(long metric, string value) => int.TryParse(value, out var count) && metric <= count;
  }
}
