/*
 * Contract for code that configures a FrontendControllerScope passed to it.
 */
namespace JetBrains.DPA.Ide.Core.Assembler
{
  public interface IFrontendControllerScopeConfigurator
  {
    void SetupControllerScope(FrontendControllerScope scope);
  }
}
