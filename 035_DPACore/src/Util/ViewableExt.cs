/*
 * Extension helpers over reactive properties and sources. Each one subscribes to the source for
 * the given lifetime and feeds a new or existing target: mapping values, tracing them, moving
 * updates onto a queue, filtering dictionary entries or reacting to true flags.
 */
using System;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Util
{
  public static class ViewableExt
  {
    public static IProperty<T> ToProperty<T>(this IReadonlyProperty<T> source, Lifetime lifetime, string name)
    {
      var prop = new Property<T>(name);
      // The new Property receives every value the source publishes while the lifetime lives.
      source.Advise(lifetime, value => prop.SetValue(value));
      return prop;
    }
    
    public static IReadonlyProperty<TOut> Select<TIn, TOut>(this ISource<TIn> source, Lifetime lifetime, Func<TIn, TOut> transform)
    {
      var prop = new ViewableProperty<TOut>();
      source.Advise(lifetime, value => prop.Value = transform(value));
      return prop;
    }
    
    public static IReadonlyProperty<TOut> SelectNotNull<TIn, TOut>(this ISource<TIn> source, Lifetime lifetime, Func<TIn, TOut> transform) where TIn : class
    {
      var prop = new ViewableProperty<TOut>();
      // This differs from Select only in subscribing with AdviseNotNull.
      source.AdviseNotNull(lifetime, value => prop.Value = transform(value));
      return prop;
    }
    
    public static IReadonlyProperty<T> TraceUpdates<T>(this IReadonlyProperty<T> source, ILogger logger, string providerName, Lifetime lifetime, Func<T, string> itemToText = null)
    {
      if (!logger.IsTraceEnabled()) return source;
      // Uses the same text rules as the data-provider TraceUpdates. The source itself is returned,
      // and the logging subscription is bound to the lifetime.
      source.Advise(lifetime, update => logger.Trace("{0} updated to: {1}", providerName, update != null ? itemToText?.Invoke(update) ?? update.ToString() : "<null>"));
      return source;
    }
    
    public static IReadonlyProperty<T> SwitchToMainThread<T>(this IReadonlyProperty<T> source, Lifetime lifetime, IShellLocks locks)
    {
      var prop = new ViewableProperty<T>();
      // Each value is queued through locks.Queue under the same lifetime, so the output changes
      // when the queued action runs, not during the source notification.
      source.Advise(lifetime, value => locks.Queue(lifetime, "SwitchToMainThread", () => prop.Value = value));
      return prop;
    }

    /// <summary>
    /// Keeps in the target the source entries the predicate passes: entries are checked as they come and go,
    /// and all again when the predicate changes; none pass while it is null.
    /// </summary>
    public static void FlowIntoFiltered<TKey, TValue>(this IDictionaryEvents<TKey, TValue> source, Lifetime lifetime,
      IDictionaryEvents<TKey, TValue> target, IProperty<Func<TValue, bool>> predicate, ILogger logger)
    {
      void Update(TKey key)
      {
        // Reads the predicate on each call, so a key is judged by whatever filter is set at that
        // moment.
        var filter = predicate.Value;
        bool passes;
        try
        {
          // A key already removed from the source fails TryGetValue and so is dropped from the
          // target.
          passes = filter != null && source.TryGetValue(key, out var value) && filter(value);
        }
        catch (Exception e)
        {
          // A filter that throws is logged and counts as a fail, so the key leaves the target and
          // the exception does not escape the event.
          logger.Error(e);
          passes = false;
        }
        // Writes only when the target lacks the key or holds a value that is not Equals to the
        // source's, so rechecks raise no change for unchanged entries.
        if (!passes)
          target.Remove(key);
        else if (!target.TryGetValue(key, out var present) || !Equals(present, source[key]))
          target[key] = source[key];
      }

      source.AddRemove.Advise(lifetime, change => Update(change.Value.Key));
      predicate.Change.Advise(lifetime, _ =>
      {
        // Only keys still in the source are rechecked.
        foreach (var key in source.Keys)
          Update(key);
      });
    }

    public static void Advise_RaisingFront(this ISource<bool> source, Lifetime lifetime, Action handler)
    {
      // Every true value calls the handler; false values are ignored.
      source.Advise(lifetime, flag => { if (flag) handler(); });
    }
  }
}
