// Stands in for the protocol framework's proxy generator: emits a model class that implements an [RdRpc] interface of reactive members.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace JetBrains.Rd.Reflection
{
  public class ProxyGenerator
  {
    private readonly ModuleBuilder myModule = AssemblyBuilder
      .DefineDynamicAssembly(new AssemblyName("JetBrains.Rd.Reflection.Proxies"), AssemblyBuilderAccess.Run)
      .DefineDynamicModule("Proxies");

    /// <summary>The class derives from <see cref="RdExtReflectionBindableBase"/>; each property is backed by an auto-property field the activator fills.</summary>
    public Type CreateType(Type interfaceType)
    {
      lock (myModule)
      {
        var type = myModule.DefineType(interfaceType.FullName + "Proxy", TypeAttributes.Public | TypeAttributes.Class, typeof(RdExtReflectionBindableBase));
        type.AddInterfaceImplementation(interfaceType);
        type.DefineDefaultConstructor(MethodAttributes.Public);
        foreach (var property in interfaceType.GetProperties())
        {
          var field = type.DefineField($"<{property.Name}>k__BackingField", property.PropertyType, FieldAttributes.Private);
          var getter = type.DefineMethod("get_" + property.Name,
            MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.NewSlot,
            property.PropertyType, Type.EmptyTypes);
          var il = getter.GetILGenerator();
          il.Emit(OpCodes.Ldarg_0);
          il.Emit(OpCodes.Ldfld, field);
          il.Emit(OpCodes.Ret);
          type.DefineProperty(property.Name, PropertyAttributes.None, property.PropertyType, Type.EmptyTypes).SetGetMethod(getter);
          type.DefineMethodOverride(getter, property.GetMethod);
        }
        return type.CreateType();
      }
    }
  }
}
