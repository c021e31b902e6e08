/*
 * Extension helpers over IMetadataTypeLite: name-based type tests, hierarchy walks, method and
 * constructor lookup, conversion-operator search and DebuggerTypeProxy resolution. Most type tests
 * compare the generic-definition full name through Is and also require a core-library type. The
 * hierarchy helpers follow BaseType and, where stated, ImplementedInterfaces. Proxy resolution
 * first looks for assembly-level proxy attributes in the frame's app domain, then falls back to
 * the type's own attributes, and loads the proxy type through the session's type universe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Utils;

namespace Mono.Debugging.MetadataLite.API
{
  public static class MetadataTypeLiteEx
  {
    /// <summary>
    /// Compares the generic definition's name, so a constructed type such as Nullable&lt;int&gt;
    /// matches "System.Nullable`1"; string == is an ordinal comparison.
    /// </summary>
    public static bool Is(this IMetadataTypeLite type, string fullClrName) =>
      type.GetGenericTypeDefinition().FullName == fullClrName;

    public static bool IsObject(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.Object");

    // That is a type the instances given by which ARE value types (e.g. if a variable has type `ValueType` it means that the value contains data of a value type, that may be tested by call to `obj.GetType().IsValueType`). Not only structs, but enums likewise.
    public static bool IsValueTypeClass(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.ValueType");

    public static bool IsEnumClass(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.Enum");

    public static bool IsVoid(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.Void");

    public static bool IsString(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.String");

    public static bool IsBoolean(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.Boolean");

    public static bool IsIntPtr(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.IntPtr");

    public static bool IsUIntPtr(this IMetadataTypeLite type) => type.IsCorLibType && type.Is("System.UIntPtr");

    public static bool IsArrayOf(this IMetadataTypeLite type, string elementTypeFqn)
    {
      if (!type.IsArray)
        return false;

      // Only one level is inspected: for byte[][] the element is byte[], so
      // IsArrayOf("System.Byte") is false.
      return type.ElementType.Is(elementTypeFqn);
    }




    /// <summary>
    /// Unlike the neighbouring tests, this one checks the name only, without IsCorLibType.
    /// </summary>
    public static bool IsNullable(this IMetadataTypeLite typeLite) =>
      typeLite.Is("System.Nullable`1");




    public static bool IsDecimal(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Decimal");

    public static bool IsDateTime(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.DateTime");

    public static bool IsTimeSpan(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.TimeSpan");

    public static bool IsInt16(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Int16");

    public static bool IsInt32(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Int32");

    public static bool IsInt64(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Int64");

    public static bool IsUInt16(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.UInt16");

    public static bool IsUInt32(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.UInt32");

    public static bool IsUInt64(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.UInt64");

    public static bool IsChar(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Char");

    public static bool IsSingle(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Single");

    public static bool IsByte(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Byte");

    public static bool IsSByte(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.SByte");

    public static bool IsDouble(this IMetadataTypeLite typeLite) => typeLite.IsCorLibType && typeLite.Is("System.Double");

    /// <summary>
    /// Covers twelve primitives; IntPtr, UIntPtr, String and Decimal are not part of this test.
    /// </summary>
    public static bool IsPrimitive(this IMetadataTypeLite typeLite) =>
      typeLite.IsBoolean() || typeLite.IsInt16() || typeLite.IsInt32() || typeLite.IsInt64() || typeLite.IsUInt16() || typeLite.IsUInt32() || typeLite.IsUInt64() || typeLite.IsChar() ||
      typeLite.IsSingle() || typeLite.IsByte() || typeLite.IsSByte() || typeLite.IsDouble();




    /// <summary>
    /// Walks base classes only, so any type whose base chain reaches System.Delegate matches.
    /// </summary>
    public static bool IsDelegate(this IMetadataTypeLite typeLite) => typeLite.IsInstanceOfType("System.Delegate");

    public static bool IsRuntimeValueType(this IMetadataTypeLite typeLite)
    {
      // Primitive, pointer-sized, enum and pointer types are accepted without walking the
      // hierarchy.
      if (typeLite.IsPrimitive() || typeLite.IsIntPtr() || typeLite.IsIntPtr() || typeLite.IsEnum || typeLite.IsPointer)
        return true;

      // The walk starts at the type itself, so System.ValueType counts, as does every type whose
      // base chain reaches it.
      for (var typeDefinition = typeLite; typeDefinition != null; typeDefinition = typeDefinition.BaseType)
      {
        if (typeDefinition.IsValueTypeClass())
          return true;
      }

      return false;
    }

    public static bool IsInstanceOfType(this IMetadataTypeLite typeLite, string nameWithNamespace)
    {
      // Follows BaseType only, so interface implementation is not detected. Generic types match by
      // definition name, e.g. "System.Collections.Generic.List`1".
      for (var type = typeLite; type != null; type = type.BaseType)
      {
        if (type.GetGenericTypeDefinition().FullName.Equals(nameWithNamespace, StringComparison.Ordinal))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Yields the names of the type, each base class and each interface, each reduced to its
    /// generic definition; the order is that of the set.
    /// </summary>
    public static IEnumerable<string> TraverseHierarchy([NotNull] this IMetadataTypeLite typeLite) =>
      typeLite.GetBaseTypesAndInterfacesRecursivelyAndSelf().Select(x => x.GetGenericTypeDefinition().FullName);

    /// <summary>
    /// Either test is enough: a compiler-style short name or the CompilerGenerated attribute.
    /// </summary>
    public static bool IsGeneratedType(this IMetadataTypeLite type) =>
      DotNetCompilerNamingUtil.IsGeneratedTypeName(type.ShortName) ||
      type.HasCustomAttribute("System.Runtime.CompilerServices.CompilerGeneratedAttribute");

    public static bool IsHereditaryCompilerGenerated([NotNull] this IMetadataTypeLite type)
    {
      // Walks outward through the enclosing types, so a class nested at any depth inside a
      // generated type also counts.
      for (var typeLite = type; typeLite != null; typeLite = typeLite.DeclaringType)
      {
        if (typeLite.IsGeneratedType())
          return true;
      }

      return false;
    }

    /// <summary>
    /// Strips a single level: for int** the result is int*; any other type is returned unchanged.
    /// </summary>
    public static IMetadataTypeLite UnwrapUnderlyingType(this IMetadataTypeLite type) => type.IsByRef || type.IsPointer ? type.ElementType : type;

    public static ISet<IMetadataTypeLite> GetBaseTypesAndInterfacesRecursivelyAndSelf(this IMetadataTypeLite type) =>
      type.GetBaseTypesAndInterfacesRecursively().Prepend(type).ToSet();

    /// <summary>
    /// Breadth-first over base classes and interfaces. The result set doubles as the visited set,
    /// so an interface reached by several paths is enqueued only once. The start type is not
    /// included.
    /// </summary>
    public static ISet<IMetadataTypeLite> GetBaseTypesAndInterfacesRecursively(this IMetadataTypeLite type)
    {
      var result = new HashSet<IMetadataTypeLite>();
      var queue = new Queue<IMetadataTypeLite>();
      queue.Enqueue(type);
      while (queue.Count > 0)
      {
        var currentType = queue.Dequeue();

        var baseType = currentType.BaseType;
        if (baseType != null && !result.Contains(baseType))
        {
          result.Add(baseType);
          queue.Enqueue(baseType);
        }

        foreach (var interfaceType in currentType.ImplementedInterfaces)
        {
          if (!result.Contains(interfaceType))
          {
            result.Add(interfaceType);
            queue.Enqueue(interfaceType);
          }
        }
      }

      return result;
    }

    public static bool EqualsOrDerivesFrom(this IMetadataTypeLite type, IMetadataTypeLite baseType)
    {
      // Equality is checked first because the recursive set leaves out the type itself; interfaces
      // count as bases here.
      if (type.Equals(baseType))
        return true;

      var baseTypesRecursively = type.GetBaseTypesAndInterfacesRecursively();

      return baseTypesRecursively.Contains(baseType);
    }

    [NotNull]
    public static IMetadataMethodLite LookupStaticMethod(this IMetadataTypeLite type, Func<IMetadataMethodLite, bool> filter, bool includeBases = true) =>
      LookupStaticMethodSafe(type, filter, includeBases) ?? throw new InvalidOperationException("There is no static method that matches the filter");

    [CanBeNull]
    public static IMetadataMethodLite LookupStaticMethodSafe(IMetadataTypeLite type, Func<IMetadataMethodLite, bool> filter, bool includeBases = true) =>
      type.LookupMethod(method => method.IsStatic && filter(method), includeBases);

    [NotNull]
    public static IMetadataMethodLite LookupInstanceMethod(this IMetadataTypeLite type, Func<IMetadataMethodLite, bool> filter, bool includeBases = true) =>
      LookupInstanceMethodSafe(type, filter, includeBases) ?? throw new InvalidOperationException("There is no instance method that matches the filter");

    [CanBeNull]
    public static IMetadataMethodLite LookupInstanceMethodSafe(IMetadataTypeLite type, Func<IMetadataMethodLite, bool> filter, bool includeBases = true) =>
      type.LookupMethod(method => !method.IsStatic && filter(method), includeBases);

    /// <summary>
    /// The type's own methods are searched before its base, so a match declared closer to the type
    /// wins; the recursion follows base classes only, never interfaces.
    /// </summary>
    [CanBeNull]
    public static IMetadataMethodLite LookupMethod(this IMetadataTypeLite type, Func<IMetadataMethodLite, bool> filter, bool includeBases = true) =>
      type.GetMethods().FirstOrDefault(filter) ?? (includeBases && type.BaseType is { } baseType ? baseType.LookupMethod(filter) : null);

    [CanBeNull]
    public static IMetadataMethodLite GetCtor(this IMetadataTypeLite type, IMetadataTypeLite[] args) =>
      type.GetMethods().Where(x => x.Name == ".ctor" && x.Parameters.Length == args.Length).ToArray().Where(ctor =>
      {
        var constructorParameterTypes = ctor.Parameters.Select(x => x.Type).ToArray();
        for (var i = 0; i < constructorParameterTypes.Length; i++)
        {
          if (!args[i].Equals(ctor.Parameters[i].Type))
            return false;
        }

        return true;
      }).SingleOrDefault();

    [CanBeNull]
    public static IMetadataMethodLite GetConversionMethod(this IMetadataTypeLite from, IMetadataTypeLite to)
    {
      // Scans the methods of definesConversionMethod and its hierarchy for a one-parameter
      // op_Implicit or op_Explicit that converts between it and otherType in either direction; the
      // first hit is returned, whether implicit or explicit.
      IMetadataMethodLite ConversionOperatorExistOn(IMetadataTypeLite definesConversionMethod, IMetadataTypeLite otherType)
      {
        foreach (var m in definesConversionMethod.GetMethodsThroughHierarchy())
        {
          if (!m.Name.Equals("op_Implicit", StringComparison.Ordinal) && !m.Name.Equals("op_Explicit", StringComparison.Ordinal))
            continue;

          if (m.Parameters.Length != 1)
            continue;

          var fromType = m.Parameters.Single().Type;
          var toType = m.ReturnType;

          if ((fromType.Equals(otherType) && toType.Equals(definesConversionMethod)) || (fromType.Equals(definesConversionMethod) && toType.Equals(otherType)))
            return m;
        }

        return null;
      }

      // Operators on the source type are preferred; the target type is searched only when the
      // source has none.
      return ConversionOperatorExistOn(from, to) ?? ConversionOperatorExistOn(to, from);
    }

    public static bool AssemblyVersionGreaterThanOrEqualTo(this IMetadataTypeLite metadataTypeLite, Version version) =>
      new AssemblyName(metadataTypeLite.Assembly?.FullName.NotNull(".FullName")).Version >= version;

    /// <summary>
    /// Lazily yields the type's own attributes, then those of each base class from nearest to
    /// farthest; interfaces are not visited.
    /// </summary>
    public static IEnumerable<IMetadataCustomAttributeLite> GetCustomAttributes(this IMetadataTypeLite typeLite, bool withBaseTypesAttributes = false)
    {
      foreach (var customAttribute in typeLite.CustomAttributes)
        yield return customAttribute;

      if (!withBaseTypesAttributes)
        yield break;

      var current = typeLite.BaseType;

      while (current != null)
      {
        foreach (var attribute in current.CustomAttributes)
          yield return attribute;

        current = current.BaseType;
      }
    }

    /// <summary>
    /// With no generic arguments, All is true for both helpers, so a non-generic type counts as
    /// both; a partly bound type such as Dictionary&lt;int, T&gt; counts as neither.
    /// </summary>
    public static bool IsFullyNotSubstitutedType(this IMetadataTypeLite typeLite) => typeLite.GenericArguments.All(x => x.IsTypeParameter);
    public static bool IsSubstitutedType(this IMetadataTypeLite typeLite) => typeLite.GenericArguments.All(x => !x.IsTypeParameter);


    [CanBeNull]
    public static IMetadataTypeLite GetProxyType(this IMetadataTypeLite instanceType, IStackFrame frame, ILogger logger, bool safe = false)
    {
      // Assembly-level proxies that apply to this type take precedence over an attribute on the
      // type itself.
      var proxyAttribute =
        instanceType.GetDebuggerTypeProxyOnAssemblyLevel(frame, logger) ??
        instanceType.GetKnownAttributes().OfType<DebuggerTypeProxyAttribute>().FirstOrDefault();

      if (proxyAttribute == null)
      {
        if (safe)
          return null;

        throw new InvalidOperationException("No DebuggerTypeProxyAttribute on type " + instanceType.FullName);
      }

      var proxyTypeName = proxyAttribute.ProxyTypeName;
      proxyTypeName = proxyTypeName.FixMonoProxyName();

      var type = proxyTypeName.ParseTypeName();

      if (type is not IMetadataClassType classType)
        return null;

      // A proxy name without an assembly is taken to live in the instance's assembly, so the name
      // is parsed again with that assembly's full name appended.
      if (classType.Type.DeclaringAssemblyName == null)
      {
        var assembly = instanceType.Assembly;

        if (assembly?.FullName == null)
          return null;

        type = $"{proxyTypeName}, {assembly.FullName}".ParseTypeName();
      }

      if (type is not IMetadataClassType classTypeWithAssembly)
        return null;

      var proxyClrType = frame.DebuggerSession.TypeUniverse.GetTypeByAssemblyQualifiedName(frame, classTypeWithAssembly);

      if (proxyClrType == null)
      {
        logger.Trace($"Cannot load proxy type {proxyTypeName} for type {instanceType.FullName}");
        return null;
      }

      // An open generic proxy is closed with the instance's generic arguments. When the counts
      // differ, e.g. a non-generic class deriving from Base<int> that carries the attribute, the
      // arguments of the nearest base with the attribute, [int], are used instead.
      if (proxyClrType.GenericParameterCount > 0 && proxyClrType.IsGenericTypeDefinition)
      {
        IMetadataTypeLite[] arguments = instanceType.GenericArguments;

        if (proxyClrType.GenericParameterCount != instanceType.GenericArguments.Length)
        {
          var declaredProxyClass = instanceType.FindBaseTypeWithAnyAttribute<DebuggerTypeProxyAttribute>();
          if (declaredProxyClass != null)
            arguments = declaredProxyClass.GenericArguments;
        }

        return proxyClrType.MakeGenericType(arguments);
      }

      return proxyClrType;
    }

    [CanBeNull]
    public static DebuggerTypeProxyAttribute GetDebuggerTypeProxyOnAssemblyLevel(this IMetadataTypeLite typeLite, IStackFrame stackFrame, ILogger logger)
    {
      // Proxies declared by assembly-level attributes are gathered from the frame's app domain; if
      // there is no domain info, the result is null.
      var domainInfo = stackFrame.DebuggerSession.AppDomainsManager.GetAppDomainInfoById(stackFrame.GetAppDomainId());

      var debuggerAttributesContainingProxyTypes = domainInfo
        ?.GetAssemblyAttributes(typeof(DebuggerTypeProxyAttribute).FullName)
        .ToArray();

      if (debuggerAttributesContainingProxyTypes == null)
        return null;

      foreach (var metadataCustomAttribute in debuggerAttributesContainingProxyTypes)
      {
        var declaringAssemblyOfAttribute = metadataCustomAttribute.Entity.Assembly.ToLite();

        var attribute = metadataCustomAttribute.ToLite().TryParseKnownAttribute();
        // One attribute that cannot be parsed ends the whole search with null rather than moving
        // on to the next.
        if (attribute == null)
        {
          logger.Error("DebuggerTypeProxyAttribute should be parsed correctly");
          return null;
        }

        var proxyAttribute = (DebuggerTypeProxyAttribute)attribute;

        // The first attribute whose target applies to this type wins.
        if (proxyAttribute.CanBeAppliedToTypeLite(declaringAssemblyOfAttribute, typeLite, stackFrame))
          return proxyAttribute;
      }

      return null;
    }

    [CanBeNull]
    private static IMetadataTypeLite FindBaseTypeWithAnyAttribute<TAttribute>(this IMetadataTypeLite instanceType)
      where TAttribute : Attribute
    {
      // Starts at the base, not at the type itself, and returns the nearest base that carries the
      // attribute.
      for (var baseType = instanceType.BaseType; baseType != null; baseType = baseType.BaseType)
      {
        if (baseType.GetKnownAttributes().OfType<TAttribute>().Any())
          return baseType;
      }

      return null;
    }
  }
}
