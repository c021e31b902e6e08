/*
 * Activates a DPA tool window tab by firing the model's ActivateToolWindow event with the
 * requested tab.
 */
using DPA.Core.Session;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.DpaSolutionScope
{
   public class RiderToolWindowActivator : IToolWindowActivator
   {
      private readonly DpaModel myModel;

      public RiderToolWindowActivator(DpaModel dpaModel)
      {
         myModel = dpaModel;
      }

      public void Activate(ToolWindowTab issueToolWindow, ISolution solution)
      {
         myModel.ActivateToolWindow.Fire(issueToolWindow);
      }
   }
}
