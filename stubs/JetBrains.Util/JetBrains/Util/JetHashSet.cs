// Stands in for the platform's hash set: a plain hash set that can also intern its values.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public class JetHashSet<T> : HashSet<T>
  {
    public static readonly JetHashSet<T> Empty = new JetHashSet<T>();

    public JetHashSet()
    {
    }

    public JetHashSet(IEnumerable<T> items) : base(items)
    {
    }

    /// <summary>
    /// Gives the set's element equal to the item, adding the item when there is none, so equal
    /// values share one instance.
    /// </summary>
    public T Intern(T item)
    {
      if (TryGetValue(item, out var existing)) return existing;
      Add(item);
      return item;
    }
  }
}
