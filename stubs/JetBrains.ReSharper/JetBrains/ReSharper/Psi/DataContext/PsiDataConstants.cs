// Stands in for the IDE's keys of code model values in a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.ReSharper.Psi.DataContext;

public static class PsiDataConstants
{
  public static readonly DataConstant<IPsiSourceFile> SOURCE_FILE = new("SOURCE_FILE");
}
