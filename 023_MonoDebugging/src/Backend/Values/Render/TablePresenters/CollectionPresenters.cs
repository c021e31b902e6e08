/*
 * Picks a table presenter for a debugger value. The injected presenters are sorted from high to
 * low priority once, in the constructor. Each query takes the value's primary role and looks it up
 * with Find over that order. Values that are not IValue<TValue> are rejected by both methods.
 * Because both methods use the same lookup, CanBeShownAsTable agrees with whether
 * GetTablePresentation returns a presentation for the same options.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

[DebuggerSessionComponent]
public class CollectionPresenters<TValue>
  : ICollectionPresenters where TValue : class
{
  private static readonly ILogger ourLog = Logger.GetLogger<CollectionPresenters<TValue>>();
  private IReadOnlyList<ITablePresenter<TValue>> TablePresenters { get; }

  public CollectionPresenters(IEnumerable<ITablePresenter<TValue>> tablePresenters)
  {
    TablePresenters = tablePresenters.FromHighToLowPriority().ToList();
  }

  public bool CanBeShownAsTable(IValueEntity valueEntity, IPresentationOptions options)
  {
    // The performance measurement covers the whole method and ends when the cookie is disposed.
    using var cookie = PerfStatCookie.MeasureScope("CanBeShownAsTable");
    if (valueEntity is not IValue<TValue> value)
      return false;

    var role = value.GetPrimaryRole(options);

    return TablePresenters.Find(role, options) != null;
  }

  public ITablePresentation? GetTablePresentation(IValueEntity value,
                                                  IPresentationOptions options,
                                                  IStackFrame stackFrame,
                                                  CancellationToken token = default)
  {
    if (value is not IValue<TValue> v)
      return null;

    var role = v.GetPrimaryRole(options);

    var presenter = TablePresenters.Find(role, options);
    if (presenter is not null)
      return new TablePresentation<TValue>(presenter, role, stackFrame);
    else
      return null;
  }
}
