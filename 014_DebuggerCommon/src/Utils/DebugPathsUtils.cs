using System;
using System.Collections.Generic;
using Debugger.Common.PathResolution;
using JetBrains.Util;

namespace Debugger.Common.Utils
{
  /// <summary>
  /// Compares paths by their folder and file names from the end, whichever separator ('/' or '\') they use.
  /// </summary>
  public static class DebugPathsUtils
  {
    /// <summary>The test a symbol document's url passes to be the user's path (their names match from the end).</summary>
    public static Func<Debugger.Common.PathResolution.ISymbolUrl, bool> GetPathSymbolManager(Debugger.Common.PathResolution.IUserDebugPath path) => path.Match;

    private static readonly char[] ourSeparators = { '/', '\\' };

    /// <summary>
    /// The candidate that shares the most trailing names with the path; the first such on a tie, null for no candidates.
    /// </summary>
    public static string GetNearestPath(string path, IEnumerable<string> candidates)
    {
      string nearest = null;
      var best = -1;
      foreach (var candidate in candidates)
      {
        var common = CommonTailLength(Split(path), Split(candidate));
        if (common <= best) continue;
        best = common;
        nearest = candidate;
      }
      return nearest;
    }

    /// <summary>
    /// The item whose path shares the most trailing names with the given path; the first such on a tie, default for no items.
    /// </summary>
    public static T GetNearest<T>(FileSystemPath path, IEnumerable<T> items, Func<T, FileSystemPath> getPath)
    {
      var nearest = default(T);
      var best = -1;
      foreach (var item in items)
      {
        var common = CommonTailLength(Split(path.FullPath), Split(getPath(item).FullPath));
        if (common <= best) continue;
        best = common;
        nearest = item;
      }
      return nearest;
    }

    /// <summary>
    /// Cuts the trailing names the two paths share and gives what is left of each: the symbol-side prefix and
    /// the user-side prefix that replaces it.
    /// </summary>
    public static (FileSystemPath symbolPrefix, FileSystemPath userPrefix) GetPrefixMapping(string symbolPath, string userPath)
    {
      var common = CommonTailLength(Split(symbolPath), Split(userPath));
      return (FileSystemPath.TryParse(CutTail(symbolPath, common)), FileSystemPath.TryParse(CutTail(userPath, common)));
    }

    private static string[] Split(string path) => path.Split(ourSeparators, StringSplitOptions.RemoveEmptyEntries);

    private static int CommonTailLength(string[] left, string[] right)
    {
      var count = 0;
      while (count < left.Length && count < right.Length &&
             string.Equals(left[left.Length - 1 - count], right[right.Length - 1 - count], StringComparison.OrdinalIgnoreCase))
        count++;
      return count;
    }

    private static string CutTail(string path, int names)
    {
      var end = path.TrimEnd(ourSeparators).Length;
      for (var i = 0; i < names && end > 0; i++)
        end = path.LastIndexOfAny(ourSeparators, end - 1) is var sep and >= 0 ? sep : 0;
      return path.Substring(0, end);
    }

    /// <summary>The user's file a symbol URL names: a file URI's local path, else the URL itself as a path.</summary>
    public static IUserDebugPath ResolveUserPathOrConvertUrl(this ISymbolUrl url) =>
      new UserDebugPath(Uri.TryCreate(url.OriginUrl, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : url.OriginUrl);

    public static bool Exists(this IUserDebugPath path) => System.IO.File.Exists(path.Path);

    /// <summary>Whether the file the symbol URL names is on this machine.</summary>
    public static bool Exists(this ISymbolUrl url) => url.ResolveUserPathOrConvertUrl().Exists();
  }
}
