// Stand-in for the platform's service provider helpers: look a service up by its type, or add one under its type.
using System;
using System.ComponentModel.Design;

namespace JetBrains.Util.Extension
{
  public static class ServiceProviderEx
  {
    public static T? TryGetService<T>(this IServiceProvider provider) where T : class => provider.GetService(typeof(T)) as T;

    /// <summary>Adds the service under T to the provider's service container.</summary>
    public static void AddService<T>(this IServiceProvider provider, T service) where T : class =>
      ((IServiceContainer)provider.GetService(typeof(IServiceContainer))).AddService(typeof(T), service);
  }
}
