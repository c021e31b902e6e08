/*
 * Declares one call that activates a given tool window tab within a given solution.
 */
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace DPA.Core.Session
{
  public interface IToolWindowActivator
  {
    void Activate(JetBrains.Rider.Model.ToolWindowTab issueToolWindow, JetBrains.ProjectModel.ISolution solution);
  }
}
