/*
 * Describes a delegate as an object role. The non-generic part gives the method as optional
 * metadata and a count of bound delegates. The generic part enumerates those bound delegates as
 * roles and gets the optional target object. Every call takes fetch options.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IDelegateValueRole : IObjectValueRole, IDelegateMethodProvider {
    [CanBeNull]
    IMetadataMethodLite GetMethodPropertyAsMetadata([NotNull] IValueFetchOptions valueFetchOptions);
    int GetBoundedDelegatesCount([NotNull] IValueFetchOptions options);
  }
  
  public interface IDelegateValueRole<TValue> : IDelegateValueRole, IObjectValueRole<TValue> where TValue : class {
    [NotNull]
    IEnumerable<IDelegateValueRole<TValue>> GetBoundedDelegates([NotNull] IValueFetchOptions options);
    [CanBeNull]
    IObjectValueRole<TValue> GetTarget([NotNull] IValueFetchOptions options);
  }
}
