// Stands in for the profiler libraries' place of a declared element in a project file, opened through the IDE's navigation service.
using JetBrains.Application.UI.PopupLayout;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Navigation;
using JetBrains.ReSharper.Psi;

namespace JetBrains.Common.Util.Navigation;

public class DeclaredElementTextRange
{
  private readonly ISolution mySolution;

  public DeclaredElementTextRange(ISolution solution, IDeclaredElement element)
  {
    mySolution = solution;
    Element = element;
  }

  public IDeclaredElement Element { get; }

  public void Navigate(PopupWindowContextSource windowContext, bool transferFocus) =>
    mySolution.GetComponent<IDeclaredElementNavigationService>().ExecuteCandidates(new[] { Element }, windowContext, transferFocus);
}
