using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Access;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32
{
  /// <summary>Reads what the runtime's objects stand for from their modules' metadata, as the session holds it.</summary>
  public static class CorMetadataUtil
  {
    /// <summary>A slot of this element type holds a pointer to a heap object.</summary>
    public static bool IsReferenceLike(CorElementType type) =>
      type is CorElementType.ELEMENT_TYPE_CLASS or CorElementType.ELEMENT_TYPE_OBJECT or CorElementType.ELEMENT_TYPE_STRING
        or CorElementType.ELEMENT_TYPE_ARRAY or CorElementType.ELEMENT_TYPE_SZARRAY
        or CorElementType.Class or CorElementType.Object or CorElementType.String or CorElementType.Array or CorElementType.SzArray;

    /// <summary>A slot of this element type holds the value itself: a primitive or a struct.</summary>
    public static bool IsValueTypeLike(CorElementType type) =>
      type is CorElementType.ELEMENT_TYPE_BOOLEAN or CorElementType.ELEMENT_TYPE_CHAR or CorElementType.ELEMENT_TYPE_I1
        or CorElementType.ELEMENT_TYPE_U1 or CorElementType.ELEMENT_TYPE_I2 or CorElementType.ELEMENT_TYPE_U2 or CorElementType.ELEMENT_TYPE_I4
        or CorElementType.ELEMENT_TYPE_U4 or CorElementType.ELEMENT_TYPE_I8 or CorElementType.ELEMENT_TYPE_U8 or CorElementType.ELEMENT_TYPE_R4
        or CorElementType.ELEMENT_TYPE_R8 or CorElementType.ELEMENT_TYPE_I or CorElementType.ELEMENT_TYPE_U or CorElementType.ELEMENT_TYPE_VALUETYPE;

    /// <summary>
    /// The function's method with its declaring type; null when the session holds no metadata for its module
    /// or the module's metadata has no such method.
    /// </summary>
    [CanBeNull]
    public static MethodSpecification GetMethodInfo([NotNull] this ICorDebugFunction function, [NotNull] CorDebuggerSession session)
    {
      function.GetModule(out var module);
      function.GetToken(out var methodToken);
      function.GetClass(out var corClass);
      corClass.GetToken(out var classToken);
      var assembly = session.MetadataStorage?.GetModuleMetadata(module)?.MetadataAssembly;
      if (assembly?.GetTypeInfoFromToken(new MetadataToken(classToken))?.ToClassType() is not IMetadataClassType owner)
        return null;
      var method = owner.Type.GetMethods().FirstOrDefault(m => m.Token.Value == methodToken);
      return method == null ? null : new MethodSpecification(method, owner);
    }

    /// <summary>The module's own metadata token; throws when the API cannot give it.</summary>
    public static MetadataToken GetMetadataToken([NotNull] ICorDebugModule module)
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(module.GetToken(out var token));
      return new MetadataToken(token);
    }

    /// <summary>The method the frame runs; null for no frame, a frame without a function or a module without metadata.</summary>
    [CanBeNull]
    public static IMetadataMethod GetMetadataMethod([NotNull] CorDebuggerSession session, [CanBeNull] ICorFrame frame) =>
      frame?.GetFunctionSafe() is { } function ? GetMethodInfo(function, session)?.Method : null;

    /// <summary>
    /// The metadata type a runtime type stands for: arrays, pointers and by-refs over their element's type, any other
    /// type as its class with its type arguments; null when the API gives no class or the session holds no metadata
    /// for the class's module.
    /// </summary>
    [CanBeNull]
    public static IMetadataType GetMetadataType([NotNull] this ICorDebugType type, [NotNull] CorDebuggerSession session)
    {
      type.GetType(out var elementType);
      switch (elementType)
      {
        case CorElementType.ELEMENT_TYPE_ARRAY:
        case CorElementType.ELEMENT_TYPE_SZARRAY:
          type.GetRank(out var rank);
          return MetadataTypeFactory.CreateArrayType(GetElementMetadataType(type, session), rank, null, null, null, false);
        case CorElementType.ELEMENT_TYPE_PTR:
          return MetadataTypeFactory.CreatePointerType(GetElementMetadataType(type, session), null, false);
        case CorElementType.ELEMENT_TYPE_BYREF:
          return MetadataTypeFactory.CreateReferenceType(GetElementMetadataType(type, session), null, false);
      }
      if (type.GetClass(out var corClass) < 0 || corClass == null)
        return null;
      return GetMetadataType(corClass, session, ICorDebugTypeEx.TypeParametersOnlyObject(type));
    }

    /// <summary>The module that declares the type's class, where the runtime looks up the class's methods; throws when the API gives no class.</summary>
    public static ICorDebugModule GetCorTypeModule([NotNull] ICorDebugType type, [NotNull] CorDebuggerSession session, [NotNull] ICorDebugAppDomain appDomain)
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(type.GetClass(out var corClass));
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(corClass.GetModule(out var module));
      return module;
    }

    /// <summary>The class with the given type arguments as a metadata type; null when the session holds no metadata for its module.</summary>
    [CanBeNull]
    public static IMetadataType GetMetadataType([NotNull] this ICorDebugClass corClass, [NotNull] CorDebuggerSession session, params ICorDebugType[] typeArgs)
    {
      corClass.GetModule(out var module);
      corClass.GetToken(out var token);
      var typeInfo = session.MetadataStorage?.GetModuleMetadata(module)?.MetadataAssembly?.GetTypeInfoFromToken(new MetadataToken(token));
      return typeInfo == null ? null : MetadataTypeFactory.CreateClassType(typeInfo, typeArgs.Select(t => GetMetadataType(t, session)).ToArray());
    }

    private static IMetadataType GetElementMetadataType(ICorDebugType type, CorDebuggerSession session) =>
      type.GetFirstTypeParameter(out var element) < 0 || element == null ? null : GetMetadataType(element, session);

    /// <summary>
    /// The runtime type of a metadata type in the application domain: arrays, pointers and by-refs over their element's
    /// runtime type, any other type as its class (from <paramref name="module"/>, else from the domain's module whose
    /// metadata defines it) with its type arguments.
    /// </summary>
    [NotNull]
    public static ICorDebugType ConstructCorType([NotNull] IMetadataType type, [NotNull] ICorDebugAppDomain appDomain,
      [NotNull] CorDebuggerSession session, [CanBeNull] ICorDebugModule module)
    {
      ICorDebugType result;
      switch (type)
      {
        case IMetadataArrayType array:
          appDomain.QueryInterface<ICorDebugAppDomain2>().GetArrayOrPointerType(
            array.Rank <= 1 ? CorElementType.ELEMENT_TYPE_SZARRAY : CorElementType.ELEMENT_TYPE_ARRAY, System.Math.Max(array.Rank, 1),
            ConstructCorType(array.ElementType, appDomain, session, null), out result).AssertSucceeded($"GetArrayOrPointerType({type.FullName})");
          return result;
        case IMetadataPointerType pointer:
          appDomain.QueryInterface<ICorDebugAppDomain2>().GetArrayOrPointerType(CorElementType.ELEMENT_TYPE_PTR, 0,
            ConstructCorType(pointer.Type, appDomain, session, null), out result).AssertSucceeded($"GetArrayOrPointerType({type.FullName})");
          return result;
        case IMetadataReferenceType reference:
          appDomain.QueryInterface<ICorDebugAppDomain2>().GetArrayOrPointerType(CorElementType.ELEMENT_TYPE_BYREF, 0,
            ConstructCorType(reference.Type, appDomain, session, null), out result).AssertSucceeded($"GetArrayOrPointerType({type.FullName})");
          return result;
        case IMetadataClassType classType:
          var typeInfo = classType.Type;
          module ??= session.AppDomainsManager.TryGetAppDomainInfo(appDomain)?.GetAllModules()
                       .FirstOrDefault(m => m.Metadata?.MetadataAssembly == typeInfo.Assembly)?.Module
                     ?? throw new InvalidOperationException($"No module of the application domain defines {type.FullName}");
          module.GetClassFromToken(typeInfo.Token.Value, out var corClass).AssertSucceeded($"GetClassFromToken({type.FullName})");
          var arguments = classType.Arguments.Select(argument => ConstructCorType(argument, appDomain, session, null)).ToArray();
          var isValueType = typeInfo.Base?.FullName is "System.ValueType" or "System.Enum";
          corClass.QueryInterface<ICorDebugClass2>().GetParameterizedType(
            isValueType ? CorElementType.ELEMENT_TYPE_VALUETYPE : CorElementType.ELEMENT_TYPE_CLASS,
            (uint) arguments.Length, arguments, out result).AssertSucceeded($"GetParameterizedType({type.FullName})");
          return result;
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type.FullName, "No runtime type for this kind of type");
      }
    }
  }
}
