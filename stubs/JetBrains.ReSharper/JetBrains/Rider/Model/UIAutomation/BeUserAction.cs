// Stands in for the IDE's UI model of an action offered by a text (a clickable part of it).
using JetBrains.DataFlow;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeUserAction
{
  public SimpleSignal Click { get; } = new();
}
