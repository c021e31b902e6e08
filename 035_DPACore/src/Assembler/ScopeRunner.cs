/*
 * Three IScopeRunner variants decide when bound signals, properties and actions start flowing.
 * NotImplementedScopeRunner throws from every member. OnPlaceScopeRunner passes sources straight
 * through and runs actions at once. DelayedScopeRunner returns fresh holders and wires them to
 * their sources only when Run fires its start signal. For the delayed runner, every Get and OnRun
 * call has to be made before Run, because each call only subscribes to that signal.
 */
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Assembler
{
  public class NotImplementedScopeRunner : IScopeRunner
  {
    public void Run() => throw new NotImplementedException();

    public JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(JetBrains.Collections.Viewable.ISignal<T> sourceSignal) => throw new NotImplementedException();

    public IViewableProperty<T> GetMainThreadProperty<T>(IViewableProperty<T> sourceProperty) => throw new NotImplementedException();

    public IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default) => throw new NotImplementedException();

    public void OnRun(Action action) => throw new NotImplementedException();
  }

  public class OnPlaceScopeRunner : IScopeRunner
  {
    public void Run() => throw new NotImplementedException();

    public JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(JetBrains.Collections.Viewable.ISignal<T> sourceSignal) => sourceSignal;

    public IViewableProperty<T> GetMainThreadProperty<T>(IViewableProperty<T> sourceProperty) => sourceProperty;

    /// <summary>
    /// bind is called immediately and defaultValue is not used.
    /// </summary>
    public IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default) => bind();

    public void OnRun(Action action) => action();
  }

  public class DelayedScopeRunner :IScopeRunner
  {
    private readonly Lifetime myLifetime;

    public readonly ISimpleSignal myStartSignal;
    private bool myIsRun;

    public DelayedScopeRunner(Lifetime lifetime)
    {
      myLifetime = lifetime;
      myStartSignal = new SimpleSignal("DelayedScopeRunner");
    }

    public void Run()
    {
      AssertNotRun();
      myIsRun = true;
      // Firing triggers every subscription made by the earlier Get and OnRun calls.
      myStartSignal.Fire();
    }

    private void AssertNotRun()
    {
    }

    public JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(JetBrains.Collections.Viewable.ISignal<T> sourceSignal)
    {
      AssertNotRun();
      var result = new JetBrains.Collections.Viewable.Signal<T>();
      // The result stays silent until Run; from then on, values flow from the source until
      // myLifetime ends.
      myStartSignal.Advise(myLifetime, (_) => sourceSignal.FlowInto(myLifetime, result));
      return result;
    }

    public IViewableProperty<T> GetMainThreadProperty<T>(IViewableProperty<T> sourceProperty)
    {
      AssertNotRun();
      var result = new ViewableProperty<T>();
      myStartSignal.Advise(myLifetime, (_) => sourceProperty.FlowIntoRd(myLifetime, result));
      return result;
    }

    public IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default)
    {
      AssertNotRun();
      // Holds defaultValue until Run; bind is not invoked before then.
      var result = new Property<T>(name, defaultValue);
      myStartSignal.Advise(myLifetime, (_) => bind().FlowInto(myLifetime, result));
      return result;
    }

    public void OnRun(Action action)
    {
      AssertNotRun();
      // The action executes inside Run, synchronously with the Fire call.
      myStartSignal.Advise(myLifetime, (_) => { action(); });
    }
  }
}
