// Stands in for the host platform's finder of the data rules active globally, at a screen point or in a control.
using System.Collections.Generic;
using JetBrains.Application.UI.UIAutomation;
using JetBrains.Util.Media;

namespace JetBrains.Application.DataContext;

public interface IFindDataRules
{
  IEnumerable<IDataRule> FindActiveDataRules();

  IEnumerable<IDataRule> FindDataRulesAtPoint(JetPhysicalPoint ptScreen);

  IEnumerable<IDataRule> FindDataRulesInControl(ControlWrapper controlWrapper);
}
