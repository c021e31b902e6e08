/*
 * Creates the protocol model for one processing scope and registers it in the solution under its
 * build configuration, which also makes that configuration the current one. When the lifetime
 * ends, the entry is removed and the configuration is cleared. Both steps run through the backend
 * protocol scheduler.
 */
using DPA.Core.Model;
using JetBrains.Annotations;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Reflection;

namespace JetBrains.DPA.Ide.Core.DpaProcessingScope;

[UsedImplicitly]
public class DpaProcessingScopeProtocolStub
{
    public readonly DpaProtocolProcessingScope DpaProtocolProcessingScope;
    public readonly DpaBackendProtocolScheduler Scheduler;

    public DpaProcessingScopeProtocolStub(
        Lifetime lifetime, 
        DpaBackendProtocolScheduler scheduler,
        ReflectionSerializersFacade reflectionSerializersFacade, 
        DpaProtocolSolution dpaProtocolSolution, 
        BuildConfigurationInfo buildConfigurationInfo)
    {
        var dpaProtocolProcessingScope = reflectionSerializersFacade.Activator.Activate<DpaProtocolProcessingScope>();
        DpaProtocolProcessingScope = dpaProtocolProcessingScope;
        // OptimizeNested is turned on for each issue collection and for SessionInfos before the
        // scope is queued for registration. It is therefore in effect by the time the scope is
        // added to ProcessingScopes.
        DpaProtocolProcessingScope.ActualClosureAllocationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualLohAllocationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualTopSohAllocationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualSqlCommandCountIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualSqlRecordCountIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualSqlConnectionCountIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualSqlCommandDurationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualAspControllerActionDurationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualAspHandlerDurationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.ActualAspViewComponentDurationIssues.OptimizeNested = true;
        DpaProtocolProcessingScope.SessionInfos.OptimizeNested = true;
        Scheduler = scheduler;
        // TryBracket runs the opening action only while the lifetime is alive, and only then
        // registers the closing one. The closing action queues back to the scheduler, so removal
        // happens on the same scheduler as the add.
        Scheduler.Queue(() =>
            lifetime.TryBracket(() =>
                {
                    dpaProtocolSolution.ProcessingScopes.Add(buildConfigurationInfo, dpaProtocolProcessingScope);
                    // The assignment yields the configuration, giving TryBracket the result that
                    // its function form needs.
                    return dpaProtocolSolution.Configuration.Value = buildConfigurationInfo;
                },
                () => Scheduler.Queue(() =>
                {
                    dpaProtocolSolution.ProcessingScopes.Remove(buildConfigurationInfo);
                    dpaProtocolSolution.Configuration.Value = null;
                })));
    }
}
