// Stands in for the platform's frugal local list: a small list held by value, enumerated in the order of adding.
using System.Collections.Generic;

namespace JetBrains.Util.dataStructures
{
  public struct FrugalLocalList<T>
  {
    private List<T> myItems;

    public static FrugalLocalList<T> Of(T item)
    {
      var list = new FrugalLocalList<T>();
      list.Add(item);
      return list;
    }

    public void Add(T item) => (myItems ??= new List<T>()).Add(item);

    public List<T>.Enumerator GetEnumerator() => (myItems ?? new List<T>()).GetEnumerator();
  }
}
