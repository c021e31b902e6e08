/*
 * Connects the frontend model, the backend protocol model and the collector host. Run and install
 * events start the ETW host or schedule status updates, and a help request opens product help. The
 * host's running state is copied back into the backend model. RiderEtwHostInstaller passes an
 * install request to the frontend by firing a model event.
 */
using DPA.Core.DataCollector;
using JetBrains.Annotations;
using JetBrains.Application.Help;
using JetBrains.Application.UI.Help;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.ControllerScope
{
    [UsedImplicitly]
    public class RiderCollectorHostRunner
    {
        public RiderCollectorHostRunner(DpaModel frontendModel, IDpaProtocolRoot backendModel, HelpSystem helpSystem, IPresentationCollectorHost presentationCollectorHost,
         Lifetime lifetime)
        {
            frontendModel.RunEtwService.Advise(lifetime, _ => presentationCollectorHost.RunEtwHost());
            // Either model can request a run, and both requests lead to the same host call.
            backendModel.RunEtwService.Advise(lifetime, _ => presentationCollectorHost.RunEtwHost());
            frontendModel.EtwServiceInstalled.Advise(lifetime, _ => presentationCollectorHost.ScheduleStatusUpdates());
            backendModel.ShowEtwHelp.Advise(lifetime, _ => helpSystem.ShowProductHelp(HelpId.MonitoringTriggerEtw, ""));
            // Keeps the backend EtwHostIsRunning value equal to the host's state for as long as
            // the lifetime lasts.
            presentationCollectorHost.HostIsRunning.Advise(lifetime, isRunning => backendModel.EtwHostIsRunning.Value = isRunning);
        }
    }

   public class RiderEtwHostInstaller : IEtwHostInstaller
   {
      private DpaModel myModel;

      public RiderEtwHostInstaller(DpaModel model)
      {
         myModel = model;
      }

      public void Install()
      {
         // The event carries no data; only the act of firing it matters.
         myModel.InstallEtwService.Fire(JetBrains.Core.Unit.Instance);
      }
   }
}
