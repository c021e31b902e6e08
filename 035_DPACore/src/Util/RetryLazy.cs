/*
 * Computes a value on first read and caches it only once the factory returns non-null. A null
 * result is returned as is, and the factory runs again on the next read. A lock serializes reads,
 * so the factory never runs twice at once.
 */
using System;

namespace DPA.Core.Util
{
  public class RetryLazy<T>
  {
    public RetryLazy(Func<T> factory)
    {
      myFactory = factory;
    }
    
    public T Value
    {
      get
      {
        lock (myLockObject)
        {
          if (myCachedValue == null)
          {
            myCachedValue = myFactory();

            // Dropping the factory after a success lets it be collected.
            if (myCachedValue != null)
              myFactory = null;
          }
          
          return myCachedValue;
        }
      }
    }
    
    private readonly object myLockObject = new object();
    
    private T myCachedValue;
    
    private Func<T> myFactory;
  }
}
