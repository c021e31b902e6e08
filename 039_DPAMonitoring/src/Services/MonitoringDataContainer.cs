/*
 * Keeps the list of monitoring session containers and tracks which one is active. The frontend
 * model's session-activation requests drive that choice. Callers register and delete containers.
 */
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace DPA.Monitoring.Services
{

  public class MonitoringDataContainer
  {
    public IDataProvider<IMonitoringSessionDataContainer?> ActiveSession => myActiveSession;
    public ListEvents<IMonitoringSessionDataContainer> SessionContainers { get; } = new ListEvents<IMonitoringSessionDataContainer>("SessionContainers");
    private readonly IDataController<IMonitoringSessionDataContainer?> myActiveSession = DataProviders.Create<IMonitoringSessionDataContainer?>(null);
    public DpaRiderModel FrontendModel { get; }
    
    public MonitoringDataContainer(Lifetime lifetime, DpaRiderModel frontendModel)
    {
      FrontendModel = frontendModel;

      // The activation handler is attached only after the Monitoring model first gets a non-null
      // value.
      frontendModel.Monitoring.NextNotNullValueAsync(lifetime)
        .ContinueWith(x =>
        {
          x.Result.ActivateSession.Advise(lifetime, s =>
          {
            // Picks the container whose mediator session id matches the request. If no registered
            // container matches, the active session becomes null.
            myActiveSession.Value = SessionContainers.FirstOrDefault(y => y.ProtocolSession.MediatorSessionId == s);
          });
        });
    }

    public void RegisterSessionContainer(IMonitoringSessionDataContainer monitoringSessionDataContainer)
    {
      SessionContainers.Add(monitoringSessionDataContainer);
    }
    
    public void DeleteSessionContainer(IMonitoringSessionDataContainer monitoringSessionDataContainer)
    {
      // Clearing the active session before removal keeps ActiveSession from pointing at a
      // container that is no longer in the list.
      if (myActiveSession.Value == monitoringSessionDataContainer)
      {
        myActiveSession.Value = null;
      }
      SessionContainers.Remove(monitoringSessionDataContainer);
    }
  }
}
