/*
 * Implements the object role for a debuggee value. It enumerates the instance fields and
 * properties of the value's metadata type as lazily built value references, and it creates
 * method-call references and direct calls through the invocator. Derived classes supply the base
 * role, field reads and writes, and an identity number. Non-generic interface members forward to
 * the generic ones, so both views share one implementation and the role factory handed to every
 * reference.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public abstract class ObjectValueRoleBase<TValue> : IObjectValueRole<TValue>
    where TValue : class
  {

    protected ObjectValueRoleBase(IValueReference<TValue> valueReference, IReifiedType reifiedType, IValueFetchOptions creationOptions, IMetadataLiteInvocator<TValue> invocator, IValueRoleFactory<TValue> valueRoleFactory)
    {
      ReifiedType = reifiedType;
      RoleFactory = valueRoleFactory;
      Invocator = invocator;
      CreationOptions = creationOptions;
      ValueReference = valueReference;
    }

    /// <summary>
    /// Calls the method with the role's own metadata type as the declaring type and no method type
    /// arguments. The instance value is fetched at call time with the given options.
    /// </summary>
    public TValue CallInstanceMethod(IValueFetchOptions options, IMetadataMethodLite method,
      params TValue[] arguments) =>
      Invocator.CallMethod(
        ValueReference.OriginatingFrame,
        options,
        Type,
        method,
        methodTypeArguments: new IMetadataTypeLite[0],
        ValueReference.GetValue(options),
        arguments);


    public InstanceMethodInvocationResultReference<TValue> GetInstanceMethodInvocationReference(
      IMetadataMethodLite method,
      params IValueReference<TValue>[] arguments) =>
      new InstanceMethodInvocationResultReference<TValue>(RoleFactory, ValueReference, method, arguments);

    /// <summary>
    /// Each argument is cast to the typed reference. An argument of another reference kind makes
    /// Cast throw InvalidCastException when ToArray runs.
    /// </summary>
    public IValueReference GetInstanceMethodInvocationReference(
      IMetadataMethodLite method,
      params IValueReference[] arguments) =>
      GetInstanceMethodInvocationReference(
        method,
        arguments.Cast<IValueReference<TValue>>().ToArray());

    IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences() =>
      GetInstanceFieldReferences();

    IEnumerable<IFieldValueReference> IObjectValueRole.GetInstanceFieldReferences(
      System.Func<IMetadataFieldLite, bool> filter) => GetInstanceFieldReferences(filter);

    IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences() =>
      GetInstancePropertyReferences();

    IEnumerable<IPropertyValueReference> IObjectValueRole.GetInstancePropertyReferences(
      System.Func<IMetadataPropertyLite, bool> filter) => GetInstancePropertyReferences(filter);

    /// <summary>
    /// Returns null, not an empty sequence, unless a derived role overrides it.
    /// </summary>
    public virtual IEnumerable<IValueReference<TValue>> ReadAsArrayBlobOf<T>(IValueFetchOptions options, int countItemsToRead) where T : unmanaged => null;

    public IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences() =>
      GetInstanceFieldReferences(field => true);

    public IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences(
      System.Func<IMetadataFieldLite, bool> filter)
    {
      // Enumeration is deferred, so the type's fields and the filter are read only when the caller
      // iterates. Static fields are dropped before the filter sees them.
      var fields = Type
        .GetFields()
        .Where(field => !field.IsStatic && filter(field));

      foreach (var field in fields)
      {
        // Fields whose names the naming util recognises as primary-constructor fields get a
        // dedicated reference kind. The extracted name itself is not used here.
        if (DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName(field.Name, out var initializerName))
        {
          yield return new PrimaryCtorFieldValueReference<TValue>(RoleFactory, ValueReference, field);
        }
        else
        {
          yield return new InstanceFieldValueReference<TValue>(RoleFactory, ValueReference, field);
        }
      }
    }

    public IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences() =>
      GetInstancePropertyReferences(property => true);

    public IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences(
      System.Func<IMetadataPropertyLite, bool> filter)
    {
      var properties = Type
        .GetProperties()
        .Where(property => property.Getter?.IsStatic == false && filter(property));
      
      foreach (var prop in properties)
      {
        yield return new InstancePropertyValueReference<TValue>(ValueReference, prop, RoleFactory);
      }
    }
    
    /// <summary>
    /// Children are all instance fields first, then all instance properties, with no filter.
    /// </summary>
    IEnumerable<IValueReference<TValue>> IChildReferencesEnumerator<TValue>.GetChildReferences()
    {

      foreach (var item in GetInstanceFieldReferences())
      {
        yield return item;
      }

      foreach (var item in GetInstancePropertyReferences())
      {
        yield return item;
      }
    }

    IObjectValueRole IMutableToObjectValueRole.ToObject() => ToObject();

    /// <summary>
    /// The role is already an object role, so conversion returns the same instance.
    /// </summary>
    public IObjectValueRole<TValue> ToObject() => this;

    public IMetadataTypeLite Type => ReifiedType.MetadataType;

    public IReifiedType ReifiedType { get; }

    public abstract IObjectValueRole<TValue> Base { get; }
    public abstract TValue GetFieldValue(IMetadataFieldLite metadataField);
    public abstract void SetFieldValue(IMetadataFieldLite metadataField, TValue newValue);

    public IMetadataLiteInvocator<TValue> Invocator { get; }
    protected IValueRoleFactory<TValue> RoleFactory { get; }

    public IValueReference<TValue> ValueReference { get; }
    [System.Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.")]
    public IValueFetchOptions CreationOptions { get; }

    public abstract long UniqueId { get; }

    IObjectValueRole IObjectValueRole.Base => Base;
  }
}
