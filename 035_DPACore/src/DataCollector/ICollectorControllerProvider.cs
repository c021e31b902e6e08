/*
 * Publishes the current asynchronous collector controller as a non-null read-only property that
 * observers can follow.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector
{
    public interface ICollectorControllerProvider
    {
        [NotNull] IReadonlyProperty<IAsyncCollectorController> CollectorController { get; }
    }
}
