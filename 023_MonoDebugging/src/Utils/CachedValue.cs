/*
 * Caches one computed value and recomputes it when the supplied comparer finds the parameter
 * changed.
 */
using System;
using System.Collections.Generic;

namespace Mono.Debugging.Utils;

public class CachedValue<TValue, TParameter> : CachedValueBase<TValue, TParameter>
{
  private readonly IEqualityComparer<TParameter> myParameterComparer;

  public CachedValue(Func<TParameter, TValue> creator, IEqualityComparer<TParameter> parameterComparer) : base(creator) => myParameterComparer = parameterComparer;

  /// <summary>
  /// Recomputes whenever the new parameter is unequal to the stored one, whether the cached result
  /// was a value or a failure.
  /// </summary>
  protected override bool UpdateIsNeeded(ValueHolder cachedValue, TParameter newParameter) => !myParameterComparer.Equals(cachedValue.Parameter, newParameter);
}
