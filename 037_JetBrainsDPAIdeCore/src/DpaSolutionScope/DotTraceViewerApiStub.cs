/*
 * Stands in for the dotTrace viewer API. It holds a snapshot list and, instead of opening a
 * snapshot, shows a message box saying the viewer is unavailable.
 */
using DPA.Core.Resources;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.Util;
using JetBrains.Util.Threading.Tasks;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  [UsedImplicitly]
  public class DotTraceViewerApiStub : IDotTraceViewerApi
  {
    private FrontendControllerScope.INotificationsPublisher myNotificationPublisher;
    private IThreading myThreading;

    public DotTraceViewerApiStub(
      [NotNull] FrontendControllerScope.INotificationsPublisher notificationsPublisher,
      IThreading threading)
    {
      myNotificationPublisher = notificationsPublisher;
      myThreading = threading;
      // Nothing in this class adds to the list, so it starts empty.
      Snapshots = new ListEvents<ISnapshotControllerApi>("Snapshots");
    }


    public IListEvents<ISnapshotControllerApi> Snapshots { get; }
    public void OpenSnapshot(FileSystemPath path, string name)
    {
      // The message box is raised through the threading dispatcher rather than directly on the
      // caller's thread. The path and name arguments are ignored.
      myThreading.Dispatcher.Invoke(nameof(DotTraceViewerApiStub), () =>
      {
        myNotificationPublisher.ShowMessageBox(Strings.DotTraceApi_UnavailableTitle,
          Strings.DotTraceApi_UnavailableMessage);
      });
    }
  }
}
