/*
 * Defines the data-context key under which a focus-next-important-call provider is published.
 */
using JetBrains.Application.DataContext;

namespace JetBrains.DotTrace.Ide.Core.Listeners
{
  public static class FocusNextImportantCallDataConstants
  {
    public static readonly DataConstant<IFocusNextImportantCallProvider> Instance = new DataConstant<IFocusNextImportantCallProvider>("DotTrace.FocusNextImportantCall");
  }
}
