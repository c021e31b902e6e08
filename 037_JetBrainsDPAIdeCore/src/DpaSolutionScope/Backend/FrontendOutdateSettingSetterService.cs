/*
 * Copies the ASP issues outdate timeout setting into the backend protocol solution and keeps it
 * flowing there for the lifetime.
 */
using DPA.Core.Presentation;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend
{
  [UsedImplicitly]
  public class FrontendOutdateSettingSetterService
  {
    public FrontendOutdateSettingSetterService(
      IOutdateSettings outdateSettings,
      DpaProtocolSolution solution,
      Lifetime lifetime
    )
    {
      outdateSettings.AspIssuesOutdateTimeout.FlowInto(lifetime, solution.AspIssuesOutdateTimeout);
    }
  }
}
