/*
 * Contract with one parameterless Install operation for the ETW host.
 */
namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
  public interface IEtwHostInstaller
  {
    void Install();
  }
}
