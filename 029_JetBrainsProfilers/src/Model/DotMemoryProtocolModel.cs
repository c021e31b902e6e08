/*
 * Holds the models of the current IDE connection in static properties. Each Initialize call stores
 * them and registers a handler on the given lifetime that sets them back to null, so readers see
 * null once that lifetime ends. The backend model and the IDE-side models are tied to separate
 * lifetimes.
 */
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.Notifications;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The protocol models of the current connection to the IDE, kept for the profiler's services while the connection lives.
  /// </summary>
  public static class DotMemoryProtocolModel
  {
    public static DotMemoryBackendModel Backend { get; private set; }
    public static DotMemoryRiderModel Rider { get; private set; }
    public static DialogModel Dialog { get; private set; }
    public static NotificationsModel Notifications { get; private set; }
    public static HostProcess HostProcess { get; private set; }

    public static void InitializeBackend(DotMemoryBackendModel backend, Lifetime lifetime)
    {
      Backend = backend;
      lifetime.OnTermination(() => Backend = null);
    }

    public static void InitializeRider(DotMemoryRiderModel rider, DialogModel dialog, NotificationsModel notifications,
      HostProcess hostProcess, Lifetime lifetime)
    {
      (Rider, Dialog, Notifications, HostProcess) = (rider, dialog, notifications, hostProcess);
      // HostProcess is an enum and can't be null, so it isn't reset and keeps its last value.
      lifetime.OnTermination(() => (Rider, Dialog, Notifications) = (null, null, null));
    }
  }
}
