using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model.Id;
using JetBrains.DataFlow;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The sequence points a "show related issues" request last asked the issue lists to filter by.
  /// </summary>
  public class FilterByStackFrame
  {
    public IProperty<SequencePointId[]> Applied { get; } = new Property<SequencePointId[]>("FilterByStackFrame.Applied");

    public void Apply(IEnumerable<SequencePointId> sequencePointIds) => Applied.Value = sequencePointIds.ToArray();
  }
}
