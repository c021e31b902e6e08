using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  /// <summary>
  /// The thresholds tab: one row per issue type with the threshold its issues are judged against, in the units the
  /// options pages show, kept equal to the DPA settings' thresholds.
  /// </summary>
  [UsedImplicitly]
  public class ThresholdsToolWindow
  {
    public ThresholdsToolWindow(IThresholdSettings thresholdSettings,
      IIssueTypeServiceLocator<IIssueThresholdSettings> issueThresholdSettings, Lifetime lifetime)
    {
      var rows = thresholdSettings.Thresholds.Value.Keys.OrderBy(type => type)
        .ToDictionary(type => type, type => new BeLabel(string.Empty));
      Content = new BeGrid(GridOrientation.Vertical, rows.Values.ToList<BeControl>());
      thresholdSettings.Thresholds.Advise(lifetime, thresholds =>
      {
        foreach (var (type, row) in rows)
        {
          if (!thresholds.TryGetValue(type, out var value)) continue;
          var settings = issueThresholdSettings[type];
          row.SetText($"{settings.Name}: {settings.ConvertModel2Present(value)} {settings.Units}".TrimEnd());
        }
      });
    }

    public BeControl Content { get; }
  }
}
