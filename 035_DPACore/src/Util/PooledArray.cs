/*
 * Hands out arrays of one element type from per-size object pools kept in one static dictionary;
 * callers pass arrays back through Return so they can be reused.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Collections;

namespace DPA.Core.Util
{
  public static class PooledArray<T>
  {   
    private const int MaxCollectionSize = 512;
    
    [MustUseReturnValue]
    public static T[] GetInstance(int length)
    {
      if (length < 0)
        throw new ArgumentOutOfRangeException(nameof(length));
      
      // Zero length returns the shared empty array, and lengths over 512 get a fresh unpooled
      // array; Return ignores both kinds.
      if (length == 0)
        return EmptyArray<T>.Instance;
      
      if (length > MaxCollectionSize)
        return new T[length];
      
      // The requested length is rounded up to a pool size, so the array can be longer than asked
      // for. For example, 100 becomes 99, then 127, then 128.
      length = HighestPowerOf2(length - 1);
      
      if (!ourGlobalPool.TryGetValue(length, out var pool))
      {
        var closuredLength = length;
        
        pool = new ObjectPool<T[]>(() => new T[closuredLength]);
        ourGlobalPool.Add(length, pool);
      }
      
      return pool.GetObject();
    }
    
    public static void Return(T[] array)
    {
      if (array.Length == 0)
        return;
      
      if (array.Length > MaxCollectionSize)
        return;
      
      // Looks up the pool by the array's own length, so the length must be one GetInstance has
      // already created a pool for; otherwise the dictionary indexer throws.
      ourGlobalPool[array.Length].ReturnObject(array);
    }
    
    private static int HighestPowerOf2(int x)
    {
      x |= x >> 1;
      x |= x >> 2;
      x |= x >> 4;
      return x + 1;
    }
    
    private static readonly Dictionary<int, ObjectPool<T[]>> ourGlobalPool = new Dictionary<int, ObjectPool<T[]>>();
  }
}
