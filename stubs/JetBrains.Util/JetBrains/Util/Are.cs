// Stands in for the host platform's check that several values are all present.
namespace JetBrains.Util;

public static class Are
{
  public static bool AllNotNull(params object?[] values)
  {
    foreach (var value in values)
      if (value == null)
        return false;
    return true;
  }
}
