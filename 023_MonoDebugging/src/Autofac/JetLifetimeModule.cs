using Autofac;
using Autofac.Core.Resolving;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Adds <see cref="LifetimeDefinition"/> and <see cref="Lifetime"/> to an autofac container builder.
  /// </summary>
  public class JetLifetimeModule : Module
  {
    protected override void Load(ContainerBuilder builder)
    {
      // One definition per lifetime scope, named by the scope tag, or unnamed when there is no tag
      // or the context is not an instance lookup.
      builder.Register(context => Lifetime.Define((context as IInstanceLookup)?.ActivationScope?.Tag?.ToString()))
        .InstancePerLifetimeScope()
        .OnRelease(definition =>
        {
          definition.Terminate();
        });
      // Asking for Lifetime returns the Lifetime of the scope's definition.
      builder.RegisterAdapter<LifetimeDefinition, Lifetime>(definition => definition.Lifetime);
    }
  }

  public static class ContainerBuilderEx
  {
    /// <summary>
    /// Registers a <see cref="LifetimeDefinition"/> instance as a <see cref="Lifetime"/> instance.
    /// </summary>
    public static ContainerBuilder RegisterLifetimeDefinition(this ContainerBuilder builder, LifetimeDefinition lifetimeDefinition)
    {
      // The given definition is terminated when the container releases it, so the caller hands
      // over its end.
      builder.RegisterInstance(lifetimeDefinition)
        .OnRelease(definition =>
        {
          definition.Terminate();
        });
      builder.RegisterAdapter<LifetimeDefinition, Lifetime>(definition => definition.Lifetime);
      return builder;
    }
  }
}
