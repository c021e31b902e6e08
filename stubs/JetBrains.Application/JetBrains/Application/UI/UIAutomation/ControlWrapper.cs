// Stands in for the host platform's wrapper of a UI toolkit's control.
namespace JetBrains.Application.UI.UIAutomation;

public class ControlWrapper
{
  public ControlWrapper(object control) => Control = control;

  public object Control { get; }
}
