using JetBrains.Annotations;
using JetBrains.Collections.Viewable;

namespace DPA.Core.DataCollector.Etw
{
    public interface IEtwHostController : IHostController
    {
        /// <summary>
        /// Never null; the host may be replaced while it runs.
        /// </summary>
        [NotNull] IReadonlyProperty<IEtwCollectorHost> Host { get; }

        /// <summary>
        /// Drops the current host on the scheduler and rechecks its status later.
        /// </summary>
        System.Threading.Tasks.Task DetachAsync();
    }
}
