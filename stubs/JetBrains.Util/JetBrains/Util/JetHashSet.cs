// Stands in for the platform's hash set: a plain hash set.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public class JetHashSet<T> : HashSet<T>
  {
    public JetHashSet()
    {
    }

    public JetHashSet(IEnumerable<T> items) : base(items)
    {
    }
  }
}
