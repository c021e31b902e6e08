/*
 * Registers the concrete classes whose session attribute names a debugger type that this session's
 * DebuggerType instance belongs to.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;

namespace Mono.Debugging.Autofac
{
  public class SessionComponentsModule : ComponentsModuleBase
  {
    private readonly DebuggerType myDebuggerType;

    public SessionComponentsModule(DebuggerType debuggerType, ISet<Assembly> assemblies) : base(assemblies)
    {
      myDebuggerType = debuggerType;
    }

    protected override bool ShouldRegisterType(Type type)
    {
      if (!type.IsClass || type.IsAbstract) return false;
      // The default DebuggerType matches every session, including AnyDebugger, while a subclass
      // matches only its own instances. A missing attribute gives null, which == true rejects.
      return type.GetCustomAttribute<DebuggerSessionComponentAttribute>()?.DebuggerType?.IsInstanceOfType(myDebuggerType) == true;
    }
  }
}
