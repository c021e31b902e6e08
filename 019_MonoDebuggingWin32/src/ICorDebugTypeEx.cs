using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;

namespace Mono.Debugging.Win32
{
  public static class ICorDebugTypeEx
  {
    /// <summary>The type's element type; throws when the API cannot give it.</summary>
    public static CorElementType Type(this ICorDebugType type)
    {
      type.GetType(out var elementType).AssertSucceeded("type.GetType()");
      return elementType;
    }

    /// <summary>The type's class; throws when the API cannot give it.</summary>
    public static ICorDebugClass GetClass(this ICorDebugType type)
    {
      type.GetClass(out var corClass).AssertSucceeded("type.GetClass()");
      return corClass;
    }

    /// <summary>The type's own type arguments (none for a non-generic type).</summary>
    public static ICorDebugType[] TypeParametersOnlyObject(ICorDebugType type)
    {
      return type.EnumerateTypeParameters(out var parameters) >= 0 && parameters != null
        ? parameters.ToList((ICorDebugTypeEnum e, uint n, ICorDebugType[] a, out uint f) => e.Next(n, a, out f)).ToArray()
        : Array.Empty<ICorDebugType>();
    }

    /// <summary>The type's class as the application domain has it: a module loaded in several domains gives its class in each.</summary>
    public static ICorDebugClass GetCorTypeClass(this ICorDebugType type, CorDebuggerSession session, ICorDebugAppDomain appDomain)
    {
      var corClass = type.GetClass();
      var module = corClass.GetModule();
      if (appDomain == null || module.GetAssembly().GetAppDomain().GetID() == appDomain.GetID())
        return corClass;
      var name = module.GetNameSafe();
      var domainModule = session.AppDomainsManager.TryGetAppDomainInfo(appDomain)?.GetAllModules()
                           .FirstOrDefault(info => info.Module.GetNameSafe() == name)?.Module
                         ?? throw new InvalidOperationException($"Module {name} is not loaded in app domain {appDomain.GetID()}");
      corClass.GetToken(out var token).AssertSucceeded("class.GetToken()");
      domainModule.GetClassFromToken(token, out var domainClass).AssertSucceeded("module.GetClassFromToken()");
      return domainClass;
    }
  }
}
