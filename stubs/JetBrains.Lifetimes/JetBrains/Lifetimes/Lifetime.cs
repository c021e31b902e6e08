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

    /// <summary>The name of this lifetime, kept by its definition.</summary>
    public object Id
    {
      get => Definition.Id;
      set => Definition.Id = value;
    }

    public static LifetimeDefinition Define(string id = null) => new LifetimeDefinition(Eternal) { Id = id };

    public static LifetimeDefinition Define(Lifetime parent, string id = null) => new LifetimeDefinition(parent) { Id = id };

    public static LifetimeDefinition DefineIntersection(Lifetime first, Lifetime second)
    {
      var definition = new LifetimeDefinition(first);
      second.Definition.Attach(definition);
      return definition;
    }

    public static Lifetime Intersect(Lifetime first, Lifetime second) => DefineIntersection(first, second).Lifetime;

    public Lifetime Intersect(Lifetime other) => Intersect(this, other);

    public LifetimeDefinition CreateNested() => new LifetimeDefinition(this);

    /// <summary>A lifetime that ends with this one.</summary>
    public Lifetime CreateSubLifetime(string id) => CreateNested().Lifetime;

    /// <summary>A definition of a lifetime that ends with this one or when it is terminated.</summary>
    public LifetimeDefinition CreateSubLifetimeDefinition(string id) => CreateNested();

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

    public Lifetime AddAction(Action action) => OnTermination(action);

    /// <summary>Holds a reference to <paramref name="value"/> until this lifetime ends.</summary>
    public void KeepAlive(object value) => OnTermination(() => GC.KeepAlive(value));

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

    public T Bracket<T>(Func<T> opening, Action closing) => Bracket(opening, _ => closing());

    public bool TryBracket(Action opening, Action closing)
    {
      using var cookie = UsingExecuteIfAlive();
      if (!cookie.Succeed) return false;
      opening();
      OnTermination(closing);
      return true;
    }

    /// <summary>Runs <paramref name="opening"/> and schedules <paramref name="closing"/> unless this lifetime has ended; false when it has.</summary>
    public bool TryBracket<T>(Func<T> opening, Action closing, bool wrapExceptions) => TryBracket(() => opening(), closing);

    public bool TryBracket<T>(Func<T> opening, Action closing) => TryBracket(new Action(() => opening()), closing);

    /// <summary>The closing gets what the opening gave.</summary>
    public bool TryBracket<T>(Func<T> opening, Action<T> closing)
    {
      T opened = default;
      return TryBracket(() => { opened = opening(); }, () => closing(opened));
    }

    /// <summary>Runs <paramref name="action"/> unless this lifetime has ended; termination waits for it.</summary>
    public bool TryExecute(Action action)
    {
      using var cookie = UsingExecuteIfAlive();
      if (!cookie.Succeed) return false;
      action();
      return true;
    }

    public bool TryExecute<T>(Func<T> action) => TryExecute(new Action(() => action()));

    /// <summary>Runs <paramref name="action"/> as a task; termination waits for the whole of it.</summary>
    public async Task ExecuteAsync(Func<Task> action)
    {
      using var cookie = UsingExecuteIfAlive();
      if (!cookie.Succeed) throw new LifetimeCanceledException(this);
      await action();
    }

    public Task Start(TaskScheduler scheduler, Action action) =>
      Task.Factory.StartNew(action, ToCancellationToken(), TaskCreationOptions.None, scheduler);

    public Task StartAsync(TaskScheduler scheduler, Func<Task> action, TaskCreationOptions options = TaskCreationOptions.None) =>
      Task.Factory.StartNew(action, ToCancellationToken(), options, scheduler).Unwrap();

    public Task<T> StartAsync<T>(TaskScheduler scheduler, Func<Task<T>> action) =>
      Task.Factory.StartNew(action, ToCancellationToken(), TaskCreationOptions.None, scheduler).Unwrap();

    /// <summary>Runs <paramref name="action"/> as a task that this lifetime's termination waits for.</summary>
    public Task StartAttachedAsync(TaskScheduler scheduler, Func<Task> action, TaskCreationOptions options)
    {
      var lifetime = this;
      return Task.Factory.StartNew(() => lifetime.ExecuteAsync(action), ToCancellationToken(), options, scheduler).Unwrap();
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

    public bool Equals(Lifetime other) => ReferenceEquals(Definition, other.Definition);

    public override bool Equals(object obj) => obj is Lifetime other && Equals(other);

    public override int GetHashCode() => Definition.GetHashCode();

    public static bool operator ==(Lifetime left, Lifetime right) => left.Equals(right);

    public static bool operator !=(Lifetime left, Lifetime right) => !left.Equals(right);

    public override string ToString() => Definition.ToString();
  }
}
