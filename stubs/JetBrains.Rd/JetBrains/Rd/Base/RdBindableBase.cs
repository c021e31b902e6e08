// Stands in for the protocol framework's RdBindableBase: a protocol object whose named children get ids and are bound with it.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Rd.Util;

namespace JetBrains.Rd.Base
{
  public abstract class RdBindableBase : IRdBindable
  {
    private IRdDynamic myParent;

    public RdId RdId { get; set; }

    public List<KeyValuePair<string, object>> BindableChildren { get; } = new List<KeyValuePair<string, object>>();

    public bool IsBound => myParent != null;

    public string Location { get; private set; } = "<unbound>";

    public virtual IProtocol Proto => (myParent ?? throw new InvalidOperationException($"{Location} ({GetType().Name}) is not bound")).Proto;

    public virtual SerializationCtx SerializationContext => (myParent ?? throw new InvalidOperationException($"{GetType().Name} is not bound")).SerializationContext;

    public virtual void Identify(IIdentities identities, RdId id)
    {
      // The framework's RdBindableBase asserts that an object has no id yet before it is
      // identified; here an existing id is simply replaced.
      RdId = id;
      foreach (var child in BindableChildren)
        (child.Value as IRdBindable)?.Identify(identities, id.Mix("." + child.Key));
    }

    public virtual void Bind(Lifetime lifetime, IRdDynamic parent, string name)
    {
      if (RdId.IsNil) throw new InvalidOperationException($"{GetType().Name} `{name}` must be identified before it is bound");
      // A value that arrives while its parent's lifetime ends is not bound.
      if (!lifetime.IsAlive) return;
      // Binding an object that is already bound is not checked here, while the framework's
      // RdBindableBase asserts against it.
      myParent = parent;
      Location = parent.Location + "." + name;
      lifetime.OnTermination(() => myParent = null);
      Init(lifetime);
    }

    protected virtual void Init(Lifetime lifetime)
    {
      foreach (var child in BindableChildren)
        (child.Value as IRdBindable)?.Bind(lifetime, this, child.Key);
    }

    public virtual void Print(PrettyPrinter printer) => printer.Print($"{GetType().Name} ({RdId})");

    public override string ToString() => $"{GetType().Name} `{Location}` ({RdId})";
  }
}
