// Stands in for the IDE's access to a solution's code model services.
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Psi;

public static class PsiServicesEx
{
  public static IPsiServices GetPsiServices(this ISolution solution) => solution.GetComponent<IPsiServices>();
}
