// Stands in for the IDE's code model services of a solution.
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi.Files;

namespace JetBrains.ReSharper.Psi;

[SolutionComponent]
public class PsiServices : IPsiServices, IPsiFiles
{
  public IPsiFiles Files => this;
}
