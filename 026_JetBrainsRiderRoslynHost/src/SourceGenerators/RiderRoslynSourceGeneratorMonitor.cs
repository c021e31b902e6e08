/*
 * Copies the generator status held by the Roslyn source generator monitor into the protocol's
 * solution lifecycle model, so the frontend can display it. The constructor subscribes to status
 * changes and then pushes the current value once. Every update goes through the protocol
 * scheduler, and MapStatus converts between the two enums.
 */
using System;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Host.Integration.Monitor;

namespace JetBrains.Rider.Roslyn.Host.SourceGenerators;

[SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
[ZoneMarker(typeof(IRiderFeatureZone))]
public class RiderRoslynSourceGeneratorMonitor
{
    private readonly RiderSolutionLifecycle myRiderSolutionLifecycle;
    private readonly IScheduler myProtocolScheduler;
    private readonly Lifetime myLifetime;
    private readonly RoslynSourceGeneratorMonitor mySourceGeneratorMonitor;

    public RiderRoslynSourceGeneratorMonitor(Lifetime lifetime, ISolution solution, IProtocol protocol, RoslynSourceGeneratorMonitor sourceGeneratorMonitor)
    {
        myRiderSolutionLifecycle = solution.GetProtocolSolution().GetRiderSolutionLifecycle();
        myProtocolScheduler = protocol.Scheduler;
        myLifetime = lifetime;
        mySourceGeneratorMonitor = sourceGeneratorMonitor;
        // Subscribing first and then calling ViewStatus directly means the frontend gets a value
        // even if the status never changes.
        mySourceGeneratorMonitor.GeneratorsStatusChanged.Advise(lifetime, ViewStatus);
        ViewStatus();
    }

    private void ViewStatus()
    {
        // The status is read inside the lambda, so a queued update writes whatever status is
        // current when it runs, not the one at the time it was queued.
        myProtocolScheduler.InvokeOrQueue(myLifetime, () => myRiderSolutionLifecycle.SourceGeneratorsStatus.Value = MapStatus(mySourceGeneratorMonitor.GeneratorsStatus));
    }

    private SourceGeneratorsStatus MapStatus(RoslynSourceGeneratorMonitor.Status status)
    {
        return status switch
        {
            RoslynSourceGeneratorMonitor.Status.None => SourceGeneratorsStatus.None,
            RoslynSourceGeneratorMonitor.Status.Evaluating => SourceGeneratorsStatus.Evaluating,
            RoslynSourceGeneratorMonitor.Status.Running => SourceGeneratorsStatus.Running,
            _ => throw new ArgumentOutOfRangeException(nameof(mySourceGeneratorMonitor.GeneratorsStatus), status, null)
        };
    }
}
