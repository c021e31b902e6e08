/*
 * Publishes the storage location's directory as the protocol solution's DatabasePath once, at
 * construction. There is no subscription, so only the value at that moment is sent.
 */
using DPA.Core.Storage;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;

[UsedImplicitly]
public class FrontendStorageLocation
{
    public FrontendStorageLocation(
        [NotNull] IStorageLocation storageLocation,
        DpaProtocolSolution solution,
        Lifetime lifetime)
    {
        solution.DatabasePath.Value = storageLocation.Directory;
    }
}
