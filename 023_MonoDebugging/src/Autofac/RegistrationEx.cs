/*
 * Autofac registration helpers that add services taken from a type's base classes or from its
 * interfaces, passed through a caller's filter. AsBaseTypes and the scanning overload of
 * AsImplementedInterfaces compute the services for each scanned type. The other two overloads
 * compute them once from the registration's implementation type or limit type. Every interface
 * list comes from GetImplementedInterfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Autofac.Features.Scanning;

namespace Mono.Debugging.Autofac
{
  public static class RegistrationEx
  {
    public static IRegistrationBuilder<TLimit, ScanningActivatorData, DynamicRegistrationStyle> AsBaseTypes<TLimit>(
      this IRegistrationBuilder<TLimit, ScanningActivatorData, DynamicRegistrationStyle> registration)
    {
      return registration.As(type =>
      {
        var typeInfo = type.GetTypeInfo();
        var results = new List<Type>();
        // This walks up the chain until it reaches object. For C : B : A the services are B and A;
        // an interface yields none because its BaseType is null.
        for (;;)
        {
          var baseType = typeInfo.BaseType;
          if (baseType == null || baseType.FullName == "System.Object")
            break;
          results.Add(baseType);
          typeInfo = baseType.GetTypeInfo();
        }
        return results;
      });
    }

    public static IRegistrationBuilder<TLimit, ReflectionActivatorData, DynamicRegistrationStyle> AsImplementedInterfaces<TLimit>(
      this IRegistrationBuilder<TLimit, ReflectionActivatorData, DynamicRegistrationStyle> registration, Func<Type, bool> serviceFilter)
    {
      if (registration == null)
        throw new ArgumentNullException(nameof(registration));
      // For RegisterGeneric this is the open definition, which is why ComponentsModuleBase keeps
      // only the interfaces that still contain generic parameters.
      var limitType = registration.ActivatorData.ImplementationType;
      return registration.As(
        Enumerable.ToArray(
          Enumerable.Where(GetImplementedInterfaces(limitType), serviceFilter)));
    }

    public static IRegistrationBuilder<TLimit, TConcreteActivatorData, SingleRegistrationStyle> AsImplementedInterfaces<TLimit, TConcreteActivatorData>(
      this IRegistrationBuilder<TLimit, TConcreteActivatorData, SingleRegistrationStyle> registration, Func<Type, bool> serviceFilter)
      where TConcreteActivatorData : IConcreteActivatorData
    {
      if (registration == null)
        throw new ArgumentNullException(nameof(registration));
      return registration.As(
        Enumerable.ToArray(
          Enumerable.Where(GetImplementedInterfaces(registration.ActivatorData.Activator.LimitType), serviceFilter)));
    }

    public static IRegistrationBuilder<TLimit, ScanningActivatorData, DynamicRegistrationStyle> AsImplementedInterfaces<TLimit>(
      this IRegistrationBuilder<TLimit, ScanningActivatorData, DynamicRegistrationStyle> registration, Func<Type, bool> serviceFilter)
    {
      if (registration == null)
        throw new ArgumentNullException(nameof(registration));
      return registration.As(
        type => Enumerable.ToArray(
          Enumerable.Where(GetImplementedInterfaces(type), serviceFilter)));
    }

    private static Type[] GetImplementedInterfaces(Type type)
    {
      // IDisposable is never offered as a service, and an interface type counts as a service of
      // itself. ImplementedInterfaces already includes interfaces inherited through base classes
      // and other interfaces.
      var serviceTypes = Enumerable.Where(type.GetTypeInfo().ImplementedInterfaces,
        i => i != typeof(IDisposable));
      if (!type.GetTypeInfo().IsInterface)
        return Enumerable.ToArray(serviceTypes);
      return Enumerable.ToArray(Enumerable.Concat(serviceTypes,
        (IEnumerable<Type>) new Type[1]{type}));
    }
  }
}
