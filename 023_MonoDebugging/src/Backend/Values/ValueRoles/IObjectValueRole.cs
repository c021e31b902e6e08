using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
    /// View to a runtime object. Supports getting field and property values and calling methods
    /// </summary>
    public interface IObjectValueRole : IMutableToObjectValueRole, IUniqueIdOwner {
      /// <summary>
      /// Null when the type has no base.
      /// </summary>
      [CanBeNull]
      IObjectValueRole Base { get; }
  
      /// <summary>
      /// Runtime type of the object, never null.
      /// </summary>
      [NotNull]
      IMetadataTypeLite Type { get; }

  
      /// <summary>
      /// Constructs <see cref="IValueReference"/> for method invocation.
      /// Note, since <see cref="IValueReference"/> might be lazy. It will not call corresponding runtime debugger.
      /// Instead method invocation will be evaluated each time <see cref="IValueReference"/> will be evaluated.
      /// </summary>
      [NotNull]
      IValueReference GetInstanceMethodInvocationReference([NotNull] IMetadataMethodLite method, [NotNull] [ItemNotNull]params IValueReference[] arguments);

      /// <summary>
      /// Field references of this instance; never null, possibly empty.
      /// </summary>
      [NotNull]
      IEnumerable<IFieldValueReference> GetInstanceFieldReferences();
      
      [NotNull]
      IEnumerable<IFieldValueReference> GetInstanceFieldReferences([NotNull]System.Func<IMetadataFieldLite, bool> filter);
      
      
      /// <summary>
      /// Property references of this instance; never null, possibly empty.
      /// </summary>
      [NotNull]
      IEnumerable<IPropertyValueReference> GetInstancePropertyReferences();
      
      [NotNull]
      IEnumerable<IPropertyValueReference> GetInstancePropertyReferences([NotNull]System.Func<IMetadataPropertyLite, bool> filter);
    }
}
