// Stands in for the host platform's mixin that hands one ready object to the components.
using System;

namespace JetBrains.Application.Environment;

public sealed class CustomComponentHostMixin
{
  private readonly Func<object> myFactory;

  public CustomComponentHostMixin(Func<object> factory) => myFactory = factory;

  public object Create() => myFactory();
}
