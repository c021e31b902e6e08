// Stands in for the Avalonia UI framework's routed request for the data rules of a control and its parents.
using System.Collections.Generic;
using Avalonia.Interactivity;
using JetBrains.Application.DataContext;

namespace JetBrains.UI.Avalonia.DataRules;

public class GetDataRulesEventArgs : RoutedEventArgs
{
  public static readonly RoutedEvent<GetDataRulesEventArgs> GetDataRulesEvent =
    RoutedEvent.Register<Interactive, GetDataRulesEventArgs>("GetDataRules", RoutingStrategies.Bubble);

  public GetDataRulesEventArgs(Interactive source) : base(GetDataRulesEvent, source)
  {
  }

  /// <summary>The handlers on the event's route add their rules here.</summary>
  public List<IDataRule> DataRules { get; } = new();
}
