/*
 * Keeps the toolwindow auto-open flag in step between the protocol solution and the monitoring
 * protocol model for the given lifetime.
 */
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Base;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Protocol.Backend.Monitoring
{
    [UsedImplicitly]
    public class BackendOptionsExporter
    {
        public BackendOptionsExporter([NotNull] DpaProtocolSolution solution, [NotNull] MonitoringProtocolModel model, [NotNull] Lifetime lifetime)
        {
            solution.ToolwindowAutoOpen.FlowInto(lifetime, model.ToolwindowAutoOpen);
            // Because the flag flows in both directions, a change made on either side reaches the
            // other.
            model.ToolwindowAutoOpen.FlowInto(lifetime, solution.ToolwindowAutoOpen);
        }
    }
}
