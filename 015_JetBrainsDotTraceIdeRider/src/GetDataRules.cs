using System.Collections.Generic;
using JetBrains.Application.DataContext;

namespace JetBrains.DotTrace.Ide.Rider
{
  /// <summary>
  /// The data rules for the items (by id) selected in a frontend control.
  /// </summary>
  public delegate IEnumerable<IDataRule> GetDataRules(List<string> controlIds);
}
