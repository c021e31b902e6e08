/*
 * Passes a stack trace and its title to the frontend by firing the model's ShowStacktrace event
 * with a StacktraceRequest.
 */
using DPA.Core.SolutionComponents;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.DpaSolutionScope
{
   public class RiderStacktracePresenter : IStacktracePresenter
   {
      private readonly DpaModel myModel;

      public RiderStacktracePresenter(DpaModel model)
      {
         myModel = model;
      }

      public void ShowStacktrace(string title, string stacktrace)
      {
         myModel.ShowStacktrace.Fire(new StacktraceRequest(title, stacktrace));
      }
   }
}
