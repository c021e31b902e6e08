// Stands in for the platform's object pool: hands out returned objects again before it creates new ones.
using System;
using System.Collections.Generic;

namespace JetBrains.Util.Collections
{
  public class ObjectPool<T>
  {
    private readonly Func<T> myFactory;
    private readonly Stack<T> myFree = new Stack<T>();

    public ObjectPool(Func<T> factory)
    {
      myFactory = factory;
    }

    public T GetObject()
    {
      lock (myFree)
        if (myFree.Count > 0) return myFree.Pop();
      return myFactory();
    }

    public void ReturnObject(T item)
    {
      lock (myFree) myFree.Push(item);
    }
  }
}
