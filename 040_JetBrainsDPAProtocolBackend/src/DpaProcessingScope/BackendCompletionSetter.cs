/*
 * Mirrors the completion source's list of launched process ids into a list owned by this
 * component, passing each id through ProtocolPersistence.PersistString on the way, and exposes
 * that mirror read-only as LaunchedProcesses.
 */
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Backend.DpaProcessingScope
{
    [UsedImplicitly]
    public class BackendCompletionSetter
    {
        public BackendCompletionSetter([NotNull] ICompletionSource completionSource,
            [NotNull] ProtocolPersistence protocolPersistence, Lifetime lifetime)
        {
            var launchedProcesses = new ListEvents<StringId>("BackendCompletionSetter.LaunchedProcesses", false);
            LaunchedProcesses = launchedProcesses;
            // The mirroring lasts only as long as the given lifetime.
            completionSource.LaunchedProcesses.FlowInto(lifetime, launchedProcesses,
                v => protocolPersistence.PersistString(v));
        }

        public IReadonlyCollectionEvents<StringId> LaunchedProcesses { get; }
    }
}
