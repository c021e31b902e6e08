// Stands in for the IDE's binder that carries values between the backend's data-flow properties and protocol properties; values pass on the caller's thread here.
using System;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Platform.RdFramework.Util;

public class RdFreeThreadedBinder
{
  private readonly Lifetime myLifetime;

  public RdFreeThreadedBinder(Lifetime lifetime, IShellLocks shellLocks, string name)
  {
    myLifetime = lifetime;
    Name = name;
  }

  public string Name { get; }

  /// <summary>
  /// From the protocol into the backend.
  /// </summary>
  public void FlowInto<T>(IReadonlyProperty<T> source, IProperty<T> target) => source.Advise(myLifetime, value => target.Value = value);

  /// <summary>
  /// From the backend into the protocol, mapped.
  /// </summary>
  public void FlowInto<T, TR>(IProperty<T> source, IViewableProperty<TR> target, string name, Func<T, TR> map) =>
    source.Change.Advise(myLifetime, args =>
    {
      if (args.HasNew) target.Value = map(args.New);
    });

  public void FlowInto<T>(IProperty<T> source, IViewableProperty<T> target, string name) => FlowInto(source, target, name, value => value);

  /// <summary>
  /// Both ways; the backend's value goes first.
  /// </summary>
  public void Bind<T>(IProperty<T> source, IViewableProperty<T> target, string name)
  {
    FlowInto(source, target, name);
    target.Advise(myLifetime, value =>
    {
      if (!Equals(source.Value, value)) source.Value = value;
    });
  }
}
