// Stand-in for the platform's stack helpers: the top item, or null on an empty stack.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class StackEx
  {
    public static T TryPeek<T>(this Stack<T> stack) where T : class => stack.Count > 0 ? stack.Peek() : null;
  }
}
