// Stands in for the IDE code model's change of a module's files.

namespace JetBrains.ReSharper.Psi.Modules;

public class PsiModuleChange
{
  public enum ChangeType
  {
    Added,
    Removed,
    Modified
  }
}
