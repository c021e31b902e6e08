/*
 * Holds the most recently set ConfigurationView. Each Set replaces the previous value, and Get
 * returns the field's default until Set is first called.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderLastProfileConfigurationUsed
  {
    private ConfigurationView myLastConfiguration;

    public void Set(ConfigurationView configuration)
    {
      myLastConfiguration = configuration;
    }

    public ConfigurationView Get()
    {
      return myLastConfiguration;
    }
  }
}
