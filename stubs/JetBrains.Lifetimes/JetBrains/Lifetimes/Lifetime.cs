// Stands in for the lifetimes library's Lifetime: the consumer side of a lifetime, to which actions are attached.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JetBrains.Lifetimes
{
  public readonly struct Lifetime : IEquatable<Lifetime>
  {
    private readonly LifetimeDefinition myDefinition;

    internal Lifetime(LifetimeDefinition definition)
    {
      myDefinition = definition;
    }

    internal LifetimeDefinition Definition => myDefinition ?? LifetimeDefinition.Eternal;

    public static Lifetime Eternal => LifetimeDefinition.Eternal.Lifetime;

    public static Lifetime Terminated => LifetimeDefinition.TerminatedDefinition.Lifetime;

    public LifetimeStatus Status => Definition.Status;

    public bool IsAlive => Status == LifetimeStatus.Alive;

    public bool IsNotAlive => !IsAlive;

    public static LifetimeDefinition Define() => new LifetimeDefinition();

    public static LifetimeDefinition Define(Lifetime parent, string id = null) => new LifetimeDefinition(parent) { Id = id };

    public static LifetimeDefinition Define(Lifetime parent, string id, Action<LifetimeDefinition> atomicAction) =>
      new LifetimeDefinition(parent, atomicAction) { Id = id };

    public static LifetimeDefinition DefineIntersection(Lifetime first, Lifetime second)
    {
      var definition = new LifetimeDefinition(first);
      second.Definition.Attach(definition);
      return definition;
    }

    public static Lifetime Intersect(Lifetime first, Lifetime second) => DefineIntersection(first, second).Lifetime;

    public Lifetime Intersect(Lifetime other) => Intersect(this, other);

    public LifetimeDefinition CreateNested() => new LifetimeDefinition(this);

    public Lifetime CreateTerminatedAfter(TimeSpan timeout)
    {
      var definition = CreateNested();
      var timer = new Timer(_ => definition.Terminate(), null, timeout, Timeout.InfiniteTimeSpan);
      definition.Lifetime.OnTermination(timer);
      return definition.Lifetime;
    }

    public bool TryOnTermination(Action action) => Definition.TryAdd(action);

    public bool TryOnTermination(IDisposable disposable) => Definition.TryAdd(disposable);

    public Lifetime OnTermination(Action action)
    {
      if (!TryOnTermination(action)) action();
      return this;
    }

    public Lifetime OnTermination(IDisposable disposable)
    {
      if (!TryOnTermination(disposable)) disposable.Dispose();
      return this;
    }

    public T AddDispose<T>(T disposable) where T : IDisposable
    {
      OnTermination(disposable);
      return disposable;
    }

    public void ThrowIfNotAlive()
    {
      if (!IsAlive) throw new LifetimeCanceledException(this);
    }

    public CancellationToken ToCancellationToken() => Definition.ToCancellationToken();

    public static implicit operator CancellationToken(Lifetime lifetime) => lifetime.ToCancellationToken();

    public ExecuteIfAliveCookie UsingExecuteIfAlive() => new ExecuteIfAliveCookie(Definition);

    public void Bracket(Action opening, Action closing)
    {
      using var cookie = UsingExecuteIfAlive();
      if (!cookie.Succeed) throw new LifetimeCanceledException(this);
      opening();
      OnTermination(closing);
    }

    public T Bracket<T>(Func<T> opening, Action<T> closing)
    {
      using var cookie = UsingExecuteIfAlive();
      if (!cookie.Succeed) throw new LifetimeCanceledException(this);
      var value = opening();
      OnTermination(() => closing(value));
      return value;
    }

    public static void Using(Action<Lifetime> action)
    {
      using var definition = new LifetimeDefinition();
      action(definition.Lifetime);
    }

    public static T Using<T>(Func<Lifetime, T> action)
    {
      using var definition = new LifetimeDefinition();
      return action(definition.Lifetime);
    }

    public static async Task UsingAsync(Func<Lifetime, Task> action)
    {
      using var definition = new LifetimeDefinition();
      await action(definition.Lifetime);
    }

    public bool Equals(Lifetime other) => ReferenceEquals(Definition, other.Definition);

    public override bool Equals(object obj) => obj is Lifetime other && Equals(other);

    public override int GetHashCode() => Definition.GetHashCode();

    public static bool operator ==(Lifetime left, Lifetime right) => left.Equals(right);

    public static bool operator !=(Lifetime left, Lifetime right) => !left.Equals(right);

    public override string ToString() => Definition.ToString();
  }
}
