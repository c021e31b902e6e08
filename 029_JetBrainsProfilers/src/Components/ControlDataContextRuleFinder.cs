/*
 * Collects data rules for a UI control by raising a GetDataRulesEventArgs routed event on it and
 * returning whatever rules the event's handlers put into the args. The active-rule and
 * screen-point lookups always return an empty list.
 */
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.UIAutomation;
using JetBrains.UI.Avalonia.DataRules;
using JetBrains.UI.Avalonia.UIAutomation;
using JetBrains.UI.Avalonia.Utils;
using JetBrains.Util;
using JetBrains.Util.Media;

namespace JetBrains.Profilers.Components;

[ExportFindDataRules(Instantiation.DemandAnyThreadUnsafe, Priority = -101.0)]
public class ControlDataContextRuleFinder : IFindDataRules
{
  public IEnumerable<IDataRule> FindActiveDataRules()
  {
    return EmptyList<IDataRule>.Instance;
  }

  public IEnumerable<IDataRule> FindDataRulesAtPoint(JetPhysicalPoint ptScreen)
  {
    return EmptyList<IDataRule>.Instance;
  }

  public IEnumerable<IDataRule> FindDataRulesInControl(ControlWrapper controlWrapper)
  {
    // Only Avalonia controls can raise the event, so any other wrapped object yields an empty
    // list.
    if (!(controlWrapper.Control is Avalonia.Controls.Control control))
      return EmptyList<IDataRule>.Instance;
    GetDataRulesEventArgs args = new GetDataRulesEventArgs((Avalonia.Interactivity.Interactive) control);
    control.RaiseEvent((Avalonia.Interactivity.RoutedEventArgs) args);
    return args.DataRules;
  }
}
