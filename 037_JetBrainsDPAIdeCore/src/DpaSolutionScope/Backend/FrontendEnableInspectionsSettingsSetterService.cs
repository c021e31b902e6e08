/*
 * Pushes the local inspection-enable settings to the backend protocol. Each change of the
 * enabled-inspections map becomes an array of IssueEnable key/flag pairs that replaces the
 * protocol value. The allocations-under-debugging flag is copied as it is.
 */
using System.Linq;
using DPA.Core.Presentation;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend
{
  [UsedImplicitly]
  public class FrontendEnableInspectionsSettingsSetterService
  {
    public FrontendEnableInspectionsSettingsSetterService(
      IEnableInspectionsSettings enableInspectionsSettings,
      DpaProtocolSolution solution,
      Lifetime lifetime
      )
    {
      enableInspectionsSettings.EnabledInspections.Advise(lifetime, value =>
      {
        // The whole array is rebuilt on every change, so toggling one inspection resends all
        // entries.
        solution.EnabledInspections.Value = value.Select(item => new IssueEnable(item.Key, item.Value)).ToArray();
      });

      enableInspectionsSettings.EnableAllocationsUnderDebugging.Advise(lifetime, value =>
      {
        solution.EnableAllocationsUnderDebugging.SetValue(value);
      });
    }
  }
}
