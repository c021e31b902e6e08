/*
 * Marks a property that the container sets, as selected by MarkedPropertiesSelector.
 */
using System;
using JetBrains.Annotations;

namespace Mono.Debugging.Autofac
{
  [AttributeUsage(AttributeTargets.Property), MeansImplicitUse(ImplicitUseKindFlags.Assign)]
  public class InjectedAttribute : Attribute
  {
    public InjectedAttribute()
    {
    }
  }
}
