/*
 * Implements INotificationsPublisher by firing signals on the DpaModel, so each notification call
 * becomes an event on the protocol model instead of UI drawn here.
 */
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Rider.ControllerScope;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.ControllerScope
{
  [UsedImplicitly]
  public class RiderNotificationsPublisher : INotificationsPublisher
  {
    private readonly DpaModel myModel;


    public RiderNotificationsPublisher([NotNull] DpaModel dpaModel)
    {
      myModel = dpaModel;
    }

    public void ShowInsufficientResourceEtwNotification() => myModel.ShowInsufficientResourceEtwNotification.Fire(Unit.Instance);

    /// <summary>
    /// The title and message are packed into one MessageBoxParams for the ShowMessage signal.
    /// </summary>
    public void ShowMessageBox(string title, string message) => myModel.ShowMessage.Fire(new MessageBoxParams(title, message));
  }
}
