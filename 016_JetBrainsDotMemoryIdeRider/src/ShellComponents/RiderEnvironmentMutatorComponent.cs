/*
 * Registers the Rider environment mutator as a shell-wide component, passing the localization
 * environment provider straight to its base class.
 */
using JetBrains.AvaloniaExternal.Backend.Rider;
using JetBrains.Application;
using JetBrains.Application.I18n;

namespace JetBrains.DotMemory.Ide.Rider.ShellComponents
{
    [ShellComponent]
    public class RiderEnvironmentMutatorComponent : RiderEnvironmentMutator
    {
        public RiderEnvironmentMutatorComponent(ILocalizationEnvProvider localizationEnvProvider) : base(
            localizationEnvProvider)
        {
        }
    }
}
