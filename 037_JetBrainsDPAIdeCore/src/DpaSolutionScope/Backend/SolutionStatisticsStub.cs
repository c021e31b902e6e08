/*
 * Empty class, marked UsedImplicitly so that code analysis does not report it as unused, despite
 * having no members.
 */
using DPA.Core.Session;
using JetBrains.Annotations;
using JetBrains.ProjectModel.ProjectsHost.SolutionHost;
using JetBrains.Rider.Model;
using JetBrains.Rd.Tasks;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;
 
namespace JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend
{
  [UsedImplicitly]
  public class SolutionStatisticsStub
  {

  }
}
