using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The IDE's model of a snapshot tab while the snapshot is processed: its buttons row and its progress and messages.
  /// </summary>
  public class BeProcessing : BeControl
  {
    public BeProcessing(BeControl buttons, BeControl content)
    {
      Buttons = buttons;
      Content = content;
    }

    public BeControl Buttons { get; }

    public BeControl Content { get; }
  }
}
