using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// View to a runtime object. Supports getting field and property values and calling methods
  /// </summary>
  public interface IObjectValueRole<TValue> : IMutableToObjectValueRole<TValue>, IObjectValueRole, IChildReferencesEnumerator<TValue>
    where TValue : class // Do not make it `unmanaged` yet!!! Structs support might be added later
  {
    /// <summary>
    /// Typed Base that hides the untyped one; null when there is no base.
    /// </summary>
    [CanBeNull] new IObjectValueRole<TValue> Base { get; }

    /// <summary>
    /// Gets value of <see cref="IMetadataFieldLite"/>
    /// </summary>
    [NotNull]
    TValue GetFieldValue([NotNull] IMetadataFieldLite metadataField);
    
    /// <summary>
    /// Sets value of <see cref="IMetadataFieldLite"/>
    /// </summary>
    void SetFieldValue([NotNull]IMetadataFieldLite metadataField, [NotNull]TValue newValue);
    
    /// <summary>
    /// Calls method of the current instance. Synchronously.
    /// </summary>
    /// <returns>
    /// Method result
    /// </returns>
    TValue CallInstanceMethod(IValueFetchOptions options, [NotNull] IMetadataMethodLite method, [NotNull] [ItemNotNull] params TValue[] arguments);
    
    
    /// <summary>
    /// Constructs <see cref="IValueReference"/> for method invocation.
    /// Note, since <see cref="IValueReference"/> might be lazy. It will not call corresponding runtime debugger.
    /// Instead method invocation will be evaluated each time <see cref="IValueReference"/> will be evaluated.
    /// </summary>
    [NotNull]
    InstanceMethodInvocationResultReference<TValue> GetInstanceMethodInvocationReference([NotNull] IMetadataMethodLite method, [NotNull] [ItemNotNull]params IValueReference<TValue>[] arguments);
    
    /// <summary>
    /// Gets sequence of instance field.
    /// </summary>
    /// <remarks>
    /// Can we used if <see cref="IObjectValueRole"/> refers to array, in this case items of array will be returned.
    /// </remarks>
    [NotNull]
    IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences();
    
    /// <summary>
    /// Gets sequence of instance field, that matches <paramref name="filter"/>.
    /// </summary>
    /// <param name="filter">Filter for <see cref="IMetadataFieldLite"/>.</param>
    /// <remarks>
    /// Can we used if <see cref="IObjectValueRole"/> refers to array, in this case items of array will be returned.
    /// </remarks>
    [NotNull]
    IEnumerable<IFieldValueReference<TValue>> GetInstanceFieldReferences([NotNull] Func<IMetadataFieldLite, bool> filter);
    
    /// <summary>
    /// Gets sequence of instance properties.
    /// </summary>
    [NotNull]
    IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences();
    
    /// <summary>
    /// Gets sequence of instance properties, that matches <paramref name="filter"/>.
    /// </summary>
    /// <param name="filter">Filter for <see cref="IMetadataPropertyLite"/>.</param>
    [NotNull]
    IEnumerable<IPropertyValueReference<TValue>> GetInstancePropertyReferences([NotNull] Func<IMetadataPropertyLite, bool> filter);
    
    /// <summary>
    /// Reads countItemsToRead items of type T as a raw block; null when it cannot be read that way.
    /// </summary>
    [CanBeNull]
    IEnumerable<IValueReference<TValue>> ReadAsArrayBlobOf<T>(IValueFetchOptions options, int countItemsToRead) where T : unmanaged;
  }
}
