/*
 * Works out the element type of a collection shown in the debugger's table view, then turns each
 * element into cells and column headers. The element type comes first from a debugger type proxy,
 * then from a generic IEnumerable<T> on the runtime type, then from the array element type, and
 * otherwise falls back to object. Filtering builds a Func<Element, bool> in the debuggee and calls
 * Enumerable.Where on the collection. If that first attempt throws, Linq is loaded and the filter
 * is tried once more. Rows and headers both come from
 * DataTableChildrenPresentationUtils.EnumerateMembersForDataTable, so for the same element type
 * and options the cells come in the same order as the columns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;
using Mono.Debugging.Backend.Values.Render.ChildrenRenderers;
using static Mono.Debugging.Backend.Values.Render.ChildrenRenderers.ChildrenRenderingUtil;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters {
  public static class TablePresentersUtils {
    /// <summary>
    /// Logs an error when a generic type is still open, for example List&lt;T&gt; instead of
    /// List&lt;int&gt;, but does not throw. An exception raised by the check itself is also logged
    /// and swallowed, so callers using it through With get their value back unchanged.
    /// </summary>
    public static void CheckTypeIsSubstituted(IMetadataTypeLite typeLite) {
      var logger = Logger.GetLogger("TablePresentersUtils.LogError");
      try {
        if (typeLite.IsGenericType && !typeLite.IsConstructedGenericType) {
          logger.Error("Error. Type should be substituted");
        }
      } catch (Exception e) {
        logger.Error(e, "Exception on func execution");
      }
    }

    /// <summary>
    /// Convenience overload that discards both out flags.
    /// </summary>
    public static IMetadataTypeLite GetElementType<TValue>(IStackFrame stackFrame, IValueRole<TValue> valueRole)
      where TValue : class {
      return GetElementType(stackFrame, valueRole, out _, out _);
    }

    /// <summary>
    /// The type proxy is tried before the collection's own interfaces. When the proxy yields a
    /// type, typeProxyUsed is set and onlyNonGenericEnumerableImplemented stays false.
    /// </summary>
    public static IMetadataTypeLite GetElementType<TValue>(
        IStackFrame stackFrame,
        IValueRole<TValue> valueRole,
        out bool onlyNonGenericEnumerableImplemented,
        out bool typeProxyUsed)
      where TValue : class {
      // Both flags are reset first so that every return path leaves them defined.
      onlyNonGenericEnumerableImplemented = false;
      typeProxyUsed = false;
      var typeProxyArgument = Logger.GetLogger(typeof(TablePresentersUtils)).CatchAsAlgorithmError(() => GetTypeProxyElement(stackFrame, valueRole));
      if (typeProxyArgument != null) {
        typeProxyUsed = true;
        return typeProxyArgument.With(CheckTypeIsSubstituted);
      }

      // Falls back to the reified runtime type of the value, not a declared type.
      var type = valueRole.ReifiedType.MetadataType;
      return GetEnumerableElementType<TValue>(stackFrame, type, out onlyNonGenericEnumerableImplemented);
    }

    /// <summary>
    /// Order matters. A generic IEnumerable&lt;T&gt; found among the type's bases and interfaces
    /// wins, then arrays, then object. For a class deriving from List&lt;int&gt;, the walk finds
    /// IEnumerable&lt;int&gt; and returns int. For a type that implements only the non-generic
    /// IEnumerable, the flag is set and System.Object is returned.
    /// </summary>
    private static IMetadataTypeLite GetEnumerableElementType<TValue>(
        IStackFrame stackFrame,
        IMetadataTypeLite type,
        out bool onlyNonGenericEnumerableImplemented)
      where TValue : class {
      onlyNonGenericEnumerableImplemented = false;
      //
      // Array does not have to implement Enumerable<T>
      // See https://docs.microsoft.com/ru-ru/dotnet/csharp/language-reference/language-specification/arrays
      //

      var typeImplementingEnumerable = type
        .GetBaseTypesAndInterfacesRecursively()
        .FirstOrDefault(t => t.Is("System.Collections.Generic.IEnumerable`1"));
      if (typeImplementingEnumerable != null)
        return typeImplementingEnumerable.GenericArguments[0].With(CheckTypeIsSubstituted);
      if (type.IsArray)
        return type.ElementType.With(CheckTypeIsSubstituted);
      onlyNonGenericEnumerableImplemented = true;
      // Object is looked up in the known types of the frame's app domain, so the returned type
      // belongs to the same domain as the value.
      return ((TypeUniverseBase<TValue>)stackFrame.DebuggerSession.TypeUniverse).KnownTypes.ForDomain(stackFrame.GetAppDomainId()).Object.ReifiedType.MetadataType;
    }

    /// <summary>
    /// Returns null when the collection's type has no proxy. Otherwise it prefers a proxy property
    /// marked DebuggerBrowsable RootHidden. Failing that, it needs exactly one property that is an
    /// array or implements IEnumerable, and zero or several such properties throw
    /// InvalidOperationException.
    /// </summary>
    [CanBeNull]
    public static IMetadataTypeLite GetTypeProxyElement<TValue>(IStackFrame stackFrame, IValueRole<TValue> collection)
      where TValue : class {
      var proxyTypeLite = collection.ReifiedType.MetadataType.GetProxyType(stackFrame, Logger.GetLogger("TablePresentationUtils"), true);

      if (proxyTypeLite == null)
        return null;

      var propertyToShow = proxyTypeLite.GetProperties().FirstOrDefault(x => x.GetKnownAttributes().OfType<DebuggerBrowsableAttribute>().FirstOrDefault()?.State == DebuggerBrowsableState.RootHidden);
      if (propertyToShow == null) {
        var properties = proxyTypeLite.GetProperties().Where(x => x.Type.IsArray || x.Type.GetBaseTypesAndInterfacesRecursively().Any(t => t.Is("System.Collections.IEnumerable"))).ToArray();
        if(properties.Length != 1)
          throw new InvalidOperationException("We can't find a property in the proxy to list its content");
        propertyToShow = properties.First();
      }

      // A non-array property is resolved with the same enumerable rules as a plain collection, and
      // the non-generic flag is dropped.
      if (!propertyToShow.Type.IsArray)
        return GetEnumerableElementType<TValue>(stackFrame, propertyToShow.Type, out _);
      // For an array property, such as an Items array of pairs, the element type is the array's
      // element type.
      return propertyToShow.Type.ElementType;
    }

    /// <summary>
    /// Formats the element type with aliases, such as int for System.Int32. Names are fully
    /// qualified only for types that get split into member columns.
    /// </summary>
    public static string GetCollectionElementTypeFullName<TValue>(
        IStackFrame stackFrame,
        IValueRole<TValue> valueRole)
      where TValue : class {
      var collectionElementType = GetElementType(stackFrame, valueRole);
      
      return collectionElementType.FormatCSharp(new TypeFormattingOptions() {
        FullyQualifiedNames = !ShowRowValueAsIs(collectionElementType),
        UseTypeAliases = true
      });
    }

    public static string GetCollectionElementTypeFullName(IMetadataTypeLite collectionElementType) {
      return collectionElementType.FormatCSharp(new TypeFormattingOptions() {
        FullyQualifiedNames = !ShowRowValueAsIs(collectionElementType),
        UseTypeAliases = true
      });
    }

    /// <summary>
    /// If the first attempt throws for any reason, the debugging helper loads Linq into the frame
    /// and the filter is tried once more. An exception from the retry propagates to the caller.
    /// </summary>
    public static IObjectValueRole<TValue> ApplyFilterToEnumerable<TValue>(
        IStackFrame stackFrame,
        IValueRole<TValue> valueRole,
        string filterExpression,
        IPresentationOptions options)
      where TValue : class {
      try {
        return ApplyFilterToEnumerable2(stackFrame, valueRole, filterExpression, options);
      } catch {
        ((IDebuggerSessionInternal<TValue>)stackFrame.DebuggerSession).DebuggingHelper.LoadLinq(stackFrame);

        return ApplyFilterToEnumerable2<TValue>(stackFrame, valueRole, filterExpression, options);
      }
    }

    private static IObjectValueRole<TValue> ApplyFilterToEnumerable2<TValue>(
        IStackFrame stackFrame,
        IValueRole<TValue> valueRole,
        string filterExpression,
        IPresentationOptions options)
      where TValue : class {
      // The filter text is spliced into a delegate constructor. For int elements and the filter "x
      // => x > 3", the expression is "new System.Func<int, bool>(x => x > 3)".
      var filterRole = stackFrame.EvaluateExpression($"new System.Func<{GetCollectionElementTypeFullName(stackFrame, valueRole)}, bool>({filterExpression})");

      var filterValue = ((IValueRole<TValue>)filterRole.GetPrimaryRole(options)).ValueReference.GetValue(options);

      var universe = (TypeUniverseBase<TValue>)stackFrame.DebuggerSession.TypeUniverse;
      var roleFactory = universe.ValueServices.RoleFactory;
      var enumerable = universe.KnownTypes.ForDomain(stackFrame.GetAppDomainId()).Enumerable;

      bool onlyNonGenericEnumerableImplemented;
      // argumentType must match the enumerable passed to Where. For a non-generic collection it is
      // object, which agrees with the Cast<object> below.
      var argumentType = GetElementType(stackFrame, valueRole, out onlyNonGenericEnumerableImplemented, out _);
      var value = valueRole.ValueReference.GetValue(options);
      // A collection that implements only the non-generic IEnumerable is converted with
      // Cast<object> first, because Where needs an IEnumerable<T>.
      if (onlyNonGenericEnumerableImplemented) {
        var objectType = universe.KnownTypes.ForDomain(stackFrame.GetAppDomainId()).Object.ReifiedType.MetadataType;
        value = enumerable.Cast(value).MakeGeneric(objectType).Call(stackFrame, options);
      }

      // The result is whatever Enumerable.Where returns in the debuggee. It is wrapped in a fresh
      // reference, and the 'as' cast yields null if the primary role is not an object role.
      var result = enumerable.Where(value, filterValue).MakeGeneric(argumentType).Call(stackFrame, options);

      return roleFactory.GetPrimaryRole(new SimpleValueReference<TValue>(result, stackFrame, roleFactory), options) as IObjectValueRole<TValue>;
    }

    /// <summary>
    /// Produces the cells of one row. This is either the element itself or one value per member
    /// column, in the same order as GetOneDimensionCollectionColumnNameType.
    /// </summary>
    public static IEnumerable<IValue> GetOneDimensionCollectionCellValues<TValue>(
        IValue value,
        IMetadataTypeLite collectionElementType,
        IStackFrame stackFrame,
        IPresentationOptions options,
        CancellationToken token,
        IValueServicesFacade<TValue> facade,
        ILogger logger,
        IUserDataHolder holder,
        DebuggerTypeProxyChildrenRenderer<TValue> typeProxyChildrenRenderer
      )
      where TValue : class {
      // Primitive, string, date, nullable, decimal and array elements are shown whole in a single
      // cell.
      if (ShowRowValueAsIs(collectionElementType)) {
        return new[] { value };
      }

      var membersThatShowsInTable = DataTableChildrenPresentationUtils.EnumerateMembersForDataTable(stackFrame, logger, collectionElementType, options, token, out var usesTypeProxy, out _).ToArray();

      // When no members qualify for columns, the element itself fills the single column.
      if (!membersThatShowsInTable.Any())
        return new[] { value };

      // When the members come from a type proxy, the element is replaced by its proxy object so
      // the member values are read from the proxy.
      if (usesTypeProxy) {
        value = typeProxyChildrenRenderer.CreateProxy((IObjectValueRole<TValue>)value.GetPrimaryRole(options), collectionElementType);
      }

      IValueReference<TValue> valueReference;
      switch (value) {
        case IValue<TValue> p1 when p1.ValueReference != null:
          valueReference = p1.ValueReference;
          break;
        // An exception stub is repeated once per column, so the row stays as wide as the header.
        case IExceptionStubValue exceptionStubValue:
          return membersThatShowsInTable.Select(x => exceptionStubValue).ToArray();
        default:
          throw new NotSupportedException();
      }

      var objectValueRole = valueReference.AsObjectSafe(options);
      // For a null element, each column gets a NullRowStubValue typed by its member's type. A
      // member that is neither a field nor a property throws.
      if (objectValueRole == null && valueReference.IsNull(options)) {
        return membersThatShowsInTable.Select(x => new NullRowStubValue(
          x is IMetadataFieldLite field
            ? field.Type
            : x is IMetadataPropertyLite property
              ? property.Type
              : throw new InvalidOperationException())).ToArray();
      }

      var valueReferences = CollectValueReferences(objectValueRole, membersThatShowsInTable, stackFrame.DebuggerSession);

      return valueReferences.ToValues(facade);
    }

    /// <summary>
    /// Returns references in the order of shownInTableMembers, searching fields and properties
    /// across the whole base chain. A missing field or property throws, and members of any other
    /// kind are skipped.
    /// </summary>
    public static IEnumerable<IValueReference<TValue>> CollectValueReferences<TValue>(
        IObjectValueRole<TValue> objectValueRole,
        IEnumerable<IMetadataTypeMemberLite> shownInTableMembers,
        IDebuggerSession debuggerSession)
    where TValue : class {
      var allFields = GetAllFields(objectValueRole).ToArray();
      var propertyValueReferences = GetAllProperties(objectValueRole).ToArray();
      var result = new List<IValueReference<TValue>>();

      foreach (var member in shownInTableMembers) {
        switch (member) {
          case IMetadataFieldLite field:
            // Under IL2CPP, fields are matched by name, declaring type name and type name.
            // Otherwise they are matched by metadata token.
            bool predicate(IFieldValueReference x)
            {
              if (debuggerSession.IsIl2Cpp)
              {
                return x.Field.Name == field.Name
                       && x.Field.DeclaringType.FullName == field.DeclaringType.FullName
                       && x.Field.Type.FullName == field.Type.FullName;
              }
              else
                return x.Field.MetadataToken == field.MetadataToken;
            }

            var valueReference = allFields.FirstOrDefault(predicate);
            if (valueReference == null) {
              throw new InvalidOperationException(
                $"Can't find a \"{field.Name}\" field on {objectValueRole.Type}");
            }

            result.Add((IValueReference<TValue>)valueReference);
            break;
          case IMetadataPropertyLite property:
            // A virtual getter is resolved to the property on the object's runtime type before
            // matching, so the reference found belongs to the resolved property. A property
            // without a getter fails the NotNull check.
            var resolvedProperty = property.Getter.NotNull("We wouldn't show the property with no getter")
              .IsVirtual
              ? property.LookupVirtualPropertyLite(objectValueRole.Type)
              : property;

            bool matchesResolvedProperty(IPropertyValueReference x)
            {
              if (debuggerSession.IsIl2Cpp)
              {
                return x.Property.Name == resolvedProperty.Name
                       && x.Property.DeclaringType.FullName == resolvedProperty.DeclaringType.FullName
                       && x.Property.Type.FullName == resolvedProperty.Type.FullName;
              }
              else
                return x.Property.MetadataToken == resolvedProperty.MetadataToken;
            }

            var propertyReference = propertyValueReferences.FirstOrDefault(matchesResolvedProperty);
            if (propertyReference == null) {
              throw new InvalidOperationException(
                $"We were unable to find \"{resolvedProperty}\" property on {objectValueRole.Type} type");
            }

            result.Add((IValueReference<TValue>)propertyReference);
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Walks the Base chain, gathering the most derived type's references first. The fields helper
    /// below works the same way.
    /// </summary>
    static IEnumerable<IPropertyValueReference> GetAllProperties(IObjectValueRole objectValueRole) {
      var result = new List<IPropertyValueReference>();
      while (objectValueRole != null) {
        result.AddRange(objectValueRole.GetInstancePropertyReferences());
        objectValueRole = objectValueRole.Base;
      }

      return result;
    }

    static IEnumerable<IFieldValueReference> GetAllFields(IObjectValueRole objectValueRole) {
      var result = new List<IFieldValueReference>();
      while (objectValueRole != null) {
        result.AddRange(objectValueRole.GetInstanceFieldReferences());
        objectValueRole = objectValueRole.Base;
      }

      return result;
    }

    /// <summary>
    /// Builds the header in the same member order as the row cells.
    /// </summary>
    public static IEnumerable<ColumnNameType> GetOneDimensionCollectionColumnNameType(
        IMetadataTypeLite collectionElementType,
        IStackFrame stackFrame,
        IPresentationOptions options,
        CancellationToken token,
        ILogger logger) {
      if (ShowRowValueAsIs(collectionElementType)) {
        // A single column with an empty name, titled by the element type's name.
        return new[] { new ColumnNameType(string.Empty, GetCollectionElementTypeFullName(collectionElementType)) };
      }

      var membersThatShowsInTable = DataTableChildrenPresentationUtils.EnumerateMembersForDataTable(stackFrame, logger, collectionElementType, options, token, out _, out var membersThatHideInfo)
        .ToArray();

      if (!membersThatShowsInTable.Any())
        return new[] { new ColumnNameType(string.Empty, GetCollectionElementTypeFullName(collectionElementType)) };
      return membersThatShowsInTable.Select(Select).ToArray();

      // A member listed in membersThatHideInfo gets its declaring type appended, for example "Name
      // (Base)", so that same-named members stay distinct.
      string DisambiguateNameIfNeeded(IMetadataTypeMemberLite lite) {
        foreach (var (hiddenMember, _) in membersThatHideInfo) {
          if (Equals(hiddenMember, lite))
            return lite.Name + " (" + lite.DeclaringType.FormatCSharp(options) + ")";
        }

        return lite.Name;
      }

      // Column types use aliases but never fully qualified names, unlike the element type name
      // used for a single-column table.
      ColumnNameType Select(IMetadataTypeMemberLite x) {
        switch (x) {
          case IMetadataFieldLite field:
            return new ColumnNameType(DisambiguateNameIfNeeded(field), TypeName(field.Type.With(TablePresentersUtils.CheckTypeIsSubstituted)));
          case IMetadataPropertyLite property:
            return new ColumnNameType(DisambiguateNameIfNeeded(property), TypeName(property.Type.With(TablePresentersUtils.CheckTypeIsSubstituted)));
          default:
            throw new InvalidOperationException();
        }
      }
    }

    /// <summary>
    /// Decides whether an element type is shown as one cell rather than split into member columns.
    /// Arrays count as shown as-is here.
    /// </summary>
    static bool ShowRowValueAsIs(IMetadataTypeLite collectionElementType) {
      return collectionElementType.IsPrimitive()
             || collectionElementType.IsDecimal()
             || collectionElementType.IsNullable()
             || collectionElementType.IsString()
             || collectionElementType.IsDateTime()
             || collectionElementType.IsTimeSpan()
             || collectionElementType.IsArray;
    }

    static string TypeName(IMetadataTypeLite typeLite) {
      return typeLite.FormatCSharp(new TypeFormattingOptions(){UseTypeAliases = true});
    }
  }
}
