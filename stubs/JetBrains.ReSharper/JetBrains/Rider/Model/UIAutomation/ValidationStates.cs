// Stands in for the IDE's UI model of a control's validation state.
namespace JetBrains.Rider.Model.UIAutomation;

public enum ValidationStates
{
  Correct,
  Warning,
  Error,
  NORMAL = Correct,
  WARNING = Warning,
}
