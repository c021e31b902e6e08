// Plays the IDE's solution scope for the DPA thresholds: 035's threshold settings over the options pages' settings store, 037's
// setter that sends them to the backend's model, and the backend's (040) reading of them.
using System.Collections.Generic;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;
using JetBrains.DPA.Protocol.Backend.DpaSolutionScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;

namespace Host.Jobs
{
  public static class DpaIdeSettings
  {
    public static (ThresholdSettings Frontend, BackendThresholdSettings Backend) Connect(Lifetime lifetime, Builder builder)
    {
      builder.Treat<IIssueTypeServiceLocator<IIssueThresholdSettings>>().AsInstance(new IssueTypeServiceLocator<IIssueThresholdSettings>(
        new Dictionary<IssueType, IIssueThresholdSettings>
        {
          [IssueType.AllocationClosure] = new ClosureAllocationIssueThresholdSettings(),
          [IssueType.AllocationLoh] = new LohAllocationIssueThresholdSettings(),
          [IssueType.AllocationTopSoh] = new TopSohAllocationIssueThresholdSettings(),
          [IssueType.SqlCommandCount] = new SqlCommandCountIssueThresholdSettings(),
          [IssueType.SqlRecordCount] = new SqlRecordCountIssueThresholdSettings(),
          [IssueType.SqlConnectionCount] = new SqlConnectionCountIssueThresholdSettings(),
          [IssueType.SqlCommandDuration] = new SqlCommandDurationIssueThresholdSettings(),
          [IssueType.AspControllerActionDuration] = new AspControllerActionDurationIssueThresholdSettings(),
          [IssueType.AspHandlerDuration] = new AspHandlerDurationIssueThresholdSettings(),
          [IssueType.AspViewComponentDuration] = new AspViewComponentDurationIssueThresholdSettings(),
        }));
      builder.Treat<ThresholdSettings>().AsIs().AsSingleton(lifetime);
      var frontend = builder.Build<ThresholdSettings>();
      // The backend's model of the solution, as both ends of the protocol see it.
      var model = new ReflectionSerializersFacade().Activator.Activate<DpaProtocolSolution>();
      new FrontendThresholdSetterService(frontend, model, lifetime);
      return (frontend, new BackendThresholdSettings(model, lifetime));
    }
  }
}
