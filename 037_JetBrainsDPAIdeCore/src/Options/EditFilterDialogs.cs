using System.Collections.Generic;
using DPA.Core.Resources;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Options
{
  public static class EditFilterDialogs
  {
    /// <summary>
    /// The edit dialog's content: what the filter does, then a text box per part of the filter. The process box
    /// names the processes launched in the solution, where they are known.
    /// </summary>
    public static BeControl GetFilterDialogContent(Lifetime lifetime, bool isIncludeFilter, EditFilterDialogData data, IReadOnlyCollection<string> launchedProcesses)
    {
      BeControl Part(string name, BeControl box) => BeControls.GetGrid(GridOrientation.Horizontal, (new BeLabel(name), BeSizingType.Fit), (box, BeSizingType.Star));
      var process = data.ProcessName.GetBeTextBox(lifetime);
      return BeControls.GetGrid(GridOrientation.Vertical,
        (new BeLabel(isIncludeFilter ? Strings.FilteringOptionsPage_AnalyzeCodeOnlyIn : Strings.FilteringOptionsPage_DontAnalyzeCodeIn), BeSizingType.Fit),
        (Part(Strings.FilteringOptionsPage_Process, launchedProcesses == null ? process : process.WithDescription(string.Join(", ", launchedProcesses), lifetime)), BeSizingType.Fit),
        (Part(Strings.FilteringOptionsPage_Module, data.ModuleName.GetBeTextBox(lifetime)), BeSizingType.Fit),
        (Part(Strings.FilteringOptionsPage_Class, data.ClassName.GetBeTextBox(lifetime)), BeSizingType.Fit),
        (Part(Strings.FilteringOptionsPage_Metod, data.MethodName.GetBeTextBox(lifetime)), BeSizingType.Fit));
    }
  }
}
