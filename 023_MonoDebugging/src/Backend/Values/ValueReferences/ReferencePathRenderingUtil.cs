/*
 * Builds a C# expression that leads from a root value down to a given debugger value reference, so
 * the path can be shown or re-evaluated as source. RenderReferencePathCSharp recurses through
 * Parent links. Members reached through an unmanaged pointer get "->", array elements get an index
 * suffix, and fields and properties get "." with a cast added when the parent's declared type
 * cannot reach the member. Debugger type proxies become a constructor call. The recursion stops at
 * a reference whose parent is a reified type, which renders as a static access, or at any other
 * reference, which renders as its DefaultName.
 */
using Mono.Debugging.Backend.TypeArguments;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public static class ReferencePathRenderingUtil
  {
    /// <summary>
    /// Shared by every type name this class renders, so paths show namespace-qualified names
    /// without assembly qualification and use C# keyword aliases.
    /// </summary>
    public static readonly ITypeFormattingOptions TypeFormattingOptions = new TypeFormattingOptions
                                                                          {
                                                                            AssemblyQualification = false,
                                                                            FullyQualifiedNames = true,
                                                                            UseTypeAliases = true
                                                                          };
    /// <summary>
    /// Options are only used to ask each parent for its primary role, whose reified type supplies
    /// the runtime type for inserted casts.
    /// </summary>
    public static string RenderReferencePathCSharp<TValue>(
      this IValueReference<TValue> reference,
      IValueFetchOptions options)
      where TValue : class
    {
      var current = reference;
      // When the parent is an unmanaged pointer wrapper, its own parent is the pointer expression.
      // The wrapper node is skipped and "->" is used, so the result reads "p->x" rather than a
      // path through the pointer. Managed pointers fall through to the ordinary cases below.
      if (current.Parent is PointerLikeUnderlyingValueReference<TValue> parentPointer && !parentPointer.IsManagedPointer &&
          parentPointer.Parent is IValueReference<TValue> pointerTarget)
      {
        switch (current)
        {
          case IFieldValueReference<TValue> fieldRef:
            return RenderReferencePathCSharp(pointerTarget, options) + "->" + fieldRef.DefaultName;
          case IPropertyValueReference<TValue> propertyRef:
            // An explicitly implemented property cannot be reached by name through "->", so the
            // pointee is dereferenced and cast to the interface, giving "((IFoo) (*p)).Bar".
            if (propertyRef.Property.IsExplicitImplementation(out var originalProperty))
            {
              var thisExpression = CastTo("(*" + RenderReferencePathCSharp(pointerTarget, options) + ")",
                                          originalProperty.DeclaringType);
              return thisExpression + "." + originalProperty.Name;
            }
            return RenderReferencePathCSharp(pointerTarget, options) + "->" + propertyRef.DefaultName;
          default:
            return RenderReferencePathCSharp(pointerTarget, options) + "->" + current.DefaultName;
        }
      }

      // Array elements append the indices rendered by ArrayIndexUtil to the parent's path.
      if (reference is IArrayElementValueReference<TValue> arrayElementRef &&
          reference.Parent is IValueReference<TValue> parent)
      {
        var parentType = parent.DeclaredType;
        var renderedType = parent.GetPrimaryRole(options).ReifiedType.MetadataType;
        var parentExpression = RenderReferencePathCSharp(parent, options);
        // If the declared type is unknown or not an array, for example an object variable holding
        // an int[], indexing would not compile. The parent is first cast to its runtime type,
        // giving "((int[]) o)[0]".
        if (parentType is null || !parentType.IsArray)
          parentExpression = CastTo(parentExpression, renderedType);
        return parentExpression + ArrayIndexUtil.RenderIndicesCSharp(arrayElementRef.Indices);
      }

      if (reference is IFieldValueReference<TValue> fieldValueReference &&
          reference.Parent is IValueReference<TValue> parentObject)
      {
        var declaringType = fieldValueReference.Field.DeclaringType;
        var parentType = parentObject.DeclaredType;
        var renderedType = parentObject.GetPrimaryRole(options).ReifiedType.MetadataType;
        var parentExpression = RenderReferencePathCSharp(parentObject, options);
        // A cast is needed when the declared type is unknown or neither is nor derives from the
        // field's declaring type, for example a variable typed Base holding a Derived whose field
        // lives on Derived. The cast targets the parent's runtime type, not the declaring type.
        if (parentType is null || !parentType.EqualsOrDerivesFrom(declaringType))
          parentExpression = CastTo(parentExpression, renderedType);
        return parentExpression + "." + fieldValueReference.Field.Name;
      }

      if (reference is IPropertyValueReference<TValue> propertyValue &&
          reference.Parent is IValueReference<TValue> parentObject2)
      {
        var parentType = parentObject2.DeclaredType;
        var renderedType = parentObject2.GetPrimaryRole(options).ReifiedType.MetadataType;
        var declaringType = propertyValue.Property.DeclaringType;
        var parentExpression = RenderReferencePathCSharp(parentObject2, options);
        // Explicit implementations are rendered under the interface property's name. A cast to the
        // interface is added unless the parent's declared type is already that interface.
        if (propertyValue.Property.IsExplicitImplementation(out var property))
        {
          if (!property.DeclaringType.Equals(parentType))
            parentExpression = CastTo(parentExpression, property.DeclaringType);
          return parentExpression + "." + property.Name;
        }
        // Non-explicit properties follow the same cast rule as fields.
        if (parentType is null || !parentType.EqualsOrDerivesFrom(declaringType))
          parentExpression = CastTo(parentExpression, renderedType);
        return parentExpression + "." + propertyValue.Property.Name;
      }

      // A proxy is rendered as constructing the proxy type around the parent's path, e.g. "new
      // Ns.ListProxy(list)".
      if (reference is DebuggerTypeProxyValueReference<TValue> debuggerTypeProxy &&
          debuggerTypeProxy.Parent is IValueReference<TValue> parentObject3)
      {
        var parentExpression = RenderReferencePathCSharp(parentObject3, options);
        return $"new {debuggerTypeProxy.ProxyType.FormatCSharp(TypeFormattingOptions)}({parentExpression})";
      }

      var currentReference = reference;
      // A parent that is a reified type marks a static member, so the name is prefixed with the
      // formatted type, as in "System.String.Empty".
      if (currentReference.Parent is IReifiedType containingType)
        return containingType.MetadataType.FormatCSharp(TypeFormattingOptions) + "." +
          currentReference.DefaultName;
      // Any other parent, such as a frame, ends the recursion, and the reference's own name is the
      // whole path.
      return reference.DefaultName;
    }

    /// <summary>
    /// The outer parentheses make a following "." or index apply to the cast result: "((T) x)".
    /// </summary>
    private static string CastTo(string expression, string targetTypeFullName)
    {
      return "((" + targetTypeFullName + ") " + expression + ")";
    }

    private static string CastTo(string expression, MetadataLite.API.IMetadataTypeLite targetType)
    {
      return CastTo(expression, targetType.FormatCSharp(TypeFormattingOptions));
    }

    /// <summary>
    /// Type variables are rendered as a typeof expression over their formatted type.
    /// </summary>
    public static string RenderReferencePathCSharp(
      this ITypeVariableValueEntity typeParameterValueEntity)
    {
      return $"typeof({typeParameterValueEntity.Type.FormatCSharp(TypeFormattingOptions)})";
    }
  }
}
