/*
 * Typed object-id lookup that maps a possibly null value to a possibly null id string.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client.ObjectId;

namespace Mono.Debugging.Backend.ObjectId;

public interface IObjectIdManager<TValue> : IObjectIdManager
{
    [CanBeNull]
    string GetObjectId([CanBeNull] TValue value);
}
