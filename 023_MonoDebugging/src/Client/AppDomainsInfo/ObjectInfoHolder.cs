/*
 * Caches one info object per key computed from each source object, creating it on first request
 * and guarding the shared dictionary with a recursive reader-writer lock. Each cached info gets
 * its own lifetime nested in the holder's lifetime, so removing an entry ends just that info's
 * lifetime. Subclasses supply the key mapping and the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Concurrency;

namespace Mono.Debugging.Client.AppDomainsInfo;

public abstract class ObjectInfoHolder<TKey, TObject, TObjectInfo>
  where TObjectInfo : class
{
  private readonly Lifetime myLifetime;

  #region Abstract

  protected abstract TKey GetKey([NotNull] TObject obj);

  protected abstract TObjectInfo CreateObjectInfo(Lifetime lifetime, [NotNull] TObject obj);

  #endregion

  protected Dictionary<TKey, InfoItem<TObjectInfo>> ObjectsInfo { get; }

  protected ReaderWriterLockSlim ObjectInfoLock { get; }

  protected ObjectInfoHolder(Lifetime lifetime, IEqualityComparer<TKey> equalityComparer = null)
  {
    myLifetime = lifetime;
    ObjectInfoLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    ObjectsInfo = new Dictionary<TKey, InfoItem<TObjectInfo>>(equalityComparer);

    // Entries are cleared under the write lock before the lock itself is disposed.
    lifetime.OnTermination(() =>
    {
      using (ObjectInfoLock.UsingWriteLock())
      {
        ObjectsInfo.Clear();
      }

      ObjectInfoLock?.Dispose();
    });
  }

  protected TObjectInfo GetOrCreateObjectInfo([NotNull] TObject obj)
  {
    var key = GetKey(obj);
    using (ObjectInfoLock.UsingReadLock())
    {
      if (ObjectsInfo.TryGetValue(key, out var existed))
        return existed.Value;
    }

    // The lookup repeats under the write lock because another thread may have added the key after
    // the read lock was released; without it Add would throw on the duplicate key.
    using (ObjectInfoLock.UsingWriteLock())
    {
      if (ObjectsInfo.TryGetValue(key, out var existed))
        return existed.Value;

      // This definition is a child of the holder's lifetime, so it ends when this entry is removed
      // or when the holder terminates.
      var liteLifetimeDefinition = new LifetimeDefinition(myLifetime);
      var value = CreateObjectInfo(liteLifetimeDefinition.Lifetime, obj);
      var item = new InfoItem<TObjectInfo>(liteLifetimeDefinition, value);

      ObjectsInfo.Add(key, item);
      return item.Value;
    }
  }

  [CanBeNull]
  protected TObjectInfo TryGetObjectInfo([NotNull] TObject obj)
  {
    var key = GetKey(obj);
    using (ObjectInfoLock.UsingReadLock())
    {
      if (ObjectsInfo.TryGetValue(key, out var existed))
        return existed.Value;

      return null;
    }
  }

  protected bool RemoveObjectInfo([NotNull] TObject obj)
  {
    var key = GetKey(obj);
    using (ObjectInfoLock.UsingWriteLock())
    {
      if (ObjectsInfo.TryGetValue(key, out var info))
      {
        info.Dispose();
      }

      return ObjectsInfo.Remove(key);
    }
  }

  [NotNull]
  protected IEnumerable<TObjectInfo> GetAllObjectsInfo()
  {
    using (ObjectInfoLock.UsingReadLock())
    {
      // ToArray copies the values while the read lock is held, so callers get a snapshot rather
      // than the live dictionary.
      return ObjectsInfo.Values.Select(x => x.Value)
        .ToArray();
    }
  }

  protected readonly struct InfoItem<T> : IDisposable
  {
    private readonly LifetimeDefinition myDefinition;

    public T Value { get; }

    public InfoItem(LifetimeDefinition definition, T value)
    {
      myDefinition = definition;
      Value = value;
    }

    public void Dispose()
    {
      myDefinition.Terminate();
    }
  }
}
