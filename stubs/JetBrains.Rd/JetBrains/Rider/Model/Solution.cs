// Stands in for the IDE's per-solution protocol model: holds the model extensions of the plug-ins, one per name, bound with the solution.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;

namespace JetBrains.Rider.Model
{
  public class Solution : RdExtBase
  {
    private readonly object myLock = new object();
    private readonly Dictionary<string, IRdBindable> myExtensions = new Dictionary<string, IRdBindable>();
    private Lifetime myBindLifetime = Lifetime.Terminated;

    public T GetOrCreateExtension<T>(string name, Func<T> create) where T : class, IRdBindable
    {
      T extension;
      lock (myLock)
      {
        if (myExtensions.TryGetValue(name, out var existing)) return (T)existing;
        extension = create();
        myExtensions[name] = extension;
      }
      if (IsBound) BindExtension(myBindLifetime, name, extension);
      return extension;
    }

    protected override void Init(Lifetime lifetime)
    {
      myBindLifetime = lifetime;
      base.Init(lifetime);
      lock (myLock)
        foreach (var extension in myExtensions)
          BindExtension(lifetime, extension.Key, extension.Value);
    }

    private void BindExtension(Lifetime lifetime, string name, IRdBindable extension)
    {
      extension.Identify(Proto.Identities, RdId.Mix(name));
      extension.Bind(lifetime, this, name);
    }
  }
}
