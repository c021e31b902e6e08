/*
 * Small helpers over untyped sequences and optional values: fetching the last element, a cast that
 * yields an optional instead of null, and callbacks that run only when an optional holds a value.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using JetBrains.Common.Util;

namespace JetBrains.AvaloniaExternal.Host.Extensions
{
  public static class ObjectExtensions
  {
    /// <summary>
    /// Reads the last slot directly for IList sources and otherwise walks the whole sequence; an
    /// empty sequence gives null, and so does one whose last element is null.
    /// </summary>
    [CanBeNull]
    public static object Last(this IEnumerable source)
    {
      if (source == null) throw new ArgumentNullException(nameof(source));
      object result = null;
      if (source is IList list)
      {
        if (list.Count != 0)
        {
          result = list[list.Count - 1];
        }
      }
      else
      {
        foreach (var item in source)
        {
          result = item;
        }
      }
      return result;
    }
    
    /// <summary>
    /// A null input and an input of another type both give Nothing.
    /// </summary>
    public static Maybe<T> As<T>(this object obj) where T: class
    {
      var value = obj as T;
      if (value == null)
      {
        return Maybe<T>.Nothing;
      }
      return new Maybe<T>(value);
    }
    
    public static void WhenHasValueThen<T>(this Maybe<T> maybe, Action<T> whenHasValueAction)
    {
      if (whenHasValueAction == null) throw new ArgumentNullException(nameof(whenHasValueAction));
      if (maybe.HasValue)
      {
        whenHasValueAction(maybe.Value);
      }
    }
    
    /// <summary>
    /// Unlike the overload above, this one also skips the action when a value is present but null.
    /// </summary>
    public static void WhenHasValueThen<T>(this JetBrains.Core.Maybe<T> maybe, Action<T> whenHasValueAction)
    {
      if (whenHasValueAction == null) throw new ArgumentNullException(nameof(whenHasValueAction));
      if (maybe.HasValue && maybe.Value != null)
      {
        whenHasValueAction(maybe.Value);
      }
    }
    
    /// <summary>
    /// The function runs only when a value exists and its result is returned as Maybe&lt;V&gt;;
    /// otherwise Nothing is returned.
    /// </summary>
    public static Maybe<V> WhenHasValueThen<T,V>(this Maybe<T> maybe, Func<T,V> whenHasValueFunc)
    {
      if (whenHasValueFunc == null) throw new ArgumentNullException(nameof(whenHasValueFunc));
      if (!maybe.HasValue)
      {
        return Maybe<V>.Nothing;
      }
      return whenHasValueFunc(maybe.Value);
    }
  }
}
